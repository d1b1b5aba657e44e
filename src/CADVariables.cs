/*
 * Holds the state shared by the CAD passes: cameras and rules, the wardrobe list and counters, the
 * model roots and the operations for each pass. CADLogic must be set before ViewLoaded runs,
 * because ViewLoaded calls its Load3D.
 */
using System.Collections.Generic;
using UnityEngine;
using RALMEREL;
using System;

[Serializable]
public class LookingPoints {
    public Camera _3DCamera, FrontCamera, TopCamera;
    public List<LookingRules> lookingRules;

    public LookingPoints() {
        lookingRules = new List<LookingRules>();
    }
}

[Serializable]
public class LookingRules {
    public List<int> rule = new List<int>();
}
[Serializable]
public static class CADVariables {
    public static CADLogic CADLogic;
    public static LookingPoints lookingPoints;
    public static List<Transform> AllWBS;
    public static int total, wbNow, loaded;
    public static Transform root, _2D_Root;
    public static GameObject rootCopy;
    public static RalmeRelModel ggm;
    public static RalmeRel gg;
    public static CADOperations _3D_operations;
    public static CADOperations _2D_operations;
    public static CommandLine commandLine;

    /// <summary>
    /// Deactivates the root and returns its direct children in order. Only one level is taken, so
    /// nested objects stay under their wardrobe.
    /// </summary>
    public static List<Transform> GetWbs(Transform Root) {
        Root.gameObject.SetActive(false);
        List<Transform> Boxes = new List<Transform>();
        foreach (Transform item in Root) {
            Boxes.Add(item);
        }
        return Boxes;
    }
    /// <summary>
    /// Counts finished views and logs progress such as 3/5. loaded is never reset here, so every
    /// call at or past total calls Load3D again.
    /// </summary>
    public static void ViewLoaded() {
        loaded++;
        CADData.SaveLogs((loaded) + "/" + total, true);
        if (loaded >= total) {
            CADLogic.Load3D();
        }

    }

}
