// Engine stand-in: the host entry point. This is the stand-in's own API, not Unity's: it plays the part of the Unity player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Host
    {
        static string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

        // Registration order is the build index; registering a name again replaces its builder.
        public static void RegisterScene(string name, Action build)
        {
            int i = Engine.BuildIndex(name);
            if (i >= 0) Engine.builders[i] = (name, build); else Engine.builders.Add((name, build));
        }

        // A root object kept out of every scene: never woken, not found by Find; Instantiate clones it into the active scene.
        public static GameObject BuildPrefab(string name, Action<GameObject> build) => Engine.BuildPrefab(name, build);

        public static void LoadFirstScene(string name)
        {
            if (Engine.BuildIndex(name) < 0) throw new ArgumentException("No scene registered under " + name);
            Engine.LoadNow(name, LoadSceneMode.Single);
        }

        public static event Action FrameStarting;
        public static event Action FrameEnded;
        // Raised by Reset, for stand-in parts that keep static state (devices, event system, tweens).
        public static event Action Resetting;
        internal static void RaiseFrameStarting() => FrameStarting?.Invoke();
        internal static void RaiseFrameEnded() => FrameEnded?.Invoke();

        public static void Frame(float seconds) => Engine.Frame(seconds);

        public static bool QuitRequested { get; internal set; }
        public static string PersistentDataPath { get => dataPath; set { dataPath = value; PlayerPrefs.Unload(); } }

        public static void Reset()
        {
            Engine.Reset();
            Time.ResetClock();
            QuitRequested = false;
            PlayerPrefs.Unload();
            UnityEngine.Random.InitState(0);
            Resetting?.Invoke();
        }

        // Active objects of loaded scenes, DontDestroyOnLoad ones included, in hierarchy order.
        public static IEnumerable<GameObject> AllObjects() => Engine.SceneObjects(true);
        // Any object of a loaded scene with that name, inactive ones included.
        public static GameObject FindAny(string name) => Engine.SceneObjects(false).FirstOrDefault(g => g.name == name);
    }
}
