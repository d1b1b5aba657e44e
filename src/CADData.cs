/*
 * Builds the paths of a CAD folder next to the application's data folder and writes log and error
 * messages into it. GetPaths must run before SaveLogs, because SaveLogs appends to LogFilePath and
 * cannot write while that path is still null.
 */
using Newtonsoft.Json;
using System.IO;
using UnityEngine;

public static class CADData {
    public static string DirPath;

    public static string FilePath;
    public static string FilePath2D;
    public static string ErrFilePath;
    public static string LogFilePath;
    public static void GetPaths() {
        string applicationPath = Application.dataPath + "/../CAD";
        DirPath = applicationPath;
        FilePath = applicationPath + "/3D.json";
        FilePath2D = applicationPath + "/2D.json";
        ErrFilePath = applicationPath + "/Message.txt";
        LogFilePath = applicationPath + "/Logs.txt";
        if (!Directory.Exists(applicationPath))
            Directory.CreateDirectory(applicationPath);
        // Each run starts with an empty 3D.json and log file and no Message.txt.
        File.WriteAllText(FilePath, "");
        File.WriteAllText(LogFilePath, "");
        if (File.Exists(ErrFilePath))
            File.Delete(ErrFilePath);

    }
    public static void SaveLogs(string message, bool debug = false, bool error = false) {
        File.AppendAllText(LogFilePath, message + "\n");
        if (debug)
            Debug.Log(message);
        // This overwrites rather than appends, so Message.txt holds only the latest error message.
        if (error)
            File.WriteAllText(ErrFilePath, message);
    }


}
