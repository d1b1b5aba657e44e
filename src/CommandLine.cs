/*
 * Reads the input file named on the command line, keeps a copy as Input.txt and passes its text to
 * CADLogic.LoadAllCAD. Awake fixes the start time that TimeCalculate measures from. Missing input
 * or an exception while loading deletes the output file, writes the error file and quits.
 */
using RALMEREL;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

[System.Serializable]
public class CommandLine : MonoBehaviour
{
    public string url;
    public string file_path;
    public CADLogic _logic;

    public string[] args = System.Environment.GetCommandLineArgs();

    private readonly float pixelSize = 0.0125f;

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(System.IntPtr hwnd, int nCmdShow);

    [DllImport("user32.dll")]
    private static extern System.IntPtr GetActiveWindow();
    public void MinimizeWindow()
    {
        ShowWindow(GetActiveWindow(), /*SW_MINIMIZE*/2);
    }

    private void LoadRalmeRel(string json_data)
    {
        _logic = GetComponent<CADLogic>();
        _logic.LoadAllCAD(json_data, this);
    }
    void OpenFile(string file_data)
    {
        try
        {
            downTime = TimeCalculate();
            CADData.SaveLogs($"json data successfully loaded in {downTime} seconds", false);
            LoadRalmeRel(file_data);
        }
        catch (System.Exception e)
        {
            // Removing the output file first means a failed run leaves only the error file.
            System.IO.File.Delete(CADData.FilePath);
            System.IO.File.WriteAllText(CADData.ErrFilePath, e.Message);
            Application.Quit();
        }
    }
    IEnumerator Download()
    {
        WWW www = new WWW(url);
        yield return www;
        OpenFile(www.text);
    }

    [HideInInspector]
    public RalmeRelModel RalmeRelModel = new();
    [HideInInspector]
    public long startTime;

    [HideInInspector]
    public float downTime;
    [HideInInspector]
    public float cabTime;
    [HideInInspector]
    public float vertTime;
    [HideInInspector]
    public float pointTime;
    [HideInInspector] 
    public float totalTime;
    private void Awake()
    {
        startTime = System.DateTime.Now.Ticks;
        PlayerPrefs.SetFloat("pixels", pixelSize);
        /* Set output file path*/
        CADData.GetPaths();
        string file_data = "";
        file_path = "";
        args = System.Environment.GetCommandLineArgs();
        // Any argument starting with "guiguicad" is read as a file path; if several match, the
        // last one's contents are used.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i].StartsWith("guiguicad"))
            {
                file_path = args[i];
                file_data = System.IO.File.ReadAllText(file_path);
            }
        }
        // A missing argument and an empty file end the same way.
        if (file_data == "")
        {
            System.IO.File.Delete(CADData.FilePath);
            System.IO.File.WriteAllText(CADData.ErrFilePath, "Can't find json data");
            Application.Quit();
        }
        else
        {
            System.IO.File.WriteAllText(CADData.DirPath + "/Input.txt", file_data);
            OpenFile(file_data);
        }
    }

    /// <summary>
    /// Elapsed ticks since Awake are divided by 10^7 (ticks per second) and rounded to two places:
    /// 250,000,000 ticks give 25.
    /// </summary>
    public float TimeCalculate()
    {
        return (float)System.Math.Round((System.DateTime.Now.Ticks - startTime) / (float)System.TimeSpan.TicksPerSecond, 2);
    }
}
