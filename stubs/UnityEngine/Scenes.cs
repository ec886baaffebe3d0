// Engine stand-in (UnityEngine.SceneManagement): scenes built by the host's registered builders; loads take effect next frame.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name;
        public string path => d == null ? "" : "Assets/Scenes/" + d.name + ".unity";
        public int buildIndex => d?.buildIndex ?? -1;
        public bool isLoaded => d != null && d.isLoaded;
        public int handle => d?.handle ?? 0;
        public int rootCount => d?.Roots().Count() ?? 0;
        public bool IsValid() => d != null;
        public GameObject[] GetRootGameObjects() => d?.Roots().ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public bool Equals(Scene o) => d == o.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
        internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);

        public static int sceneCount => Engine.loaded.Count;
        public static int sceneCountInBuildSettings => Engine.builders.Count;
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.d == Engine.ddol) return false;
            var old = new Scene(Engine.active);
            Engine.active = scene.d;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(Engine.loaded.FirstOrDefault(s => s.name == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Engine.loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.RequestLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(NameOf(sceneBuildIndex), mode);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Engine.RequestUnload(Engine.loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.RequestUnload(Engine.loaded.FirstOrDefault(s => s.name == sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.RequestUnload(scene.d);
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.parent == null && scene.isLoaded) Engine.MoveScene(go, scene.d); }
        static string NameOf(int index) => index >= 0 && index < Engine.builders.Count ? Engine.builders[index].name : "#" + index;
    }
}
