/*
 * Stand-in for the Unity engine: the frame loop with its coroutines and deferred Destroy, and the
 * small static services the project's scripts call (Application, Time, Debug, PlayerPrefs,
 * QualitySettings, GUIUtility, WWW, JsonUtility). EngineLoop is the host's side: the player (and
 * the tests) run frames through it and clear the scene with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Object> pendingDestroys = new List<Object>();
        static List<(MonoBehaviour owner, IEnumerator routine)> nextFrame = new(), endOfFrame = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        internal static bool quit;

        /// <summary>Runs frames until Application.Quit (returns 0) or until nothing is left to run (returns 1).</summary>
        public static int Run()
        {
            while (true)
            {
                RunFrame();
                if (quit) return 0;
                if (NothingLeft()) return 1;
            }
        }

        /// <summary>One frame: Start, Update, coroutines of this frame, Destroys, end-of-frame coroutines.</summary>
        public static void RunFrame()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Invoke(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Runs(b) && b.started) Invoke(b, "Update");
            Resume(ref nextFrame);
            Object[] destroys = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object o in destroys)
            {
                if (o is GameObject g) g.DestroyNow();
                else if (o is Component c) { c.destroyed = true; c.gameObject.components.Remove(c); }
                else o.destroyed = true;
            }
            Resume(ref endOfFrame);
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => !b);
            colliders.RemoveAll(c => !c);
            cameras.RemoveAll(c => !c);
        }

        /// <summary>Drops every object, behaviour and coroutine, so that a new scene can be built.</summary>
        public static void Clear()
        {
            foreach (GameObject g in objects) g.DestroyNow();
            objects.Clear(); behaviours.Clear(); colliders.Clear(); cameras.Clear(); pendingDestroys.Clear();
            nextFrame.Clear(); endOfFrame.Clear();
            quit = false;
        }

        static bool Runs(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        static bool NothingLeft() =>
            nextFrame.Count == 0 && endOfFrame.Count == 0 && pendingDestroys.Count == 0 &&
            !behaviours.Exists(b => Runs(b) && ((!b.started && Method(b, "Start") != null) || Method(b, "Update") != null));

        static MethodInfo Method(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message method; an exception in it is logged, as Unity does.</summary>
        internal static void Invoke(MonoBehaviour b, string name)
        {
            try { Method(b, name)?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        static void Resume(ref List<(MonoBehaviour owner, IEnumerator routine)> list)
        {
            var due = list;
            list = new();
            foreach (var (owner, routine) in due)
                if (owner) Step(owner, routine);
        }

        /// <summary>Runs a coroutine up to its next yield; an exception is logged and ends it.</summary>
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            (routine.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add((owner, routine));
        }
    }

    public class WaitForEndOfFrame { }

    public static class Application
    {
        static string data;
        /// <summary>The folder Data in the current directory, unless the host sets another.</summary>
        public static string dataPath
        {
            get => data ?? Path.Combine(Directory.GetCurrentDirectory(), "Data");
            set => data = value;
        }
        public static int targetFrameRate = -1;
        /// <summary>Ends the run after the current frame.</summary>
        public static void Quit() { EngineLoop.quit = true; }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
        /// <summary>There is no screen: the lines are not drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public static void SetFloat(string key, float value) { floats[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0) =>
            floats.TryGetValue(key, out float v) ? v : defaultValue;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer = "";
    }

    public class WWW
    {
        public readonly string text;
        public WWW(string url)
        {
            Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
            if (!uri.IsAbsoluteUri || uri.IsFile)
                text = File.ReadAllText(uri.IsAbsoluteUri ? uri.LocalPath : url);
            else
                using (var client = new System.Net.Http.HttpClient())
                    text = client.GetStringAsync(uri).Result;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>RalmeRel.cs imports this namespace; nothing in it is called.</summary>
    public static class SceneManager { }
}
