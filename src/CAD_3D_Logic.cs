/*
 * Turns each cabinet in CADVariables.AllWBS into a page of 2D line segments, one cabinet after
 * another. Per plank it makes one object per distinct mesh vertex, links vertex pairs that differ
 * along a single axis, and fills each link with evenly spaced "extra" points. After each extra's
 * CheckPoint runs, the unbroken runs of remaining points become 3D line endpoints, every other
 * helper object is destroyed, and the endpoints are projected through the camera. The stages share
 * state through the lists in CADVariables._3D_operations, which LoadCADNow clears per cabinet;
 * pages gather in JsonData, which is written out after the last cabinet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CAD_3D_Logic : MonoBehaviour
{
    /// <summary>
    /// Collects one Pages entry per cabinet in processing order; ResetThis replaces it and
    /// SaveIntoJson serializes it.
    /// </summary>
    public JsonData JsonData;
    /// <summary>
    /// Clears the collected pages and starts with cabinet 0; Draw_Vertices_And_Extras chains the
    /// remaining cabinets, so this coroutine ends before the work does.
    /// </summary>
    public IEnumerator LoadModel()
    {
        ResetThis();
        LoadCADNow(0);
        yield return null;
    }
    /// <summary>
    /// Prepares cabinet cab_now: clears the shared operation lists, places the cabinet and hands
    /// off to Draw_Vertices_And_Extras, which calls back here with the next index.
    /// </summary>
    void LoadCADNow(int cab_now)
    {
        // The previous cabinet is destroyed only when the next one starts, so its objects stay in
        // the scene until then.
        if (cab_now > 0)
        {
            Destroy(CADVariables.AllWBS[cab_now-1].gameObject);
        }
        Pages page = new(cab_now);
        page.Data.Cabinet_Time = CADVariables.commandLine.TimeCalculate();
        // Fresh lists per cabinet; without them the previous cabinet's lines, and references to
        // its destroyed objects, would be processed again for this page.
        CADVariables._3D_operations.series = new List<CADSeries>();
        CADVariables._3D_operations.Extras = new List<Transform>();
        CADVariables._3D_operations.Vertices = new List<Transform>();
        CADVariables._3D_operations.lines3D = new List<Lines3D>();
        CADVariables._3D_operations.lines2D = new List<Lines2D>();
        Transform wbs = CADVariables.AllWBS[cab_now];
        MeshRenderer[] renderers = wbs.GetComponentsInChildren<MeshRenderer>(true);
        var modelData = wbs.GetComponent<RALMEREL.GG_Model_Data>();
        // For width 600 and depth 400 the cabinet goes to (600, 0, -800), offset by its width on x
        // and by twice its depth toward negative z.
        Vector3 LoadPos = new(modelData.width, 0, -modelData.depth * 2);
        // Detaching first makes localPosition and localRotation world values, so every cabinet is
        // placed the same way whatever its former parent was.
        wbs.parent = null;
        wbs.localPosition = LoadPos;
        wbs.localRotation = Quaternion.identity;
        StartCoroutine(Draw_Vertices_And_Extras(renderers, cab_now, page));
    }
    /// <summary>
    /// Runs the per-cabinet stages in a fixed order: vertices and extras, visibility checks, line
    /// building and cleanup, projection, then either the next cabinet or the final save.
    /// </summary>
    IEnumerator Draw_Vertices_And_Extras(MeshRenderer[] renderers, int cab_now, Pages page)
    {
        // StartCoroutine runs an iterator at once up to its first yield. SetSinglePlankVertices
        // and the coroutines it starts only yield at their end, so all vertices, links and extras
        // exist when this loop finishes.
        foreach (var m in renderers)
        {
            StartCoroutine(SetSinglePlankVertices(m.transform));
        }

        yield return new WaitForEndOfFrame();

        StartCoroutine(CheckNotLookingPoints());

        // Destroy takes effect at the end of the frame, so after this wait any extras destroyed
        // during CheckPoint compare equal to null when SplitList inspects them.
        yield return new WaitForEndOfFrame();

        // RemoveExtra also runs synchronously up to its closing yield, so lines3D is complete
        // before DrawLines2_5D reads it; a yield placed earlier in RemoveExtra would leave this
        // page empty.
        StartCoroutine(RemoveExtra(renderers));

        DrawLines2_5D(page);

        // With total 3 this goes on to cabinets 1 and 2 and saves after index 2; each cabinet is
        // started from the previous cabinet's coroutine.
        if (cab_now < CADVariables.total-1)
        {
            cab_now++;
            LoadCADNow(cab_now);
        }
        else
        {
            SaveIntoJson();
        }
    }
    /// <summary>
    /// Writes the collected pages as JSON to CADData.FilePath, logs the path and the elapsed value,
    /// then quits; it runs once, after the last cabinet.
    /// </summary>
    private void SaveIntoJson()
    {
        var filepath = CADData.FilePath;
        print(filepath);
        CADData.SaveLogs(filepath, false);
        string json_data = JsonUtility.ToJson(JsonData);
        System.IO.File.WriteAllText(filepath, json_data);
        CADData.SaveLogs($"Application Quit in {CADVariables.commandLine.TimeCalculate()} seconds!", false);
        Application.Quit();
    }
    /// <summary>
    /// Projects every 3D line of the current cabinet into page.Data.Points, one Points entry per
    /// line, then destroys the line endpoints and adds the finished page to JsonData.
    /// </summary>
    void DrawLines2_5D(Pages page)
    {
        print("Loading 2D");
        // TotalPoints counts lines, not endpoints: 12 lines give 12 here and 12 Points entries.
        page.Data.TotalPoints = CADVariables._3D_operations.lines3D.Count;
        page.Data.TimeElapsed = CADVariables.commandLine.TimeCalculate();
        foreach (var line in CADVariables._3D_operations.lines3D)
        {
            var start_2D = V3ToV25(line.start.position);
            var end_2D = V3ToV25(line.end.position);
            Lines2D lines2D = new() 
            {
                start = start_2D, 
                end = end_2D 
            };
            CADVariables._3D_operations.lines2D.Add(lines2D);

            Points points = new();

            // Only x and y are kept; the screen depth was already dropped when V3ToV25 converted
            // to Vector2.
            float[] firstpoint = { start_2D.x, start_2D.y};
            float[] secondpoint = { end_2D.x, end_2D.y };
            points.start = firstpoint;
            points.end = secondpoint;
            page.Data.Points.Add(points);
        }
        // Destroy is deferred to the end of the frame, so the positions read above are unaffected
        // by these calls.
        for (int i = 0; i < CADVariables._3D_operations.lines3D.Count; i++)
        {
            Destroy(CADVariables._3D_operations.lines3D[i].start.gameObject);
            Destroy(CADVariables._3D_operations.lines3D[i].end.gameObject);
        }
        JsonData.Pages.Add(page);
    }
    /// <summary>
    /// Converts a world point to screen pixels with the origin moved to the middle of a 1180 by 840
    /// area. Dividing and then multiplying by scale cancels out, so a screen point (700, 500)
    /// becomes (110, 80).
    /// </summary>
    public Vector2 V3ToV25(Vector3 point)
    {
        float scale = 100;
        Vector2 frame = new(1180, 840);
        Vector2 V2Point = CADVariables.lookingPoints._3DCamera.WorldToScreenPoint(point);
        V2Point /= scale;
        V2Point = new Vector2(V2Point.x * scale - frame.x / 2, V2Point.y * scale - frame.y / 2);
        return V2Point;
    }
    /// <summary>
    /// Must run after all extras exist and before RemoveExtra groups them into lines.
    /// </summary>
    IEnumerator CheckNotLookingPoints()
    {
        foreach (var p_now in CADVariables._3D_operations.Extras)
        {
            p_now.GetComponent<CAD_Profile>().CheckPoint();
        }
        yield return null;
    }
    /// <summary>
    /// First builds 3D lines from the extra series of every link, then destroys the extras and
    /// vertex objects, detaches the line endpoints and finally destroys the plank objects.
    /// </summary>
    IEnumerator RemoveExtra(MeshRenderer[] renderers)
    {
        /* Create Extra */
        foreach (var s in CADVariables._3D_operations.series)
        {
            foreach (var t in s.Series)
            {
                var pointsDatas = t.GetComponent<CAD_Profile>().myPointsDatas;
                foreach(var p_now in pointsDatas)
                {
                    foreach(var _series in p_now.Series)
                    {
                        // SplitList turns each gap-free run of remaining extras into one line
                        // added to lines3D.
                        SplitList(_series.Data);
                    }
                }
            }
        }
        /* Remove Extra */
        foreach (var s in CADVariables._3D_operations.series)
        {
            // All extras of a vertex's links are destroyed before the vertex itself; entries
            // already destroyed compare equal to null and are skipped.
            for (int i = 0; i < s.Series.Count; i++)
            {
                var t = s.Series[i];
                var pointsDatas = t.GetComponent<CAD_Profile>().myPointsDatas;
                foreach (var p_now in pointsDatas)
                {
                    foreach (var _series in p_now.Series)
                    {
                        var l = _series.Data;
                        for (int j = 0; j < l.Count; j++)
                        {
                            var series_now = l[j];
                            if (series_now)
                            {
                                Destroy(series_now);
                            }
                        }
                    }
                }
                Destroy(t.gameObject);
            }
        }
        // Removing not any child vertices
        foreach (var l3 in CADVariables._3D_operations.lines3D)
        {
            // Line endpoints were parented to the plank. The parent setter keeps their world
            // position, and detaching keeps them alive when the plank objects below are destroyed
            // together with their children.
            l3.start.transform.parent = null;
            l3.end.transform.parent = null;
        }
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i])
            {
                Destroy(renderers[i].gameObject);
            }
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Finds runs of consecutive live entries, where destroyed or null entries act as gaps, and
    /// makes a line from the first to the last entry of each run. For [A, B, C, null, D, E] it
    /// yields [A, C] and [D, E]; a one-entry run pairs with itself and is dropped below.
    /// </summary>
    public List<List<GameObject>> SplitList(List<GameObject> oldList)
    {
        List<List<GameObject>> newList = new();
        int indexCounter = 0;
        // indexCounter holds the index of the open run's first entry, or -1 between runs. It
        // starts at 0 so a run can begin at index 0, and the scan starts at 1 because steps also
        // look at the entry before. Fewer than two entries give no lines.
        for (int i = 1; i < oldList.Count; i++)
        {
            if (oldList[i])
            {
                if (i == oldList.Count - 1)
                {
                    if (indexCounter >= 0 && indexCounter != i)
                    {
                        // If the run's first entry was destroyed, the start moves forward to the
                        // next live entry.
                        if (oldList[indexCounter] == null)
                        {
                            for (int j = indexCounter+1; j < oldList.Count; j++)
                            {
                                if (oldList[j] != null)
                                {
                                    indexCounter = j;
                                    break;
                                }
                            }
                        }
                        if (oldList[indexCounter] != null)
                        {
                            List<GameObject> x = new List<GameObject>();
                            x.Add(oldList[indexCounter]);
                            x.Add(oldList[i]);
                            newList.Add(x);
                        }
                    }
                }
                else
                {
                    // A live entry after a gap opens a new run.
                    if (indexCounter < 0)
                    {
                        indexCounter = i;
                    }
                }
            }
            else
            {
                if (!oldList[i])
                {
                    if (i == oldList.Count - 1)
                    {
                        // At the last index a gap closes the open run at the entry just before it.
                        if (indexCounter >= 0 && indexCounter != i - 1)
                        {
                            if (oldList[indexCounter] == null)
                            {
                                for (int j = indexCounter + 1; j < oldList.Count; j++)
                                {
                                    if (oldList[j] != null)
                                    {
                                        indexCounter = j;
                                        break;
                                    }
                                }
                            }
                            if (oldList[indexCounter] != null)
                            {
                                List<GameObject> x = new List<GameObject>();
                                x.Add(oldList[indexCounter]);
                                x.Add(oldList[i - 1]);
                                newList.Add(x);
                            }
                        }
                    }
                    else if (oldList[i - 1] && indexCounter < 0)
                    {
                        // Opens a run at the previous entry when it is live and no run is open.
                        indexCounter = i - 1;
                    }
                    else if (indexCounter >= 0)
                    {
                        // A gap in the middle closes the open run at the previous entry and resets
                        // indexCounter to -1.
                        if (oldList[indexCounter] == null)
                        {
                            for (int j = indexCounter + 1; j < oldList.Count; j++)
                            {
                                if (oldList[j] != null)
                                {
                                    indexCounter = j;
                                    break;
                                }
                            }
                        }
                        if (oldList[indexCounter] != null)
                        {
                            List<GameObject> x = new List<GameObject>();
                            x.Add(oldList[indexCounter]);
                            x.Add(oldList[i-1]);
                            indexCounter = -1;
                            newList.Add(x);
                        }
                    }
                }
            }
        }
        int x1 = newList.Count;
        for (int i = 0; i < x1; i++)
        {
            var y = newList[i];
            // Pairs with equal ends or a destroyed end are removed; for each remaining pair a
            // Start and an End object are made, each holding the other through Lines3DData.
            if (y[0] == y[1])
            {
                newList[i] = null;
            }
            else if (y[0] == null || y[1] == null)
            {
                newList[i] = null;
            }
            else
            {
                var line3D_start = new GameObject("Start");
                var line3D_end = new GameObject("End");
                line3D_start.AddComponent<Lines3DData>().SetData(line3D_end.transform);
                line3D_end.AddComponent<Lines3DData>().SetData(line3D_start.transform);
                // They copy the parent and local position of the pair's entries, so they sit at
                // the same spot in the plank and outlive the later destruction of those entries.
                line3D_start.transform.parent = y[0].transform.parent;
                line3D_end.transform.parent = y[1].transform.parent;
                line3D_start.transform.localPosition = y[0].transform.localPosition;
                line3D_end.transform.localPosition = y[1].transform.localPosition;

                Lines3D lines3D = new() { start = line3D_start.transform, end = line3D_end.transform };
                CADVariables._3D_operations.lines3D.Add(lines3D);
            }
        }
        newList.RemoveAll((item) => item == null);
        return newList;
    }
    /// <summary>
    /// For each link of this vertex, creates extras every 0.0125 units along the link's axis, from
    /// the lower end toward the higher one, and stores them as a Series on the link and in the
    /// shared Extras list.
    /// </summary>
    IEnumerator DrawExtraPoints(Transform start)
    {
        if (start.GetComponent<CAD_Profile>())
        {
            var lst = start.GetComponent<CAD_Profile>().myPointsDatas;
            float length = 0.0125f;
            string extra_name = "extra";
            foreach (var point in lst)
            {
                var end = point.LookingPoint;
                // getAxis returns "" when x and y are both zero, and the switch below treats that
                // as z.
                var axis = getAxis(point.difference);
                float start_pos = 0f;
                float end_pos;
                Vector3 incrementVector = Vector3.zero;
                var align = AlignPoints(start, end, axis);
                var start_t = align[0];
                var end_t = align[1];
                switch (axis)
                {
                    case "x":
                        incrementVector.x = length;
                        start_pos = start_t.transform.localPosition.x;
                        end_pos = end_t.transform.localPosition.x;
                        break;
                    case "y":
                        incrementVector.y = length;
                        start_pos = start_t.transform.localPosition.y;
                        end_pos = end_t.transform.localPosition.y;
                        break;
                    default:
                        incrementVector.z = length;
                        start_pos = start_t.transform.localPosition.z;
                        end_pos = end_t.transform.localPosition.z;
                        break;
                }
                Vector3 n_pos = start_t.transform.localPosition + incrementVector;
                List<GameObject> c = new();
                // From 0 to 0.05 this makes extras at 0.0125, 0.025, 0.0375 and 0.05, so the last
                // lands on or just past the far end; rounding in the running sums can add or drop
                // one step.
                while (start_pos < end_pos)
                {
                    GameObject e = new(extra_name)
                    {
                        transform =
                    {
                        parent = start.parent,
                        localPosition = n_pos,
                    }
                    };
                    // Extras share the plank as parent with the vertices and use the same local
                    // coordinates; the last argument is true here and false for vertices.
                    e.AddComponent<CAD_Profile>().SetProfile(n_pos, CADVariables.lookingPoints._3DCamera, true);
                    c.Add(e);
                    n_pos = n_pos + incrementVector;
                    start_pos = start_pos + length;
                    CADVariables._3D_operations.Extras.Add(e.transform);
                }
                Series x = new() { Data = c };
                point.Series.Add(x);
            }
        }
        yield return null;
    }
    /// <summary>
    /// Orders the two transforms by their local coordinate on the axis, smaller first; on a tie end
    /// comes first, and "" or any other axis uses z.
    /// </summary>
    public static Transform[] AlignPoints(Transform start, Transform end, string axis)
    {
        var t_now = new Transform[2];
        var start_Pos = start.localPosition;
        var end_Pos = end.localPosition;
        switch (axis)
        {
            case "x":
                if (start_Pos.x < end_Pos.x)
                {
                    t_now[0] = start;
                    t_now[1] = end;
                }
                else
                {
                    t_now[1] = start;
                    t_now[0] = end;
                }
                break;
            case "y":
                if (start_Pos.y < end_Pos.y)
                {
                    t_now[0] = start;
                    t_now[1] = end;
                }
                else
                {
                    t_now[1] = start;
                    t_now[0] = end;
                }
                break;
            default:
                if (start_Pos.z < end_Pos.z)
                {
                    t_now[0] = start;
                    t_now[1] = end;
                }
                else
                {
                    t_now[1] = start;
                    t_now[0] = end;
                }
                break;
        }
        return t_now;
    }
    /// <summary>
    /// Get Point Non Zero Axis
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static string getAxis(Vector3 point)
    {
        if (point.x != 0)
        {
            return "x";
        }
        else if (point.y != 0)
        {
            return "y";
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Makes one child "vertex" object per distinct position in the plank's mesh, records them as
    /// one CADSeries and in Vertices, then starts link and extra creation; all of it completes
    /// before this coroutine first yields.
    /// </summary>
    public IEnumerator SetSinglePlankVertices(Transform plank)
    {
        Mesh plank_mesh = plank.GetComponent<MeshFilter>().sharedMesh;
        List<Vector3> vertices = new();
        List<Transform> currentVertices = new();
        foreach (var v3 in plank_mesh.vertices)
        {
            // Mesh vertices repeat where triangles meet; List.Contains compares exact Vector3
            // values, so only identical positions merge.
            if (!vertices.Contains(v3))
            {
                GameObject vertex = new("vertex");
                vertex.transform.parent = plank;
                vertex.transform.localPosition = v3;
                vertices.Add(v3);
                currentVertices.Add(vertex.transform);
                vertex.AddComponent<CAD_Profile>().SetProfile(v3, CADVariables.lookingPoints._3DCamera, false);
            }
        }
        CADSeries x = new() { Series = currentVertices };
        CADVariables._3D_operations.series.Add(x);
        currentVertices.ForEach(p_now =>
        {
            CADVariables._3D_operations.Vertices.Add(p_now);
        });
        StartCoroutine(FindLookingPoints(currentVertices));
        yield return null;
    }
    /// <summary>
    /// Compares every ordered pair of this plank's vertices, records a link for each pair lying
    /// straight along one axis, then draws extras for every vertex.
    /// </summary>
    IEnumerator FindLookingPoints(List<Transform> CurrentPoints)
    {
        for (int i = 0; i < CurrentPoints.Count; i++)
        {
            var start = CurrentPoints[i];
            CAD_Profile start_profile = start.GetComponent<CAD_Profile>();
            // Work grows with the square of the vertex count: an axis-aligned box mesh with 8
            // vertices makes 56 comparisons and records 12 links.
            for (int j = 0; j < CurrentPoints.Count; j++)
            {
                if (i != j)
                {
                    var end = CurrentPoints[j];
                    var difference = getDifference(start, end);
                    if (IsLooking(start, end, difference)) // if end point is looking to the start
                    {
                        MyPointsData nPoint = new(end, difference);
                        start_profile.myPointsDatas.Add(nPoint);
                    }
                }
            }
        }
        foreach (var t in CurrentPoints)
        {
            StartCoroutine(DrawExtraPoints(t));
        }
        yield return null;
    }
    /// <summary>
    /// Both transforms have the plank as parent, so the difference of local positions is the edge
    /// vector in the plank's own space.
    /// </summary>
    public static Vector3 getDifference(Transform start, Transform end)
    {
        var start_p = start.transform.localPosition;
        var end_p = end.transform.localPosition;
        return start_p - end_p;
    }
    /// <summary>
    /// True for a new pair whose difference has exactly two zero components: (0, 0.3, 0) qualifies,
    /// but the diagonal (0.2, 0.3, 0) does not.
    /// </summary>
    public static bool IsLooking(Transform start, Transform end, Vector3 difference)
    {
        bool res = false;
        if (!alreadyDrawn(start, end))
        {

            res = ((3 - getZeros(difference)) == 1);
        }
        return res;
    }
    /// <summary>
    /// A pair counts as drawn when end already links back to start, so each unordered pair is
    /// linked once, on the vertex the outer loop reaches first.
    /// </summary>
    private static bool alreadyDrawn(Transform start, Transform end)
    {
        if (end.GetComponent<CAD_Profile>())
        {
            CAD_Profile e = end.GetComponent<CAD_Profile>();
            bool res = false;
            foreach (var r in e.myPointsDatas)
            {
                if (r.LookingPoint == start)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }
        // Without a CAD_Profile on end, the pair is treated as drawn and is never linked.
        return true;
    }
    /// <summary>
    /// Uses exact float comparison, so a component of 1e-7 counts as nonzero and a nearly aligned
    /// pair forms no link.
    /// </summary>
    public static int getZeros(Vector3 point)
    {
        int v = 0;
        if (point.x == 0)
        {
            v++;
        }
        if (point.y == 0)
        {
            v++;
        }
        if (point.z == 0)
        {
            v++;
        }
        return v;
    }
    /// <summary>
    /// Starts a new page collection; LoadCADNow clears the shared operation lists per cabinet.
    /// </summary>
    private void ResetThis()
    {
        JsonData = new JsonData();
    }
}
