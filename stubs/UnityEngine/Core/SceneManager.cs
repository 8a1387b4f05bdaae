// Stand-in for Unity's SceneManagement (engine host, not rebuilt): scenes built from the asset list, single/additive loads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name;
        public int buildIndex;
        public bool loaded = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() { var d = data; return d == null ? new GameObject[0] : Engine.LiveObjects().Where(g => g.sceneData == d && g.transform.parent == null).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => data?.handle ?? 0;
    }

    public static class SceneManager
    {
        static SceneData active;
        static readonly List<SceneData> loaded = new List<SceneData>();
        static SceneData dontDestroy;
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op, SceneData unload)> pending = new List<(string, LoadSceneMode, AsyncOperation, SceneData)>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Before any load the active scene is the first scene of the asset list (build index 0), empty: the start builds its roots.
        internal static SceneData ActiveData
        {
            get
            {
                if (active == null)
                {
                    active = new SceneData { name = AssetList.SceneCount > 0 ? AssetList.SceneName(0) : "Main", buildIndex = 0 };
                    loaded.Add(active);
                }
                return active;
            }
        }
        internal static SceneData DontDestroyScene => dontDestroy ??= new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };

        public static Scene GetActiveScene() => new Scene(ActiveData);

        // Loads happen at the end of the current frame (after LateUpdate and the frame's destroys), as in Unity: the old
        // scene's objects get OnDisable/OnDestroy, the new root gets Awake/OnEnable, sceneLoaded fires, and Start comes
        // at the beginning of the next frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(AssetList.SceneName(sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(AssetList.SceneName(sceneBuildIndex), mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(sceneName, mode, op);
            return op;
        }
        static void Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (name == null || AssetList.SceneIndex(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending.Add((name, mode, op, null));
        }
        public static bool UnloadScene(string sceneName) { var op = UnloadSceneAsync(sceneName); return op != null; }
        public static bool UnloadScene(Scene scene) => UnloadScene(scene.name);
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var d = loaded.FirstOrDefault(s => s.loaded && s.name == sceneName);
            if (d == null) return null;
            var op = new AsyncOperation();
            pending.Add((null, LoadSceneMode.Additive, op, d));
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op, unload) = pending[0];
                pending.RemoveAt(0);
                if (unload != null) Unload(unload);
                else Load(name, mode);
                op?.Finish();
            }
        }

        static void Unload(SceneData d)
        {
            foreach (var g in Engine.LiveObjects().Where(g => g.sceneData == d && g.transform.parent == null).ToArray()) Engine.DestroyNow(g);
            d.loaded = false;
            loaded.Remove(d);
            if (active == d) active = loaded.FirstOrDefault(s => s.loaded);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToArray()) Unload(s);
                RenderSettings.Reset();
            }
            var d = new SceneData { name = name, buildIndex = AssetList.SceneIndex(name) };
            loaded.Add(d);
            if (mode == LoadSceneMode.Single || active == null) { active = d; Time.levelLoadTime = Time.time; }
            AssetList.Build(name, d);
            try { sceneLoaded?.Invoke(new Scene(d), mode); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void Reset()
        {
            active = null; dontDestroy = null;
            loaded.Clear(); pending.Clear();
            sceneLoaded = null;
        }
    }
}
