/*
 * Runs the built player as a child process in a new temporary folder holding a design file, then
 * reads what it writes into that folder's CAD subfolder: Input.txt, 2D.json, 3D.json, Logs.txt and
 * Message.txt. Start launches and waits, and Run reads the results. For hidden-line checks, the
 * tests build the twelve edges of the expected box and project them through a camera posed as the
 * program poses its own. They then require that the visible edges, and only those, appear as page
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RALMEREL;
using UnityEngine;
using Xunit;

/// <summary>Runs the player as a user does: a child process in a fresh folder holding the design file.</summary>
public class PlayerTests
{
    /// <summary>
    /// Holds one run's folder and exit code; every read is relative to the CAD subfolder, and Pages
    /// throws if a file has no Pages array.
    /// </summary>
    sealed class Run
    {
        public string Folder;
        public int ExitCode;
        public string Read(string name) => File.ReadAllText(Path.Combine(Folder, "CAD", name));
        public bool Has(string name) => File.Exists(Path.Combine(Folder, "CAD", name));
        public JArray Pages(string name) => (JArray)JObject.Parse(Read(name))["Pages"];
    }

    static Run Start(string fileName, string content, params string[] args)
    {
        // A GUID-named folder per run keeps runs from seeing each other's output files.
        string folder = Path.Combine(Path.GetTempPath(), "cad-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // A null file name starts the player with no design file written.
        if (fileName != null)
            File.WriteAllText(Path.Combine(folder, fileName), content);
        // DOTNET_HOST_PATH names the running dotnet host; without it, "dotnet" is resolved from
        // the PATH.
        var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // Player.dll is expected beside the test assembly.
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        foreach (string a in args)
            info.ArgumentList.Add(a);
        using Process p = Process.Start(info);
        // Both redirected streams are read asynchronously and discarded so the child never blocks
        // on a full pipe.
        p.OutputDataReceived += (s, e) => { };
        p.ErrorDataReceived += (s, e) => { };
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        // Waits at most 120,000 ms, two minutes, and fails with a message instead of hanging.
        Assert.True(p.WaitForExit(120000), "the player did not quit");
        return new Run { Folder = folder, ExitCode = p.ExitCode };
    }

    [Fact]
    public void TheSampleGivesAFrontAndA3DPagePerCabinet()
    {
        string sample = File.ReadAllText(TestScene.Repo("samples/guiguicad-sample.json"));
        Run run = Start("guiguicad-sample.json", sample, "guiguicad-sample.json");

        Assert.Equal(0, run.ExitCode);
        Assert.False(run.Has("Message.txt"));
        // Input.txt must be a verbatim copy of the design file.
        Assert.Equal(sample, run.Read("Input.txt"));
        foreach (string name in new[] { "2D.json", "3D.json" })
        {
            JArray pages = run.Pages(name);
            // Both files hold one page per cabinet, numbered 0 and 1, each with at least one line.
            Assert.Equal(new[] { 0, 1 }, pages.Select(p => (int)p["page"]));
            Assert.All(pages, p => Assert.NotEmpty(p["Data"]["Points"]));
        }
        JArray fronts = run.Pages("2D.json");
        foreach (JToken page in fronts)
            Assert.Equal(new[] { "800", "600" }, page["Dimensions"].Select(d => (string)d["DimenstionLines"].Single()["text"]));
        // The door cabinet's front shows the door's outline, the open one's its tilted shelf.
        float height = (float)fronts[1]["maxY"] - (float)fronts[1]["minY"];
        // Vertical lines longer than half the page's height are the door's two sides.
        Assert.Equal(2, Lines(fronts[1]).Count(l => Math.Abs(l.start.x - l.end.x) < 0.01f && Length(l) > height / 2));
        // The door's four edges and the curved panel's six; extras along z made no stray pieces.
        Assert.Equal(10, Lines(fronts[1]).Length);
        // tan 5° ≈ 0.087 lies in the 0.03 to 0.2 slope window, so this finds the tilted shelf as a
        // long line.
        Assert.Contains(Lines(fronts[0]), l => Length(l) > 100 && Math.Abs((l.end.y - l.start.y) / (l.end.x - l.start.x)) is > 0.03f and < 0.2f);

        string[] logs = run.Read("Logs.txt").Split('\n');
        Assert.Equal(1, logs.Count(l => l == "1/2"));
        Assert.Equal(1, logs.Count(l => l == "2/2"));
        Assert.Contains("Working at Wardrobe 2", logs);
        Assert.Contains(logs, l => l.StartsWith("Application Quit in"));
    }

    /// <summary>
    /// InsetPlank is 0.05 in from the plain plank on x and y, 0.1 smaller on each of those sides,
    /// and shallower, so a door in front can cover it.
    /// </summary>
    const string Plank = "{ \"partName\": \"板\", \"anchor\": \"0,0,0.3\", \"axis\": \"x\", \"width\": 0.6, \"height\": 0.8, \"depth\": 0.3 }";
    const string InsetPlank = "{ \"partName\": \"板\", \"anchor\": \"0.05,0.05,0.3\", \"axis\": \"x\", \"width\": 0.5, \"height\": 0.7, \"depth\": 0.2 }";
    const string Door = "{ \"partName\": \"SingleDoor\", \"anchor\": \"0,0,0\", \"axis\": \"z\", \"width\": 0.6, \"height\": 0.8, \"depth\": 0.02, \"openway\": \"right\", \"children\": [] }";

    /// <summary>
    /// Wraps the parts into one 0.6 by 0.8 by 0.3 cabinet anchored at the origin.
    /// </summary>
    static string Design(params string[] parts) =>
        "{ \"models\": [ { \"partName\": \"One\", \"anchor\": \"0,0,0\", \"axis\": \"z\", \"width\": 0.6, \"height\": 0.8, \"depth\": 0.3, \"children\": [ " +
        string.Join(", ", parts) + " ] } ] }";

    /// <summary>Screen points of a page, as the program's camera at this pose gives them.</summary>
    static Func<Vector3, Vector2> Projector(Vector3 position, Quaternion rotation)
    {
        // Clears the scene so this camera is the only one.
        EngineLoop.Clear();
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        camera.transform.position = position;
        camera.transform.rotation = rotation;
        // The fixed (590, 420) shift moves screen points into the same frame as the page's points.
        return p => (Vector2)camera.WorldToScreenPoint(p) - new Vector2(590, 420);
    }

    static (Vector2 start, Vector2 end)[] Lines(JToken page) =>
        page["Data"]["Points"].Select(p => (new Vector2((float)p["start"][0], (float)p["start"][1]), new Vector2((float)p["end"][0], (float)p["end"][1]))).ToArray();

    /// <summary>
    /// Screen-space tolerance is 6 units, far looser than the model tests' 1e-4.
    /// </summary>
    static bool Near(Vector2 a, Vector2 b) => ((Vector3)(a - b)).magnitude < 6;

    /// <summary>True when some line of the page runs along the edge from a to b.</summary>
    static bool Drawn((Vector2 start, Vector2 end)[] lines, Vector2 a, Vector2 b) =>
        lines.Any(l => (Near(l.start, a) && Near(l.end, b)) || (Near(l.start, b) && Near(l.end, a)));

    static float Length((Vector2 start, Vector2 end) l) => ((Vector3)(l.end - l.start)).magnitude;

    /// <summary>The edges of a box given by its least and greatest corners.</summary>
    static List<(Vector3, Vector3)> Edges(Vector3 min, Vector3 max)
    {
        // For each axis, four edges run parallel to it; bits 0 and 1 of i pick the low or high
        // value on the other two axes, giving twelve edges. Each edge starts at the low end, so
        // for example axis 0 with i = 0 runs from min to (max.x, min.y, min.z).
        var edges = new List<(Vector3, Vector3)>();
        for (int axis = 0; axis < 3; axis++)
            for (int i = 0; i < 4; i++)
            {
                float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                int u = (axis + 1) % 3, v = (axis + 2) % 3;
                float[] a = new float[3], b = new float[3];
                a[axis] = lo[axis]; b[axis] = hi[axis];
                a[u] = b[u] = (i & 1) == 0 ? lo[u] : hi[u];
                a[v] = b[v] = (i & 2) == 0 ? lo[v] : hi[v];
                edges.Add((new Vector3(a[0], a[1], a[2]), new Vector3(b[0], b[1], b[2])));
            }
        return edges;
    }

    [Fact]
    public void HiddenLinesAreRemovedFromBothViews()
    {
        Run plank = Start("guiguicad-plank.json", Design(Plank), "guiguicad-plank.json");
        Assert.Equal(0, plank.ExitCode);
        // The program moves the cabinet to (width, 0, -2 x depth): the plank fills x -0.6..0.6,
        // y 0..1.6 and z -1.2..-0.6. Seen from the 3D camera, the edges at its corner of least x,
        // y and z are hidden.
        Vector3 min = new Vector3(-0.6f, 0, -1.2f), max = new Vector3(0.6f, 1.6f, -0.6f);
        var project3D = Projector(new Vector3(2, 2.5f, 3.5f), Quaternion.Euler(20, 204, 0));
        var lines3D = Lines(plank.Pages("3D.json").Single());
        // Exactly three edges start at min, one per axis with i = 0, so 12 − 3 = 9 remain.
        var visible = Edges(min, max).Where(e => e.Item1 != min).ToList();
        Assert.Equal(9, visible.Count);
        Assert.All(visible, e => Assert.True(Drawn(lines3D, project3D(e.Item1), project3D(e.Item2))));
        // No more than those nine lines are longer than 10 units, so no hidden edge was drawn.
        Assert.Equal(9, lines3D.Count(l => Length(l) > 10));

        // The front camera stands at (centre.x / 2 + width, centre.y, centre.z + 2 x (width +
        // height)) of the cabinet's centroid (0, 0, -0.6) before the move, looking along -z.
        var projectFront = Projector(new Vector3(0.6f, 0, 2.2f), new RalmeRelModel().CameraAngle());
        var lines2D = Lines(plank.Pages("2D.json").Single());
        // From the front only the four edges of the face at z = max.z are drawn.
        Assert.Equal(4, lines2D.Length);
        Assert.All(Edges(min, max).Where(e => e.Item1.z == max.z && e.Item2.z == max.z),
            e => Assert.True(Drawn(lines2D, projectFront(e.Item1), projectFront(e.Item2))));

        // A door in front of a smaller plank hides it: the centroid is (-0.1, 0.1, -0.6) / 2.
        Run door = Start("guiguicad-door.json", Design(InsetPlank, Door), "guiguicad-door.json");
        Assert.Equal(0, door.ExitCode);
        // Halving (-0.1, 0.1, -0.6) gives the centroid (-0.05, 0.05, -0.3). The camera is then at
        // x -0.05/2 + 0.6, y 0.05 and z -0.3 + 2 × (0.6 + 0.8) = 2.5.
        projectFront = Projector(new Vector3(0.6f - 0.1f / 4, 0.1f / 2, 2.5f), new RalmeRelModel().CameraAngle());
        lines2D = Lines(door.Pages("2D.json").Single());
        Assert.Equal(4, lines2D.Length);
        // Only the door's front face at z -0.56 shows; the plank behind adds no lines to the four.
        Assert.All(Edges(new Vector3(-0.6f, 0, -0.6f), new Vector3(0.6f, 1.6f, -0.56f)).Where(e => e.Item1.z == -0.56f && e.Item2.z == -0.56f),
            e => Assert.True(Drawn(lines2D, projectFront(e.Item1), projectFront(e.Item2))));
    }

    [Fact]
    public void InputErrorsLeaveOnlyTheMessage()
    {
        // Takes the reader's own message for "{" so the expected Message.txt text isn't
        // hard-coded.
        string readerMessage = Assert.ThrowsAny<Exception>(() => new RalmeRelModel().LoadJSON("{")).Message;
        var cases = new[]
        {
            (Start("design.json", Design(Plank), "design.json"), "Can't find json data"),
            (Start("guiguicad-empty.json", "", "guiguicad-empty.json"), "Can't find json data"),
            (Start("guiguicad-broken.json", "{", "guiguicad-broken.json"), readerMessage),
        };
        foreach (var (run, message) in cases)
        {
            // Input errors still end with exit code 0, leave exactly the message in Message.txt
            // and write no 3D.json.
            Assert.Equal(0, run.ExitCode);
            Assert.Equal(message, run.Read("Message.txt"));
            Assert.False(run.Has("3D.json"));
        }
    }
}
