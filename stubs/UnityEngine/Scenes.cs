// Engine stand-in (UnityEngine.SceneManagement): scenes come from the host's registered builders; loads take effect next frame.
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData d;
        internal Scene(SceneData d) { this.d = d; }
        public string name => d?.name;
        public int buildIndex => d?.buildIndex ?? -1;
        public bool isLoaded => d != null && d.isLoaded;
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
        public override bool Equals(object o) => o is Scene s && s.d == d;
        public override int GetHashCode() => d?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.loaded.Count;
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static bool SetActiveScene(Scene scene) { if (!scene.isLoaded || scene.d == Engine.ddol) return false; Engine.active = scene.d; return true; }
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.RequestLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Engine.RequestUnload(Engine.loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
    }
}
