/*
 * Tests the design loader, handle placement, the frame-rate holder and small helpers against an
 * empty scene that each test sets up first with TestScene.Fresh, which also adds the main camera
 * carrying RalmeRelClass. The loader tests read the sample design and check the built tree: the
 * cabinet count, each part's type from its Children_Data, meshes, colliders and transforms. The
 * helper test pins down each helper's exact output for small inputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using RALMEREL;
using Poly2Tri;
using UnityEngine;
using Xunit;

public class ModelTests
{
    /// <summary>
    /// Compares world-space vectors within 1e-4, so float rounding from rotations still passes.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-4f;

    /// <summary>
    /// Searches the whole subtree, root included, and returns null when no transform has the name;
    /// the Assert.Null checks rely on that.
    /// </summary>
    static Transform Find(Transform root, string name) =>
        root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name);

    /// <summary>
    /// Assumes the part carries Children_Data; a part without it fails with a null reference rather
    /// than a mismatch.
    /// </summary>
    static string PartType(Transform part) => part.GetComponent<Children_Data>().partType;

    [Fact]
    public void LoadCADCabinetBuildsTheSampleAsSceneObjects()
    {
        TestScene.Fresh();
        // A machine whose locale writes decimals with a comma reads the design the same way.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // InvariantCulture is read-only, so a writable clone is edited. Making "." the group
        // separator means a parse through the current culture would misread "1.2".
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        // The finally block restores the thread's culture even when an assertion throws, so later
        // tests parse normally.
        try
        {
            string json = File.ReadAllText(TestScene.Repo("samples/guiguicad-sample.json"));
            Transform root = new RalmeRelModel().LoadCADCabinet(json);

            Assert.Equal(2, root.childCount);
            Assert.True(Near(root.GetChild(0).position, Vector3.zero));
            Assert.True(Near(root.GetChild(1).position, new Vector3(-1.2f, 0, 0)));
            // The loader stores the design's room name on the main camera's RalmeRelClass, which
            // Fresh created.
            Assert.Equal("sample room", Camera.main.GetComponent<RalmeRelClass>().Json_Data.room);

            Transform open = root.GetChild(0), door = root.GetChild(1);
            Assert.Equal(6, open.childCount);
            Assert.All(open.Cast<Transform>(), p => Assert.Equal("Plank", PartType(p)));
            Assert.Null(Find(root, "Handle"));
            Assert.Null(Find(root, "水槽"));

            Transform shelf = Find(open, "层板");
            // Compares the shelf's turned local x axis with (cos 5°, sin 5°, 0) ≈ (0.9962, 0.0872,
            // 0), a 5 degree turn about z.
            Assert.True(Near(shelf.localRotation * new Vector3(1, 0, 0), new Vector3((float)Math.Cos(5 * Math.PI / 180), (float)Math.Sin(5 * Math.PI / 180), 0)));

            Transform body = Find(door, "柜体");
            Assert.Equal("Parent", PartType(body));
            // A part of type Parent only groups its four children and gets no mesh of its own.
            Assert.Null(body.GetComponent<MeshFilter>());
            Assert.Equal(4, body.childCount);

            Transform singleDoor = Find(door, "SingleDoor");
            Assert.Equal("Door", PartType(singleDoor));
            Assert.Equal(0, singleDoor.childCount);
            // 24 vertices is six faces of four vertices each, as in a box whose faces share no
            // corners.
            Assert.Equal(24, singleDoor.GetComponent<MeshFilter>().mesh.vertexCount);

            Transform curve = Find(door, "弧形顶板");
            Assert.Equal("CurvePlank", PartType(curve));
            Assert.True(curve.GetComponent<MeshFilter>().mesh.vertexCount > 0);
            Assert.NotNull(curve.GetComponent<MeshCollider>().sharedMesh);
            // LastCurve on mount "z.-y": a 90 degree turn about X and -90 about Z, moved by the width and
            // twice the doubled thickness.
            Assert.True(Near(curve.localPosition, new Vector3(-1.2f, 1.672f, -0.6f)));
            // Checks where one axis lands rather than comparing quaternions, since q and -q
            // describe the same turn.
            Assert.True(Near(curve.localRotation * Vector3.up, Quaternion.Euler(90, 0, -90) * Vector3.up));
            // Called alone, CurveGeometry leaves the panel at its full size.
            Children record = new RalmeRelModel().LoadJSON(json).models[1].children[2];
            Assert.True(Near(new RalmeRel().CurveGeometry(record, new GameObject("parent")).transform.localScale, Vector3.one));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LoadKeepsTheRawAnchorsAndLoadJSONDropsNoneTokens()
    {
        TestScene.Fresh();
        var model = new RalmeRelModel();
        // Load on the parsed data, without LoadCADCabinet, leaves the second cabinet at x 0.6
        // instead of -1.2.
        GameObject root = model.Load(model.LoadJSON(File.ReadAllText(TestScene.Repo("samples/guiguicad-sample.json"))));
        Assert.True(Near(root.transform.GetChild(1).position, new Vector3(0.6f, 0, 0)));

        // A holes list holding only "none" parses to an empty list.
        GG_JSON json = model.LoadJSON("{\"models\":[{\"anchor\":\"0,0,0\",\"children\":[{\"partName\":\"a\",\"holes\":[\"none\"]}]}]}");
        Assert.Empty(json.models[0].children[0].holes);
    }

    /// <summary>
    /// Builds a "Door" parent with the given axis and a 10 by 2 by 1 handle record. It then checks
    /// that SetHandle reparents the handle and gives it scale 0.25 whatever the opening and mount.
    /// </summary>
    static Transform Handle(string parentAxis, string axis, string openway)
    {
        GameObject parent = new GameObject("Door");
        parent.AddComponent<Children_Data>().axis = parentAxis;
        Transform handle = new GameObject("Handle").transform;
        new PartAdjustment().SetHandle(handle, parent.transform,
            new Children { axis = axis, openway = openway, width = 10, height = 2, depth = 1 });
        Assert.Same(parent.transform, handle.parent);
        Assert.True(Near(handle.localScale, new Vector3(0.25f, 0.25f, 0.25f)));
        return handle;
    }

    [Fact]
    public void SetHandleScalesTurnsAndPlacesTheHandleByOpeningAndMount()
    {
        TestScene.Fresh();
        Transform plain = Handle("z", "z", "Up");
        // On a z mount "Up" and "left" both put the handle at x -17 and "Right" at x -3, with no
        // turn.
        Assert.True(Near(plain.localPosition, new Vector3(-17, 2, 4)));
        Assert.True(Near(plain.localRotation * Vector3.forward, Vector3.forward));

        Assert.True(Near(Handle("z", "z", "Right").localPosition, new Vector3(-3, 2, 4)));
        Assert.True(Near(Handle("z", "z", "left").localPosition, new Vector3(-17, 2, 4)));

        // On an x mount the handle is turned so its forward points along -x. Right and left differ
        // only in z, 1.7 against 0.3.
        Transform right = Handle("X", "x", "right");
        Assert.True(Near(right.localPosition, new Vector3(-40, 2, 1.7f)));
        Assert.True(Near(right.localRotation * Vector3.forward, new Vector3(-1, 0, 0)));
        Assert.True(Near(Handle("x", "x", "left").localPosition, new Vector3(-40, 2, 0.3f)));
    }

    [Fact]
    public void TestFramesHoldsTheFramesToRate()
    {
        TestScene.Fresh();
        TestFrames frames = new GameObject("Frames").AddComponent<TestFrames>();
        Assert.Equal(50, frames.Rate);
        Stopwatch clock = Stopwatch.StartNew();
        // Eleven frames contain ten waits between them, so at 50 per second they take at least
        // 10/50 = 0.2 s, with 1 ms allowed for timer jitter.
        for (int i = 0; i < 11; i++)
            EngineLoop.RunFrame();
        Assert.True(clock.Elapsed.TotalSeconds >= 10 / 50.0 - 0.001, clock.Elapsed.TotalSeconds.ToString());
        // vSync stays off, so the hold comes from TestFrames itself.
        Assert.Equal(0, QualitySettings.vSyncCount);
    }

    [Fact]
    public void HelpersThatCallersUseDirectly()
    {
        TestScene.Fresh();
        var gg = new RalmeRel();
        Assert.Equal("T01.png", gg.GetColorName("T01.jpg"));
        Assert.Equal("W02", gg.GetColorName("W02.jpg"));
        // The sizes 0.5, 0.3 and 0.4 give 0.6, twice the smallest, checked to five decimals.
        Assert.Equal(0.6f, gg.GetMin(new Children { width = 0.5f, height = 0.3f, depth = 0.4f }), 5);
        Assert.Equal(-2, gg.GetMin(new float[] { 3, -2, 5 }));
        Assert.True(Near(gg.LocalPostion("1,2.5,-3"), new Vector3(1, 2.5f, -3)));
        gg.CopyToClipboard("copied");
        Assert.Equal("copied", GUIUtility.systemCopyBuffer);

        Transform root = new GameObject("root").transform;
        new GameObject("a").transform.SetParent(root);
        Transform b = new GameObject("b").transform;
        b.SetParent(root);
        b.position = new Vector3(3, 0, 0);
        Transform c = new GameObject("c").transform;
        c.SetParent(b);
        // Setting c's world position after parenting puts a, b and c at x 0, 3 and 6 in world
        // space.
        c.position = new Vector3(6, 0, 0);
        var model = new RalmeRelModel();
        Assert.True(Near(gg.Centroid(root), new Vector3(3, 0, 0)));
        Assert.True(Near(model.AbsoluteCentroid(root), new Vector3(3, 0, 0)));
        // Centroid returns AbsoluteCentroid's point moved 10 along z.
        Assert.True(Near(model.Centroid(root), new Vector3(3, 0, 10)));
        Assert.True(Near(model.CameraAngle() * Vector3.forward, new Vector3(0, 0, -1)));

        // A tick is 100 ns, so 250,000,000 ticks is 25 s.
        var command = new CommandLine { startTime = DateTime.Now.Ticks - 250000000 };
        Assert.Equal(25f, command.TimeCalculate());

        // Index 1 is never set and stays null, which is what Contains(null) finds.
        var triple = new FixedArray3<string> { [0] = "a", [2] = "a" };
        Assert.True(triple.Contains(null));
        triple.Clear("a");
        Assert.Equal(new string[3], triple.ToArray());
        // Only indices 0 to 2 exist; 3 throws.
        Assert.Throws<IndexOutOfRangeException>(() => triple[3]);
        var bits = new FixedBitArray3 { [1] = true };
        Assert.Equal(1, bits.IndexOf(true));
        bits.Clear(true);
        Assert.Equal(-1, bits.IndexOf(true));
    }
}
