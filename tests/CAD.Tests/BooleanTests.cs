/*
 * Checks the mesh operations of RalmeRelBool and RalmeRel.FrameGeometry by the volumes of the
 * meshes they return (through TestScene.Volume), by mesh bounds and by object name. Each test
 * first resets the scene with TestScene.Fresh.
 */
using System.Collections.Generic;
using System.Linq;
using RALMEREL;
using UnityEngine;
using Xunit;

public class BooleanTests
{
    /// <summary>A box of the given size whose corner of least x, y and z stands at min.</summary>
    static GameObject Box(string name, Vector3 min, Vector3 size)
    {
        GameObject box = new RalmeRel().BoxGeometry(size.x / 2, size.y / 2, size.z / 2, name);
        box.transform.position = min + new Vector3(size.x, 0, 0);
        return box;
    }

    [Fact]
    public void SubtractUnionAndIntersectGiveTheVolumesOfTheDifferenceUnionAndOverlap()
    {
        TestScene.Fresh();
        GameObject a = Box("a", Vector3.zero, new Vector3(2, 2, 2));
        GameObject b = Box("b", new Vector3(1, 1, 1), new Vector3(2, 2, 2));

        Assert.Equal(8, TestScene.Volume(a.GetComponent<MeshFilter>().mesh), 3);
        foreach (Mesh mesh in new[] { a.GetComponent<MeshFilter>().mesh, b.GetComponent<MeshFilter>().mesh })
            mesh.tangents = Enumerable.Repeat(new Vector4(1, 0, 0, -1), mesh.vertexCount).ToArray();
        Assert.All(RalmeRelBool.Intersect(a, b).mesh.tangents, t => Assert.Equal(-1, t.w));
        // a and b are 2 × 2 × 2 cubes of volume 8 whose corners differ by (1, 1, 1), so they share
        // a 1 × 1 × 1 cube: difference 8 − 1 = 7, union 8 + 8 − 1 = 15, overlap 1.
        Assert.Equal(7, TestScene.Volume(RalmeRelBool.Subtract(a, b).mesh), 3);
        Assert.Equal(15, TestScene.Volume(RalmeRelBool.Union(a, b).mesh), 3);
        Assert.Equal(1, TestScene.Volume(RalmeRelBool.Intersect(a, b).mesh), 3);
    }

    [Fact]
    public void FrameGeometryMakesOneObjectOfTheFourBars()
    {
        TestScene.Fresh();
        var bars = new List<GameObject>
        {
            Box("左", new Vector3(0, 0, 0), new Vector3(1, 10, 1)),
            Box("上", new Vector3(0, 9, 0), new Vector3(10, 1, 1)),
            Box("下", new Vector3(0, 0, 0), new Vector3(10, 1, 1)),
            Box("右", new Vector3(9, 0, 0), new Vector3(1, 10, 1)),
        };

        GameObject frame = new RalmeRel().FrameGeometry(bars, new Material(Shader.Find("Standard")));
        // Runs one engine frame so that any Start, Update or deferred Destroy queued while
        // building the frame takes effect before the checks.
        EngineLoop.RunFrame();

        Assert.Equal("DoorFrame", frame.name);
        // The four bars hold 4 × 10 = 40 units of volume, but each of the four corner cells lies
        // in two bars, so the joined mesh has 40 − 4 = 36. Its outline spans 10 × 10 × 1, compared
        // with the tolerant ==.
        Assert.Equal(36, TestScene.Volume(frame.GetComponent<MeshFilter>().mesh), 3);
        Assert.True(frame.GetComponent<MeshFilter>().mesh.bounds.size == new Vector3(10, 10, 1));
    }
}
