/*
 * Fills the shared CADVariables state from the model JSON and starts the 2D pass; Load3D starts
 * the 3D pass later. LoadAllCAD sets every shared field before it adds the CAD_3D_Logic and
 * CAD_2D_Logic components, so their coroutines find that state ready.
 */
using UnityEngine;

public class CADLogic : MonoBehaviour {
    public LookingPoints LookingPoints = new LookingPoints();
    public CAD_3D_Logic _3D_Logic;
    public CAD_2D_Logic _2D_Logic;
    public CADLoader cadLoader;
    public void LoadAllCAD(string json_data, CommandLine commandLine) {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 300;

        CADVariables.CADLogic = this;
        CADVariables.gg = new RALMEREL.RalmeRel();
        CADVariables.lookingPoints = LookingPoints;
        CADVariables.commandLine = commandLine;
        CADVariables.ggm = new RALMEREL.RalmeRelModel();
        CADVariables._3D_operations = new CADOperations();
        CADVariables._2D_operations = new CADOperations();
        CADVariables.root = CADVariables.ggm.LoadCADCabinet(json_data);
        CADVariables.wbNow = 0;
        CADData.SaveLogs("All WB Loaded", true);
        CADVariables.AllWBS = CADVariables.GetWbs(CADVariables.root);
        // The copy is made after GetWbs has deactivated the root, so it starts inactive as well.
        CADVariables.rootCopy = Instantiate(CADVariables.root.gameObject);
        CADVariables.total = CADVariables.AllWBS.Count;
        _3D_Logic = gameObject.AddComponent<CAD_3D_Logic>();
        _2D_Logic = gameObject.AddComponent<CAD_2D_Logic>();
        StartCoroutine(_2D_Logic.LoadModel());
    }

    public void Load3D() {
        StartCoroutine(_3D_Logic.LoadModel());
    }

}
