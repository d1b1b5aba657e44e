/*
 * Turns a cabinet model into 2D line pages, one per wardrobe, and writes them out as JSON. Each
 * direct child of the loaded root is a wardrobe, and the wardrobes are handled one after another.
 * A marker goes on each distinct mesh vertex, and vertex pairs that differ along one axis are
 * linked and filled with evenly spaced extra markers. The extras are checked, each unbroken run of
 * surviving markers becomes a 3D line, and the lines are projected to screen space and stored as a
 * page in JsonData. After the last wardrobe the file is written and the application quits; the
 * CADOperations lists carry state between steps and are renewed for each wardrobe.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALMEREL;
using System.IO;
using Newtonsoft.Json;

public class CADLoader : MonoBehaviour {
    RalmeRelModel ggm;
    CADOperations operations;
    CommandLine commandLine;
    public JsonData JsonData;
    public List<Transform> AllWBS;
    /// <summary>
    /// This is the number of wardrobes; the chain in Draw_Vertices_And_Extras stops after index
    /// total - 1.
    /// </summary>
    public int total;


    /// <summary>
    /// The cl argument supplies TimeCalculate for timings, so it is stored before any wardrobe
    /// runs; the work goes on in nested coroutines after this one yields.
    /// </summary>
    public IEnumerator LoadModel(string json_data, CommandLine cl) {
        commandLine = cl;
        // A fresh model and a fresh operations object must exist before LoadCADCabinet, which uses
        // ggm.
        ResetThis();
        Transform root = ggm.LoadCADCabinet(json_data);
        Debug.LogError("All WB Loaded");
        CADData.SaveLogs("All WB Loaded");
        AllWBS = GetWbs(root);
        total = AllWBS.Count;
        this.JsonData = new JsonData();

        LoadCADNow(0);
        yield return null;
    }


    /// <summary>
    /// Prepares wardrobe cab_now and starts its processing. The previous wardrobe is destroyed
    /// first, because its lines have already been turned into a page.
    /// </summary>
    private void LoadCADNow(int cab_now) {
        if (cab_now > 0)
            Destroy(AllWBS[cab_now - 1].gameObject);

        CADData.SaveLogs("Working at Wardrobe " + (cab_now + 1));
        Pages page = new Pages(cab_now);
        page.Data.Cabinet_Time = commandLine.TimeCalculate();
        // New lists drop the markers and lines of the previous wardrobe, so each page holds only
        // its own lines.
        operations.series = new List<CADSeries>();
        operations.Extras = new List<Transform>();
        operations.Vertices = new List<Transform>();
        operations.lines3D = new List<Lines3D>();
        operations.lines2D = new List<Lines2D>();

        var renderers = AllWBS[cab_now].GetComponentsInChildren<MeshRenderer>(true);

        var ggmd = AllWBS[cab_now].GetComponent<GG_Model_Data>();
        // Places the wardrobe by its own size: width 0.6 and depth 0.5 give (0.6, 0, -1). After
        // the wardrobe is detached, localPosition is a world position.
        Vector3 pos = new Vector3(ggmd.width, 0, -ggmd.depth * 2);
        // Detaching from the root, which GetWbs deactivated, leaves the wardrobe's own active flag
        // to decide whether it is active.
        AllWBS[cab_now].parent = null;
        AllWBS[cab_now].localPosition = pos;
        AllWBS[cab_now].localRotation = Quaternion.identity;

        CADData.SaveLogs("Meshes = " + renderers.Length);
        StartCoroutine(
            Draw_Vertices_And_Extras(renderers,
            cab_now,
            page
        ));


    }

    /// <summary>
    /// Runs the steps for one wardrobe in order, waiting one frame per mesh and one per vertex, so
    /// the frame count grows with the model. Each coroutine started here does all its work before
    /// its first yield, so a step is complete when StartCoroutine returns and the next step sees
    /// its results.
    /// </summary>
    private IEnumerator Draw_Vertices_And_Extras(MeshRenderer[] renderers,
        int cab_now,
        Pages page) {
        foreach (MeshRenderer rend in renderers) {
            yield return new WaitForEndOfFrame();
            StartCoroutine(SetSinglePlankVertices(rend.transform));
        }
        CADData.SaveLogs("Vertices of Wardrobe " + (cab_now + 1) + " loaded!");
        yield return new WaitForEndOfFrame();

        // operations.Vertices is complete at this point, because each SetSinglePlankVertices call
        // filled it synchronously.
        foreach (var point in operations.Vertices) {
            yield return new WaitForEndOfFrame();
            StartCoroutine(DrawExtraPoints(point));
        }
        yield return new WaitForEndOfFrame();
        StartCoroutine(CheckNotLookingPoints());
        // This end-of-frame wait lets any Destroy issued during CheckPoint take effect, so the
        // Unity null checks in RemoveExtra see those markers as gone.
        yield return new WaitForEndOfFrame();
        StartCoroutine(RemoveExtra(renderers));
        DrawLines2_5D(page);
        CADData.SaveLogs("Points of Wardrobe " + (cab_now + 1) + " loaded!");
        // Chains to the next wardrobe: the coroutine for wardrobe n starts the one for n+1 through
        // LoadCADNow.
        if (cab_now < total - 1)
            LoadCADNow(++cab_now);
        else {
            CADData.SaveLogs("All Points Loaded!");
            SaveIntoJson();

        }
    }

    /// <summary>
    /// Runs once, after the last wardrobe; all pages go out in one write, and then the application
    /// quits.
    /// </summary>
    private void SaveIntoJson() {
        string data_path = CADData.FilePath;
        print(data_path);
        CADData.SaveLogs(data_path);
        string save = JsonUtility.ToJson(JsonData);
        File.WriteAllText(data_path, save);
        CADData.SaveLogs("Application Quit in " + commandLine.TimeCalculate() + " seconds!");
        Application.Quit();
    }

    /// <summary>
    /// Projects each 3D line to 2D and keeps it both as a Lines2D and as a pair of float arrays in
    /// the page. The Start and End objects are destroyed afterwards, since the page already holds
    /// their projected positions.
    /// </summary>
    private void DrawLines2_5D(Pages page) {
        print("Loading 2D");
        page.Data.TotalPoints = operations.lines3D.Count;
        page.Data.TimeElapsed = commandLine.TimeCalculate();
        foreach (var line in operations.lines3D) {
            Vector2 start = V3ToV25(line.start.position);
            Vector2 end = V3ToV25(line.end.position);
            Lines2D lin2d = new Lines2D();
            lin2d.start = start;
            lin2d.end = end;
            operations.lines2D.Add(lin2d);
            Points points = new Points();
            float[] start_1 = new float[] { start.x, start.y };
            float[] end_1 = new float[] { end.x, end.y };
            points.start = start_1;
            points.end = end_1;
            page.Data.Points.Add(points);
        }

        for (int i = 0; i < operations.lines3D.Count; i++) {
            Destroy(operations.lines3D[i].start.gameObject);
            Destroy(operations.lines3D[i].end.gameObject);
        }
        JsonData.Pages.Add(page);
    }

    /// <summary>
    /// Maps a world point to screen pixels measured from the centre of a 1180 by 840 frame, so the
    /// result is the screen position minus (590, 420). Screen point (700, 500) gives (110, 80). The
    /// Vector2 conversion drops the depth, and the result depends on Camera.main and the screen
    /// size.
    /// </summary>
    public Vector2 V3ToV25(Vector3 point) {
        float scale = 100f;
        Vector2 frame = new UnityEngine.Vector2(590 * 2, 420 * 2);
        Vector2 cs = Camera.main.WorldToScreenPoint(point);
        cs /= scale;
        cs = new Vector2(
            cs.x * scale - frame.x / 2f,
            cs.y * scale - frame.y / 2f
            );
        return cs;

    }

    private IEnumerator CheckNotLookingPoints() {
        foreach (var extra in operations.Extras) {
            extra.GetComponent<CAD_Profile>().CheckPoint();
        }
        yield return null;
    }

    /// <summary>
    /// Builds lines from the runs of extras, then destroys every marker, vertex and plank of this
    /// wardrobe.
    /// </summary>
    private IEnumerator RemoveExtra(MeshRenderer[] renderers) {
        foreach (var cadSeriese in operations.series) {
            foreach (var cusseriese in cadSeriese.Series) {
                foreach (var mypointsData in cusseriese.GetComponent<CAD_Profile>().myPointsDatas) {
                    foreach (var series in mypointsData.Series) {
                        // SplitList must run over every series before anything below is destroyed,
                        // because it reads whether markers exist and where they are.
                        SplitList(series.Data);
                    }
                }
            }
        }

        foreach (var cadSeriese in operations.series) {

            for (int j = 0; j < cadSeriese.Series.Count; j++) {
                var cusseriese = cadSeriese.Series[j];
                foreach (var mypointsData in cusseriese.GetComponent<CAD_Profile>().myPointsDatas) {
                    foreach (var series in mypointsData.Series) {
                        var data = series.Data;
                        for (int i = 0; i < data.Count; i++) {
                            GameObject item = data[i];
                            if (item)
                                Destroy(item);
                        }
                    }
                }

                Destroy(cusseriese.gameObject);
            }
        }

        // Line ends are children of planks. Unparenting them keeps their world positions and saves
        // them from the plank destruction below.
        foreach (var lines3D in operations.lines3D) {
            lines3D.start.transform.parent = null;
            lines3D.end.transform.parent = null;
        }

        for (int i = 0; i < renderers.Length; i++) {
            if (renderers[i])
                Destroy(renderers[i].gameObject);
        }
        yield return new WaitForEndOfFrame();

    }

    /// <summary>
    /// Finds each unbroken run of existing markers in oldList, using Unity's null check for
    /// destroyed objects, and turns the first and last marker of each run into a 3D line. noNull
    /// holds the index where the current run starts, or -1 between runs. Example: [A, B, null, C,
    /// D] gives the pairs [A,B] and [C,D]. A list with fewer than two items gives nothing, and the
    /// lines reach the output through operations.lines3D.
    /// </summary>
    public List<List<GameObject>> SplitList(List<GameObject> oldList) {
        List<List<GameObject>> fullList = new List<List<GameObject>>();
        int noNull = 0;
        for (int i = 1; i < oldList.Count; i++) {
            if (oldList[i]) {
                if (i == oldList.Count - 1) {
                    if (noNull >= 0 && noNull != i) {

                        // If the run's start marker was destroyed, the run begins at the next
                        // existing marker instead.
                        if (oldList[noNull] == null) {
                            for (int j = noNull + 1; j < oldList.Count; j++) {
                                if (oldList[j] != null) {
                                    noNull = j;
                                    break;
                                }
                            }
                        }

                        if (oldList[noNull] != null) {
                            List<GameObject> serie = new List<GameObject>();
                            serie.Add(oldList[noNull]);
                            serie.Add(oldList[i]);
                            fullList.Add(serie);
                        }
                    }
                } else {
                    if (noNull < 0)
                        noNull = i;
                }
                continue;
            }

            if (!oldList[i]) {
                if (i == oldList.Count - 1) {
                    if (noNull >= 0 && noNull != i - 1) {

                        if (oldList[noNull] == null) {
                            for (int j = noNull + 1; j < oldList.Count; j++) {
                                if (oldList[j] != null) {
                                    noNull = j;
                                    break;
                                }
                            }
                        }

                        if (oldList[noNull] != null) {
                            List<GameObject> serie = new List<GameObject>();
                            serie.Add(oldList[noNull]);
                            serie.Add(oldList[i - 1]);
                            fullList.Add(serie);
                        }
                    }
                } else if (oldList[i - 1] && noNull < 0) {
                    noNull = i - 1;
                } else if (noNull >= 0) {

                    if (oldList[noNull] == null) {
                        for (int j = noNull + 1; j < oldList.Count; j++) {
                            if (oldList[j] != null) {
                                noNull = j;
                                break;
                            }
                        }
                    }

                    if (oldList[noNull] != null) {
                        List<GameObject> serie = new List<GameObject>();
                        serie.Add(oldList[noNull]);
                        serie.Add(oldList[i - 1]);
                        noNull = -1;
                        fullList.Add(serie);
                    }

                }

                continue;

            }
        }

        // Pairs whose two ends are the same object or missing are set to null and removed after
        // the loop. A lone marker between gaps therefore yields no line: [A, null, B] first gives
        // [A,A], which is dropped.
        for (int i = 0; i < fullList.Count; i++) {
            List<GameObject> serie = fullList[i];
            if (serie[0] == serie[1]) {
                fullList[i] = null;
                continue;
            }
            if (serie[0] == null || serie[1] == null) {
                fullList[i] = null;
                continue;
            }
            // Each kept pair gets new Start and End objects that point to each other through
            // Lines3DData. They copy the parent and local position of the end markers, so they
            // stand exactly where those markers stand.
            GameObject start = new GameObject("Start");
            GameObject end = new GameObject("End");
            start.AddComponent<Lines3DData>().SetData(end.transform);
            end.AddComponent<Lines3DData>().SetData(start.transform);

            start.transform.parent = serie[0].transform.parent;
            end.transform.parent = serie[1].transform.parent;

            start.transform.localPosition = serie[0].transform.localPosition;
            end.transform.localPosition = serie[1].transform.localPosition;

            Lines3D lin3D = new Lines3D();
            lin3D.start = start.transform;
            lin3D.end = end.transform;
            operations.lines3D.Add(lin3D);
        }

        fullList.RemoveAll(item => item == null);
        return fullList;
    }

    /// <summary>
    /// Fills the gap of each link held by this vertex with extra markers spaced 0.0125 apart along
    /// the link's axis, starting one step past the lower end. Example: ends at z 0 and 0.05 give
    /// extras at 0.0125, 0.025, 0.0375 and 0.05, the last on the far end, though float rounding can
    /// change that last one. The extras of one link form one Series on its MyPointsData and are
    /// also listed in operations.Extras.
    /// </summary>
    private IEnumerator DrawExtraPoints(Transform start) {
        var st_point = start.GetComponent<CAD_Profile>();
        if (st_point) {
            var points = st_point.myPointsDatas;
            float increment = 0.0125f;
            string Extra = "extra";
            foreach (var point in points) {
                var look_point = point.LookingPoint;
                string axis = getAxis(point.difference);
                float i = 0;
                float end = 0;
                Vector3 add = Vector3.zero;
                // Orders the two ends so the loop always walks from the smaller coordinate to the
                // larger one.
                var points_reset = AlignPoints(start, look_point, axis);
                var _start = points_reset[0];
                var _end = points_reset[1];
                switch (axis) {
                    case "x": {
                            add.x = increment;
                            i = _start.transform.localPosition.x;
                            end = _end.transform.localPosition.x;
                        }
                        break;
                    case "y": {
                            add.y = increment;
                            i = _start.transform.localPosition.y;
                            end = _end.transform.localPosition.y;
                        }
                        break;
                    default: {
                            add.z = increment;
                            i = _start.transform.localPosition.z;
                            end = _end.transform.localPosition.z;
                            break;
                        }
                }

                Vector3 sum = _start.transform.localPosition + add;
                List<GameObject> tempList = new List<GameObject>();

                while (i < end) {

                    GameObject empty = new GameObject(Extra);
                    // Extras share the vertex's parent and use its local space, so they lie in the
                    // plank's coordinates just as the vertices do.
                    empty.transform.parent = start.transform.parent;
                    empty.transform.localPosition = sum;
                    empty.AddComponent<CAD_Profile>().SetProfile(sum, CADVariables.lookingPoints._3DCamera, true);
                    tempList.Add(empty);

                    sum += add;
                    i += increment;
                    operations.Extras.Add(empty.transform);
                }

                Series serie = new Series();
                serie.Data = tempList;
                point.Series.Add(serie);


            }
        }

        yield return null;
    }

    /// <summary>
    /// Returns the two ends ordered by the chosen axis, smaller first; when the coordinates are
    /// equal, end comes first.
    /// </summary>
    public static Transform[] AlignPoints(Transform start, Transform end, string axis) {
        Transform[] t = new Transform[2];

        var s = start.localPosition;
        var e = end.localPosition;

        switch (axis) {
            case "x": {
                    if (s.x < e.x) {
                        t[0] = start;
                        t[1] = end;
                    } else {
                        t[1] = start;
                        t[0] = end;
                    }
                    break;
                }
            case "y": {
                    if (s.y < e.y) {
                        t[0] = start;
                        t[1] = end;
                    } else {
                        t[1] = start;
                        t[0] = end;
                    }
                    break;
                }
            default: {
                    if (s.z < e.z) {
                        t[0] = start;
                        t[1] = end;
                    } else {
                        t[1] = start;
                        t[0] = end;
                    }

                    break;
                }
        }
        return t;
    }

    /// <summary>
    /// Maps a one-axis difference to its axis. x is checked before y, and anything else, including
    /// the zero vector, gives the empty string, which the callers' default case treats as z.
    /// </summary>
    public static string getAxis(Vector3 point) {
        if (point.x != 0)
            return "x";
        if (point.y != 0)
            return "y";
        return "";
    }

    /// <summary>
    /// Places a vertex marker, as a child of the plank, at each distinct vertex of the plank's
    /// shared mesh. Repeated positions, such as corners shared by several faces, get only one
    /// marker. Contains is a linear search, so the cost grows with the square of the vertex count.
    /// </summary>
    public IEnumerator SetSinglePlankVertices(Transform plank) {
        Vector3[] VerticesFilter = plank.GetComponent<MeshFilter>().sharedMesh.vertices;
        List<Vector3> Vertices = new List<Vector3>();
        List<Transform> CurrentPoints = new List<Transform>();

        foreach (var item in VerticesFilter) {
            if (Vertices.Contains(item))
                continue;

            GameObject title = new GameObject("vertex");
            title.transform.parent = plank;
            title.transform.localPosition = item;
            Vertices.Add(item);
            CurrentPoints.Add(title.transform);
            title.AddComponent<CAD_Profile>().SetProfile(item, CADVariables.lookingPoints._3DCamera, false);
        }


        CADSeries tempSeries = new CADSeries();
        tempSeries.Series = CurrentPoints;
        operations.series.Add(tempSeries);
        CurrentPoints.ForEach(p_now => {
            operations.Vertices.Add(p_now);
        });

        StartCoroutine(FindLookingPoints(CurrentPoints));


        yield return null;

    }

    /// <summary>
    /// Links each ordered pair of distinct markers that differ along exactly one axis, unless the
    /// reverse link already exists. For a pair with indices a &lt; b the link is stored on a,
    /// because when b is reached, a's list already contains b.
    /// </summary>
    private IEnumerator FindLookingPoints(List<Transform> CurrentPoints) {
        for (int i = 0; i < CurrentPoints.Count; i++) {
            var start = CurrentPoints[i];
            var script = start.GetComponent<CAD_Profile>();
            for (int j = 0; j < CurrentPoints.Count; j++) {
                if (i != j) {
                    var end = CurrentPoints[j];
                    Vector3 diffrence = getDifference(start, end);
                    if (IsLooking(start, end, diffrence)) {
                        var mdata = new MyPointsData(end, diffrence);
                        script.myPointsDatas.Add(mdata);
                    }
                }
            }
        }

        yield return null;
    }

    public static Vector3 getDifference(Transform start, Transform end) {
        Vector3 s = start.transform.localPosition;
        Vector3 e = end.transform.localPosition;
        Vector3 to_return = s - e;
        return to_return;
    }

    /// <summary>
    /// Returns true when the difference has exactly one non-zero component and end holds no link
    /// back to start. (0, 0, 0.4) qualifies, while (0.1, 0, 0.4) and (0, 0, 0) do not; components
    /// are compared with zero exactly.
    /// </summary>
    public static bool IsLooking(Transform start, Transform end, Vector3 difference) {
        bool val = false;
        if (!alreadyDrawn(start, end))
            if (3 - getZeros(difference) == 1) {
                val = true;
            }
        return val;
    }

    /// <summary>
    /// An end without a CAD_Profile counts as already drawn, so it is never linked.
    /// </summary>
    private static bool alreadyDrawn(Transform start, Transform end) {
        if (end.GetComponent<CAD_Profile>()) {
            var script = end.GetComponent<CAD_Profile>();
            bool return_value = false;
            foreach (var point in script.myPointsDatas) {
                if (point.LookingPoint == start) {
                    return_value = true;
                    break;
                }
            }
            return return_value;
        } else
            return true;
    }

    public static int getZeros(Vector3 point) {
        int count = 0;
        if (point.x == 0)
            count++;
        if (point.y == 0)
            count++;
        if (point.z == 0)
            count++;
        return count;
    }
    /// <summary>
    /// Deactivates the root and collects its direct children first, so detaching each wardrobe
    /// later cannot disturb this iteration.
    /// </summary>
    private List<Transform> GetWbs(Transform Root) {
        Root.gameObject.SetActive(false);
        List<Transform> Boxes = new List<Transform>();
        foreach (Transform item in Root) {
            Boxes.Add(item);
        }
        return Boxes;
    }
    private void ResetThis() {
        ggm = new RalmeRelModel();
        operations = new CADOperations();
        this.JsonData = new JsonData();
    }

}
