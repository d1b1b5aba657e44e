/*
 * A stand-in for the Unity player and the scene it loads; neither is in the repo. It does the
 * host's part and no more: it builds the scene (two cameras, each with its "GARVEDEX" target, and
 * the "CAD" object whose CommandLine starts the run), then runs frames until Application.Quit and
 * exits with what the frame loop returns.
 */
using System.Collections.Generic;
using RALMEREL;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        BuildScene();
        return EngineLoop.Run();
    }

    public static void BuildScene()
    {
        GameObject camera3D = new GameObject("3D Camera") { tag = "MainCamera" };
        Camera threeD = camera3D.AddComponent<Camera>();
        camera3D.AddComponent<RalmeRelClass>();
        camera3D.transform.position = new Vector3(2, 2.5f, 3.5f);
        camera3D.transform.rotation = Quaternion.Euler(20, 204, 0);
        AddTarget(camera3D);

        GameObject cameraFront = new GameObject("Front Camera");
        Camera front = cameraFront.AddComponent<Camera>();
        cameraFront.transform.rotation = new RalmeRelModel().CameraAngle();
        AddTarget(cameraFront);

        GameObject cad = new GameObject("CAD");
        CADLogic logic = cad.AddComponent<CADLogic>();
        logic.LookingPoints._3DCamera = threeD;
        logic.LookingPoints.FrontCamera = front;
        foreach (int[] rule in new[] { new[] { 1, 2 }, new[] { 3 }, new[] { 3 }, new int[0] })
            logic.LookingPoints.lookingRules.Add(new LookingRules { rule = new List<int>(rule) });
        cad.AddComponent<CommandLine>();
    }

    /// <summary>CAD_Profile.CheckPoint keeps a point whose line to this target reaches it unobstructed.</summary>
    static void AddTarget(GameObject camera)
    {
        GameObject target = new GameObject("GARVEDEX");
        target.AddComponent<SphereCollider>().radius = 0.05f;
        target.transform.SetParent(camera.transform);
        target.transform.localPosition = Vector3.zero;
    }
}
