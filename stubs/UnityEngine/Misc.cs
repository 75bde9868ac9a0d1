// Stand-in for the Unity engine: Debug, Application, Screen, SystemInfo, PlayerPrefs, Input, attributes, GUI/GUILayout and Gizmos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Always true in this stub, while Unity reports true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }
        static void Write(LogType type, string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(prefix + text);
            Console.Out.Flush();
            // Listeners always get an empty stack trace here, where Unity passes the captured
            // trace when stack trace logging is enabled for that log type.
            Application.RaiseLog(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, "", message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, "Error: ", message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, "Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }
        public static void LogAssertion(object message) { Write(LogType.Assert, "Assertion failed: ", message); }
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }
        /// <summary>
        /// The DrawLine and DrawRay overloads do nothing in this stub; Unity draws the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor during play.
        /// </summary>
        public static void Break() { }
        public static void ClearDeveloperConsole() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Afrikaans = 0, Arabic = 1, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, French = 14, German = 15, Greek = 16, Italian = 21, Japanese = 22, Korean = 23, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static string persistentPath;
        internal static bool quitRequested;
        internal static void RaiseLog(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null) persistentPath = Path.Combine(Path.GetTempPath(), "ProgramGameData");
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.GetTempPath().TrimEnd('/', '\\'); } }
        /// <summary>
        /// Settable in this stub and Android by default; Unity's is read-only and reports the real
        /// platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>
        /// isEditor, isPlaying and isFocused are fixed here at false, true and true; in Unity they
        /// follow the real state, and isFocused changes as the app loses and regains focus.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Settable here, with a default of local area network; Unity's is read-only and reflects
        /// the device's connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// version, identifier, productName, companyName and systemLanguage can be set in this
        /// stub; Unity's are read-only and come from the player settings or, for systemLanguage,
        /// from the device.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.program.game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get; set; } = "Program";
        public static string companyName { get; set; } = "Program";
        /// <summary>
        /// Always this fixed string here, not the version of the running engine.
        /// </summary>
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            // As on a phone: the browser takes the screen once this frame ends, and the game comes back from it.
            Engine.nextFrameActions.Add(() => { SendPause(true); SendPause(false); });
        }
        internal static void SendPause(bool paused)
        {
            foreach (var message in new[] { "OnApplicationPause", "OnApplicationFocus" })
                foreach (var b in Engine.behaviours.ToArray())
                    if (!b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, message, message == "OnApplicationPause" ? paused : !paused);
        }
        /// <summary>
        /// Unity ends the player, and ignores the call in the editor. This method does not stop the
        /// process. Only the first call acts: it sends OnApplicationQuit to active behaviours,
        /// raises quitting and saves PlayerPrefs.
        /// </summary>
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (var b in Engine.behaviours.ToArray())
                if (!b.destroyed && b.gameObject.activeInHierarchy) Messages.Call(b, "OnApplicationQuit");
            quitting?.Invoke();
            PlayerPrefs.Save();
        }
        /// <summary>
        /// The exit code is ignored here; Unity hands it to the operating system when the player
        /// exits.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Settable in this stub. Like the other SystemInfo values here, it has a fixed default,
        /// while Unity's values are read-only and describe the real device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "0f1e2d3c4b5a69788796a5b4c3d2e1f0";
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
        public static int systemMemorySize { get { return 4096; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static bool supportsVibration { get { return false; } }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 420f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        /// <summary>
        /// Always the whole screen in this stub, so notches never shrink it as they can in Unity.
        /// currentResolution below always reports 60 Hz.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Only width and height change here and the fullscreen argument is ignored; Unity also
        /// applies the fullscreen mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing in this stub; Unity vibrates the device on handhelds.
        /// </summary>
        public static void Vibrate() { }
    }

    /// <summary>
    /// Prefs live here in a JSON file under persistentDataPath. The file is read on first access
    /// and written only by Save or Application.Quit. Unity keeps prefs in a platform store, such as
    /// the registry on Windows or shared preferences on Android.
    /// </summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store LoadedStore
        {
            get
            {
                if (store == null)
                {
                    try { store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : null; }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                    if (store == null) store = new Store();
                }
                return store;
            }
        }
        internal static void ResetCache() { store = null; }

        static void Remove(string key) { LoadedStore.ints.Remove(key); LoadedStore.floats.Remove(key); LoadedStore.strings.Remove(key); }
        public static void SetInt(string key, int value) { Remove(key); LoadedStore.ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); LoadedStore.floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); LoadedStore.strings[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return LoadedStore.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return LoadedStore.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return LoadedStore.strings.TryGetValue(key, out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { return LoadedStore.ints.ContainsKey(key) || LoadedStore.floats.ContainsKey(key) || LoadedStore.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); }
        public static void DeleteAll() { store = new Store(); }
        public static void Save()
        {
            if (store == null) return;
            try { File.WriteAllText(FilePath, JsonConvert.SerializeObject(store, Formatting.Indented)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message); }
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public static class Input
    {
        internal class FrameInput
        {
            public readonly List<Touch> touches = new List<Touch>();
            public readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
            public readonly HashSet<int> mouseDown = new HashSet<int>(), mouse = new HashSet<int>(), mouseUp = new HashSet<int>();
            public Vector3? mousePosition;
            public string guiButton;
        }
        internal static readonly List<FrameInput> queue = new List<FrameInput>();
        static FrameInput current = new FrameInput();
        static Vector3 lastMouse;

        internal static FrameInput Frame(int index)
        {
            while (queue.Count <= index) queue.Add(new FrameInput());
            return queue[index];
        }
        internal static void BeginFrame()
        {
            if (queue.Count > 0) { current = queue[0]; queue.RemoveAt(0); } else current = new FrameInput();
            // Here finger 0 always drives mouse button 0 and mousePosition, whatever
            // simulateMouseWithTouches holds; in Unity that property switches this mirroring on or
            // off.
            foreach (var t in current.touches.Where(t => t.fingerId == 0))
            {
                current.mousePosition = t.position;
                if (t.phase == TouchPhase.Began) { current.mouseDown.Add(0); current.mouse.Add(0); }
                else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) current.mouseUp.Add(0);
                else current.mouse.Add(0);
            }
            if (current.mousePosition.HasValue) lastMouse = current.mousePosition.Value;
        }
        internal static void EndFrame() { current = new FrameInput(); }
        internal static string GuiButton { get { return current.guiButton; } }
        internal static void Reset() { queue.Clear(); current = new FrameInput(); lastMouse = Vector3.zero; }

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        /// <summary>
        /// Always false here, and mouseScrollDelta below is always zero, whatever the hardware.
        /// </summary>
        public static bool mousePresent { get { return false; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return current.touches.Count; } }
        public static Touch[] touches { get { return current.touches.ToArray(); } }
        public static Touch GetTouch(int index) { return current.touches[index]; }
        public static Vector3 mousePosition { get { return lastMouse; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool GetMouseButton(int button) { return current.mouse.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return current.mouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return current.mouseUp.Contains(button); }
        public static bool GetKey(KeyCode key) { return current.held.Contains(key) || current.down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return current.up.Contains(key); }
        /// <summary>
        /// Names are parsed case-insensitively as KeyCode member names, and an unknown name gives
        /// false. Unity uses its own key names such as "left shift" and throws ArgumentException
        /// for an unknown one.
        /// </summary>
        public static bool GetKey(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKey(k); }
        public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { return Enum.TryParse(name, true, out KeyCode k) && GetKeyUp(k); }
        public static bool anyKey { get { return current.held.Count > 0 || current.down.Count > 0 || current.mouse.Count > 0; } }
        public static bool anyKeyDown { get { return current.down.Count > 0 || current.mouseDown.Count > 0; } }
        /// <summary>
        /// In this stub inputString is always empty, the GetAxis methods always return 0 and the
        /// GetButton methods always return false. Unity reads these from the Input Manager and the
        /// devices.
        /// </summary>
        public static string inputString { get { return ""; } }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        /// <summary>
        /// Fixed at (0, 0, -1) here; Unity reports the device accelerometer.
        /// </summary>
        public static Vector3 acceleration { get { return new Vector3(0, 0, -1); } }
        public static void ResetInputAxes() { }
    }

    // Attributes
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public readonly int lines; public MultilineAttribute() { lines = 3; } public MultilineAttribute(int lines) { this.lines = lines; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class ColorUsageAttribute : PropertyAttribute { public ColorUsageAttribute(bool showAlpha) { } public ColorUsageAttribute(bool showAlpha, bool hdr) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } public string fileName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } public ContextMenu(string itemName, bool isValidateFunction) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { } }

    // Immediate-mode GUI: nothing is drawn; the host reads the drawn labels and presses buttons by label.
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }
    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// The style passed in is not copied here, while Unity's copy constructor copies its
        /// settings.
        /// </summary>
        public GUIStyle(GUIStyle other) { }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }
    public class GUIContent
    {
        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public static GUIContent none { get { return new GUIContent(""); } }
    }
    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        internal static readonly List<string> drawn = new List<string>();
        internal static List<string> lastDrawn = new List<string>();
        public static bool enabled { get; set; } = true;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static bool changed { get; set; }
        public static GUISkin skin { get; set; } = new GUISkin();
        internal static void BeginFrame() { drawn.Clear(); enabled = true; }
        internal static void EndFrame() { lastDrawn = new List<string>(drawn); }
        internal static bool Press(string text)
        {
            drawn.Add("[" + text + "]");
            return enabled && text != null && text == Input.GuiButton;
        }
        internal static void Text(string text) { if (!string.IsNullOrEmpty(text)) drawn.Add(text); }
        public static void Label(Rect position, string text) { Text(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Text(text); }
        public static void Label(Rect position, GUIContent content) { Text(content?.text); }
        public static void Box(Rect position, string text) { Text(text); }
        public static void Box(Rect position, string text, GUIStyle style) { Text(text); }
        public static bool Button(Rect position, string text) { return Press(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Press(text); }
        public static bool Button(Rect position, GUIContent content) { return Press(content?.text); }
        /// <summary>
        /// The TextField and TextArea methods here return the text they are given unchanged; Unity
        /// returns the text as edited by the user.
        /// </summary>
        public static string TextField(Rect position, string text) { Text(text); return text; }
        public static string TextField(Rect position, string text, int maxLength) { Text(text); return text; }
        public static bool Toggle(Rect position, bool value, string text) { return Press(text) ? !value : value; }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { GUI.Text(text); }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Text(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Text(text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Text(content?.text); }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Text(text); }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Press(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Press(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Press(content?.text); }
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.Press(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static string TextArea(string text, params GUILayoutOption[] options) { GUI.Text(text); return text; }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Press(text) ? !value : value; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string m_oldName;
        public FormerlySerializedAsAttribute(string oldName) { m_oldName = oldName; }
        public string oldName { get { return m_oldName; } }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
    }
}
