// Stand-in for the Unity engine: SceneManager running scene builders registered by the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }
        public string name { get { return sceneName ?? ""; } }
        /// <summary>
        /// The path is built from the name under a fixed folder, whereas Unity reports the path of
        /// the actual scene asset.
        /// </summary>
        public string path { get { return "Assets/Scenes/" + name + ".unity"; } }
        public int buildIndex { get { return SceneManager.builderOrder.IndexOf(name); } }
        public bool isLoaded { get { return SceneManager.loaded.Contains(name) || name == Engine.DontDestroyScene; } }
        public bool IsValid() { return !string.IsNullOrEmpty(sceneName); }
        public int handle { get { return name.GetHashCode(); } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            string n = name;
            return Engine.LiveObjects().Where(g => g.transform.parent == null && g.sceneName == n).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.name == b.name; }
        public static bool operator !=(Scene a, Scene b) { return a.name != b.name; }
        public bool Equals(Scene other) { return name == other.name; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return name.GetHashCode(); }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> builderOrder = new List<string>();
        internal static readonly List<string> loaded = new List<string>();
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; public int frame; }
        static readonly List<Pending> pending = new List<Pending>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return builderOrder.Count; } }
        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
        public static bool SetActiveScene(Scene scene) { if (!loaded.Contains(scene.name)) return false; var old = GetActiveScene(); Engine.activeScene = scene.name; activeSceneChanged?.Invoke(old, scene); return true; }
        public static Scene GetSceneByName(string name) { return loaded.Contains(name) ? new Scene(name) : default(Scene); }
        public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }
        public static Scene GetSceneByBuildIndex(int index) { return index >= 0 && index < builderOrder.Count ? new Scene(builderOrder[index]) : default(Scene); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { if (sceneBuildIndex >= 0 && sceneBuildIndex < builderOrder.Count) LoadScene(builderOrder[sceneBuildIndex], mode); else Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded."); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName)) { NotFound(sceneName); return; }
            // Outside a frame the scene is built at once, before this call returns, whereas
            // Unity's LoadScene always finishes loading on the next frame; inside a frame it is
            // queued and built once a later frame processes the queue.
            if (!Engine.inFrame) Load(sceneName, mode);
            else pending.Add(new Pending { name = sceneName, mode = mode, frame = Time.frameCount });
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex).name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName)) { NotFound(sceneName); return null; }
            var op = new AsyncOperation();
            pending.Add(new Pending { name = sceneName, mode = mode, op = op, frame = Time.frameCount });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Any name is queued and an operation is always returned, unlike Unity, which returns
            // null for a scene that is not valid.
            var op = new AsyncOperation();
            Engine.nextFrameActions.Add(() => { Unload(sceneName); op.Complete(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        static void NotFound(string sceneName) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); }

        static void Unload(string sceneName)
        {
            Engine.DestroyAllRoots(g => g.sceneName == sceneName && !Engine.IsHidden(g));
            loaded.Remove(sceneName);
            sceneUnloaded?.Invoke(new Scene(sceneName));
        }

        internal static void ProcessPending()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.frame >= Time.frameCount) continue;
                if (p.op != null && !p.op.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroyAllRoots(g => g.sceneName != Engine.DontDestroyScene && !Engine.IsHidden(g));
                foreach (var s in loaded.ToArray()) sceneUnloaded?.Invoke(new Scene(s));
                loaded.Clear();
                Engine.activeScene = sceneName;
                Time.levelLoadTime = Time.time;
            }
            loaded.Add(sceneName);
            if (string.IsNullOrEmpty(Engine.activeScene)) Engine.activeScene = sceneName;
            var previous = Engine.loadingScene;
            Engine.loadingScene = sceneName;
            Engine.deferActivation++;
            try { builders[sceneName](); }
            catch (Exception e) { Debug.LogError(e); }
            finally { Engine.loadingScene = previous; }
            Engine.EndDeferredActivation();
            sceneLoaded?.Invoke(new Scene(sceneName), mode);
        }

        internal static void Reset() { pending.Clear(); loaded.Clear(); }
    }
}
