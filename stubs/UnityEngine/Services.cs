// Stand-in for the Unity engine's static services: Time, Application, Resources (TextAssets read from
// Resources/<path>.txt beside the program, prefabs the host registers), Debug and print (a line on the
// output), GUI.Button (clicked by the host), Input.acceleration (set by the host) and PlayerPrefs (kept in a
// file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, realtimeSinceStartup;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        /// <summary>Loads at the end of the current frame, as the engine does.</summary>
        public static void LoadLevel(int index) { Engine.RequestLevel(index); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab;
            return Engine.Prefabs.TryGetValue(path, out prefab) ? prefab : null;
        }
        public static Object Load(string path, Type type)
        {
            if (type != typeof(TextAsset)) return Load(path);
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
        /// <summary>Everything here lives in managed memory, so unloading is a collection.</summary>
        public static void UnloadUnusedAssets() { GC.Collect(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Print(Convert.ToString(message)); }
        public static void LogWarning(object message) { Engine.Print("warning: " + message); }
        public static void LogError(object message) { Engine.Print("error: " + message); }
    }

    public static class GUI
    {
        /// <summary>True once, in the OnGUI pass of the frame in which the host clicked this label.</summary>
        public static bool Button(Rect position, string text)
        {
            if (Engine.PendingClick != text) return false;
            Engine.PendingClick = null;
            return true;
        }
    }

    public static class Input
    {
        public static Vector3 acceleration;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                    }
                return values;
            }
        }
        internal static void Forget() { values = null; }

        public static string GetString(string key, string defaultValue = "")
        { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0)
        { int v; return int.TryParse(GetString(key, null), out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static float GetFloat(string key, float defaultValue = 0f)
        { float v; return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values) lines.Add(kv.Key + "\t" + kv.Value.Replace("\n", "\\n"));
            File.WriteAllLines(FilePath, lines);
        }
    }
}
