// Engine stand-in (UnityEngine): Time, Debug, PlayerPrefs, Screen, Application, Cursor, Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // Driven by Host.Frame: deltaTime is the frame's length times timeScale.
    public static class Time
    {
        internal static double timeD, unscaledD, realD;
        static float scale = 1f;
        public static float realtimeSinceStartup => (float)realD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            // No cap is applied, while Unity limits deltaTime to Time.maximumDeltaTime.
            deltaTime = seconds * scale;
            timeD += (double)seconds * scale;
            unscaledD += seconds;
            realD += seconds;
        }
        internal static void ResetClock() { timeD = unscaledD = realD = 0; scale = 1f; deltaTime = unscaledDeltaTime = 0; frameCount = 0; }
    }

    public static class Debug
    {
        static string S(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
        public static void Log(object message) => Console.WriteLine(S(message));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + S(message));
        public static void LogError(object message) => Console.WriteLine("Error: " + S(message));
        public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine
            + string.Join(Environment.NewLine, (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains("System.Reflection") && !l.Contains("InvokeStub_")).Select(l => l.TrimEnd())));
    }

    // Kept as lines "key<TAB>value" in PlayerPrefs.txt under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        internal static void Unload() { data = null; }
        static Dictionary<string, string> Data()
        {
            if (data != null) return data;
            data = new Dictionary<string, string>();
            if (File.Exists(FilePath))
                foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split('\t'))) if (p.Length == 2) data[p[0]] = p[1];
            return data;
        }
        public static void SetFloat(string key, float value)
        {
            // The whole file is rewritten on every SetFloat, while Unity keeps changes in memory
            // until PlayerPrefs.Save or application quit.
            Data()[key] = value.ToString("R", CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, data.Select(kv => kv.Key + "\t" + kv.Value));
        }
        public static float GetFloat(string key, float defaultValue = 0f)
            => Data().TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => new[] { currentResolution };
        /// <summary>
        /// The fullscreen argument is ignored and the new size shows at once, while Unity applies
        /// the switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, while Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath => Host.PersistentDataPath;
        public static void Quit() => Host.QuitRequested = true;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor { public static bool visible { get; set; } = true; }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
