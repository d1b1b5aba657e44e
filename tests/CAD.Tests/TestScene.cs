using System;
using System.IO;
using RALMEREL;
using UnityEngine;

/// <summary>The host's part that the tests need: a fresh scene with the program's main camera.</summary>
static class TestScene
{
    public static void Fresh()
    {
        EngineLoop.Clear();
        GameObject camera = new GameObject("3D Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<RalmeRelClass>();
    }

    /// <summary>The enclosed volume of a closed mesh, from its triangles.</summary>
    public static double Volume(Mesh mesh)
    {
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        double sum = 0;
        for (int i = 0; i < t.Length; i += 3)
            sum += Vector3.Dot(v[t[i]], Vector3.Cross(v[t[i + 1]], v[t[i + 2]]));
        return Math.Abs(sum / 6);
    }

    public static string Repo(string path)
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "CAD.sln")))
                return Path.Combine(d.FullName, path);
        throw new FileNotFoundException(path);
    }
}
