// Stand-in for the Unity engine: the host-facing side (frames, input feed, scenes, prefabs, data paths, object listing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameTime { get; set; } = 1f / 60f;
        public static bool QuitRequested { get { return Application.quitRequested; } }
        public static bool InFrame { get { return Engine.inFrame; } }

        public static void RunFrame() { Engine.RunFrame(FrameTime); }
        public static void RunFor(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) RunFrame();
        }

        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Input.Reset();
            PlayerPrefs.ResetCache();
            Resources.ClearCache();
            GUI.lastDrawn.Clear();
            Application.quitRequested = false;
        }

        public static string PersistentDataPath { get { return Application.persistentDataPath; } set { SetPersistentDataPath(value); } }
        public static void SetPersistentDataPath(string path)
        {
            Application.persistentPath = path;
            Directory.CreateDirectory(path);
            PlayerPrefs.ResetCache();
        }
        public static string ResourcesRoot { get { return Resources.Root; } set { Resources.root = value; Resources.ClearCache(); } }
        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void DefineLayer(int layer, string name) { LayerMask.names[layer] = name; }

        // Scenes and prefabs
        public static void RegisterScene(string name, Action builder)
        {
            if (!SceneManager.builders.ContainsKey(name)) SceneManager.builderOrder.Add(name);
            SceneManager.builders[name] = builder;
        }
        // Objects built between these calls get Awake/OnEnable only at the end (scene builders get this automatically).
        public static void BeginDeferredActivation() { Engine.deferActivation++; }
        public static void EndDeferredActivation() { Engine.EndDeferredActivation(); }
        public static void LoadScene(string name) { SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Single); }

        public static Transform PrefabRoot { get { return Engine.PrefabRoot.transform; } }
        // A new object that lives under the hidden prefab root, so its components never run.
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(PrefabRoot, false);
            return go;
        }
        public static void RegisterPrefab(string path, GameObject prefab) { RegisterPrefab(path, (Object)prefab); }
        public static void RegisterPrefab(string path, Object prefab)
        {
            var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (go != null && !Engine.IsHidden(go)) go.transform.SetParent(PrefabRoot, false);
            Resources.prefabs[path.Replace('\\', '/').Trim('/')] = prefab;
        }
        public static GameObject GetPrefab(string path) { return Resources.prefabs.TryGetValue(path, out var p) ? p as GameObject ?? (p as Component)?.gameObject : null; }
        public static void ClearPrefabs() { Resources.prefabs.Clear(); }

        // Input for the coming frames
        public static void SetTouch(Vector2 screenPosition, TouchPhase phase, int fingerId = 0) { SetTouch(0, screenPosition, phase, fingerId); }
        public static void SetTouch(int frameOffset, Vector2 screenPosition, TouchPhase phase, int fingerId = 0)
        {
            Input.Frame(frameOffset).touches.Add(new Touch { fingerId = fingerId, position = screenPosition, rawPosition = screenPosition, phase = phase, tapCount = 1, deltaTime = FrameTime });
        }
        public static void Tap(Vector2 screenPosition)
        {
            SetTouch(0, screenPosition, TouchPhase.Began);
            SetTouch(1, screenPosition, TouchPhase.Ended);
        }
        public static void Hold(Vector2 screenPosition, float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            SetTouch(0, screenPosition, TouchPhase.Began);
            for (int i = 1; i < frames; i++) SetTouch(i, screenPosition, TouchPhase.Stationary);
            SetTouch(frames, screenPosition, TouchPhase.Ended);
        }
        public static void PressKey(KeyCode key)
        {
            Input.Frame(0).down.Add(key);
            Input.Frame(1).up.Add(key);
        }
        public static void SetMouse(Vector2 screenPosition, int button, bool down, bool held, bool up)
        {
            var f = Input.Frame(0);
            f.mousePosition = screenPosition;
            if (down) f.mouseDown.Add(button);
            if (held || down) f.mouse.Add(button);
            if (up) f.mouseUp.Add(button);
        }
        // The game goes to the background (true: OnApplicationPause(true), OnApplicationFocus(false)) or comes back (false).
        public static void SendApplicationPause(bool paused) { Application.SendPause(paused); }
        public static void PressGuiButton(string label) { Input.Frame(0).guiButton = label; }
        public static IList<string> GuiItems { get { return GUI.lastDrawn.AsReadOnly(); } }
        public static void SetInternetReachable(bool reachable) { Application.internetReachability = reachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }

        // Objects
        public static IEnumerable<GameObject> AllGameObjects { get { return Engine.LiveObjects(); } }
        public static IEnumerable<GameObject> ActiveGameObjects { get { return Engine.LiveObjects().Where(g => g.activeInHierarchy); } }
        public static IEnumerable<GameObject> RootGameObjects { get { return Engine.LiveObjects().Where(g => g.transform.parent == null); } }
        public static string PathOf(GameObject go)
        {
            if (go == null) return "";
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) parts.Add(t.name);
            parts.Reverse();
            return string.Join("/", parts);
        }
        public static string PathOf(Component c) { return c == null ? "" : PathOf(c.gameObject); }
        public static GameObject FindByPathSuffix(string suffix, bool activeOnly = true)
        {
            return Engine.LiveObjects().FirstOrDefault(g => (!activeOnly || g.activeInHierarchy) && (PathOf(g) == suffix || PathOf(g).EndsWith("/" + suffix)));
        }
    }
}
