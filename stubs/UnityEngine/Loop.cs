// Stand-in for the Unity engine: the player loop (object registry, activation, messages, coroutines, Invoke, destruction, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue, unscaledValue, delta, unscaledDelta, levelLoadTime;
        internal static int frames;
        public static float time { get { return timeValue; } }
        public static double timeAsDouble { get { return timeValue; } }
        public static float deltaTime { get { return delta; } }
        /// <summary>
        /// smoothDeltaTime is just deltaTime here, and realtimeSinceStartup below is the sum of the
        /// steps given to RunFrame rather than wall-clock time, unlike Unity.
        /// </summary>
        public static float smoothDeltaTime { get { return delta; } }
        public static float unscaledTime { get { return unscaledValue; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float realtimeSinceStartup { get { return unscaledValue; } }
        public static double realtimeSinceStartupAsDouble { get { return unscaledValue; } }
        public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
        /// <summary>
        /// fixedTime follows time here because this stub runs no fixed-step loop.
        /// </summary>
        public static float fixedTime { get { return timeValue; } }
        public static float fixedUnscaledTime { get { return unscaledValue; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get { return frames; } }
        public static int renderedFrameCount { get { return frames; } }
        public static float timeScale { get; set; } = 1f;
        public static int captureFramerate { get; set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// WaitForFixedUpdate gets no special handling in this stub: a coroutine yielding it resumes on
    /// the next frame like any unknown value, and no FixedUpdate messages are ever sent, unlike
    /// Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1f;
                return wait;
            }
        }
        public override void Reset() { until = -1f; }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, Child, Custom, Async }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done, running;
        internal Wait wait;
        internal int waitFrame;
        internal bool waitInEndOfFrame;
        internal float until;
        internal object waitObject;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static MethodInfo Find(Type type, string name, object arg)
        {
            bool hasArg = arg != null;
            var key = (type, name, hasArg);
            if (cache.TryGetValue(key, out var found)) return found;
            MethodInfo best = null;
            for (var t = type; t != null && t != typeof(object) && best == null; t = t.BaseType)
            {
                MethodInfo zero = null, one = null;
                foreach (var m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && (!hasArg || ps[0].ParameterType.IsInstanceOfType(arg) || ps[0].ParameterType.IsValueType)) one = m;
                }
                best = hasArg ? one ?? zero : zero ?? one;
            }
            cache[key] = best;
            return best;
        }

        public static object Invoke(object target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    if (arg != null && !pt.IsInstanceOfType(arg))
                    {
                        try { arg = Convert.ChangeType(arg, pt); } catch { arg = pt.IsValueType ? Activator.CreateInstance(pt) : null; }
                    }
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogError(e); }
            return null;
        }

        public static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name, arg);
            return m == null ? null : Invoke(target, m, arg);
        }
    }

    static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Component> specials = new List<Component>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(int, int), (Collider2D, Collider2D)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        internal static readonly List<Action> nextFrameActions = new List<Action>();
        internal static bool inFrame, inEndOfFrame;
        internal static string activeScene = "";
        internal static string loadingScene;
        static GameObject prefabRoot;

        class InvokeEntry { public MonoBehaviour owner; public string name; public MethodInfo method; public float at, repeat; public bool cancelled; }

        internal static GameObject PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                {
                    prefabRoot = new GameObject("__Prefabs", false);
                    prefabRoot.hidden = true;
                    prefabRoot.sceneName = DontDestroyScene;
                }
                return prefabRoot;
            }
        }

        internal static bool IsHidden(GameObject go) { return go.transform.root.gameObjectValue.hidden; }
        internal static IEnumerable<GameObject> LiveObjects() { return objects.ToArray().Where(g => !g.destroyed && !IsHidden(g)); }
        internal static int RootIndex(Transform t) { return objects.Where(g => !g.destroyed && g.transform.parentValue == null).ToList().IndexOf(t.gameObjectValue); }

        internal static void RegisterGameObject(GameObject go)
        {
            go.sceneName = loadingScene ?? activeScene;
            objects.Add(go);
        }
        internal static void RegisterScriptable(ScriptableObject so) { scriptables.Add(so); }

        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (typesByName.TryGetValue(name, out var cached) && cached != null) return cached;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name);
                if (t != null) return typesByName[name] = t;
            }
            return null;
        }

        // Components and activation
        internal static Component AddComponent(GameObject go, Type type, bool live)
        {
            if (go == null || go.destroyed) return null;
            if (type == typeof(Transform)) return go.transform;
            if (type == null || type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
            if (live)
            {
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                        if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req, true);
            }
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException ?? e); return null; }
            c.gameObjectValue = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D || c is Collider || c is Camera || c is Animation) specials.Add(c);
            if (live && go.activeInHierarchy && deferActivation == 0) ActivateComponent(c);
            return c;
        }

        static void ActivateComponent(Component c)
        {
            var b = c as Behaviour;
            if (b == null) return;
            if (!b.awoken)
            {
                b.awoken = true;
                if (b is MonoBehaviour) Messages.Call(b, "Awake");
            }
            if (b.destroyed || !b.gameObjectValue.activeInHierarchy) return;
            if (b.enabledField && !b.enabledState)
            {
                b.enabledState = true;
                b.EngineEnable();
                if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
            }
        }

        static void DisableComponent(Behaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            b.EngineDisable();
            if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
        }

        static void ActivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (!c.destroyed && go.activeInHierarchy) ActivateComponent(c);
            foreach (var child in go.transform.children.ToArray())
                if (!child.destroyed && child.gameObjectValue.activeSelfValue && go.activeInHierarchy) ActivateTree(child.gameObjectValue);
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b) DisableComponent(b);
                if (c is MonoBehaviour m) StopAllCoroutines(m);
            }
            foreach (var child in go.transform.children.ToArray())
                if (!child.destroyed && child.gameObjectValue.activeSelfValue) DeactivateTree(child.gameObjectValue);
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.destroyed || go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            ActiveMaybeChanged(go, was);
        }

        // While a scene is being built, Awake/OnEnable wait until the whole scene exists (as when Unity loads a scene).
        internal static int deferActivation;
        internal static void EndDeferredActivation()
        {
            if (deferActivation == 0 || --deferActivation > 0) return;
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentValue == null && g.activeInHierarchy) ActivateTree(g);
        }

        internal static void ActiveMaybeChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now) { if (deferActivation == 0) ActivateTree(go); }
            else if (was && !now) DeactivateTree(go);
        }

        internal static void Activate(GameObject go) { if (go.activeInHierarchy && deferActivation == 0) ActivateTree(go); }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.destroyed || b.gameObjectValue == null || !b.gameObjectValue.activeInHierarchy) return;
            if (b.enabledField) { if (deferActivation == 0) ActivateComponent(b); }
            else DisableComponent(b);
        }

        // Lookup
        internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
            foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (var child in go.transform.children.ToArray())
                foreach (var c in InChildren(child.gameObjectValue, type, includeInactive)) yield return c;
        }

        internal static IEnumerable<Component> InParent(GameObject go, Type type, bool includeInactive)
        {
            for (var t = go.transform; t != null; t = t.parentValue)
            {
                if (!includeInactive && !t.gameObjectValue.activeInHierarchy) continue;
                foreach (var c in t.gameObjectValue.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return scriptables.ToArray().Where(s => !s.destroyed && type.IsInstanceOfType(s));
            var gos = objects.ToArray().Where(g => !g.destroyed && !IsHidden(g) && (includeInactive || g.activeInHierarchy));
            if (type == typeof(GameObject)) return gos;
            return gos.SelectMany(g => g.components.ToArray()).Where(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var g in LiveObjects())
                {
                    if (g.transform.parentValue != null || g.name != parts[0] || !g.activeInHierarchy) continue;
                    var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
                    if (t != null && t.gameObjectValue.activeInHierarchy) return t.gameObjectValue;
                }
                return null;
            }
            return LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        // Messages
        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = Messages.Find(c.GetType(), name, value);
                if (m == null) continue;
                found = true;
                Messages.Invoke(c, m, value);
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        internal static void BroadcastMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            var targets = new List<GameObject>();
            void Collect(GameObject g) { targets.Add(g); foreach (var c in g.transform.children) if (c.gameObjectValue.activeInHierarchy) Collect(c.gameObjectValue); }
            Collect(go);
            bool found = false;
            foreach (var g in targets)
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = Messages.Find(c.GetType(), name, value);
                    if (m != null) { found = true; Messages.Invoke(c, m, value); }
                }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        internal static void SendMessageUpwards(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool found = false;
            for (var t = go.transform; t != null; t = t.parentValue)
                foreach (var c in t.gameObjectValue.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = Messages.Find(c.GetType(), name, value);
                    if (m != null) { found = true; Messages.Invoke(c, m, value); }
                }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + name + " has no receiver!");
        }

        internal static void CallScriptableAwake(ScriptableObject so)
        {
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
        }

        // Destruction
        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (t > 0f) { timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); return; }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) DeactivateTree(go);
                    DestroyTree(go);
                    var p = go.transform.parentValue;
                    if (p != null) p.children.Remove(go.transform);
                    break;
                case Transform _:
                    break;
                case Component c:
                    if (c is Behaviour b) DisableComponent(b);
                    if (c is MonoBehaviour m && m.awoken) Messages.Call(m, "OnDestroy");
                    Finalize(c);
                    c.gameObjectValue.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.destroyed = true;
                    scriptables.Remove(so);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObjectValue);
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour m && m.awoken && !m.destroyed) Messages.Call(m, "OnDestroy");
            foreach (var c in go.components.ToArray()) Finalize(c);
            go.destroyed = true;
        }

        static void Finalize(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                StopAllCoroutines(m);
                CancelInvoke(m, null);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.destroyed) return;
            go.transform.root.gameObjectValue.sceneName = DontDestroyScene;
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed) return null;
            if (owner.gameObjectValue == null || !owner.gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            return Begin(owner, routine);
        }

        static Coroutine Begin(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.done || c.running) return;
            object y;
            c.running = true;
            try
            {
                bool more = c.routine.MoveNext();
                c.running = false;
                if (c.done) return;
                if (!more) { Finish(c); return; }
                y = c.routine.Current;
            }
            catch (Exception e)
            {
                c.running = false;
                Debug.LogError(e);
                Finish(c);
                return;
            }
            c.waitFrame = Time.frameCount;
            c.waitInEndOfFrame = inEndOfFrame;
            c.waitObject = y;
            switch (y)
            {
                case null: c.wait = Coroutine.Wait.Frame; break;
                case WaitForSeconds w: c.wait = Coroutine.Wait.Seconds; c.until = Time.time + w.seconds; break;
                case WaitForEndOfFrame _: c.wait = Coroutine.Wait.EndOfFrame; break;
                case Coroutine child:
                    if (child.done) c.wait = Coroutine.Wait.Frame;
                    else { c.wait = Coroutine.Wait.Child; child.waiters.Add(c); }
                    break;
                case CustomYieldInstruction _: c.wait = Coroutine.Wait.Custom; break;
                case AsyncOperation _: c.wait = Coroutine.Wait.Async; break;
                case IEnumerator nested:
                    var n = Begin(c.owner, nested);
                    if (n.done) c.wait = Coroutine.Wait.Frame;
                    else { c.wait = Coroutine.Wait.Child; c.waitObject = n; n.waiters.Add(c); }
                    break;
                default: c.wait = Coroutine.Wait.Frame; break;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            foreach (var w in c.waiters.ToArray())
                if (!w.done && w.wait == Coroutine.Wait.Child && ReferenceEquals(w.waitObject, c)) Step(w);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            bool nextFrame = Time.frameCount > c.waitFrame;
            switch (c.wait)
            {
                case Coroutine.Wait.Frame: return !endOfFrame && nextFrame;
                case Coroutine.Wait.Seconds: return !endOfFrame && nextFrame && Time.time >= c.until;
                case Coroutine.Wait.EndOfFrame: return endOfFrame && (nextFrame || !c.waitInEndOfFrame);
                case Coroutine.Wait.Custom:
                    if (endOfFrame || !nextFrame) return false;
                    try { return !((CustomYieldInstruction)c.waitObject).keepWaiting; }
                    catch (Exception e) { Debug.LogError(e); return true; }
                case Coroutine.Wait.Async: return !endOfFrame && nextFrame && ((AsyncOperation)c.waitObject).isDone;
                default: return false;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && Ready(c, endOfFrame)) Step(c);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutine(Coroutine c)
        {
            c.done = true;
            c.owner?.coroutines.Remove(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour m)
        {
            foreach (var c in m.coroutines.ToArray()) c.done = true;
            m.coroutines.Clear();
        }

        // Invoke
        internal static void Invoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            var m = Messages.Find(owner.GetType(), name, null);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new InvokeEntry { owner = owner, name = name, method = m, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (var e in invokes) if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name)) e.cancelled = true;
        }
        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return invokes.Any(e => !e.cancelled && ReferenceEquals(e.owner, owner) && (name == null || e.name == name));
        }
        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (e.cancelled || e.owner.destroyed) { e.cancelled = true; continue; }
                if (Time.time < e.at) continue;
                if (e.repeat < 0f) e.cancelled = true; else e.at += e.repeat;
                Messages.Invoke(e.owner, e.method, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        // 2D triggers
        static void RunTriggers()
        {
            // Only trigger messages are sent here, for each pair of active, enabled Collider2Ds on
            // different objects that Physics2D.Overlaps reports; Unity also sends collision
            // messages, which this stub never does.
            var cols = specials.OfType<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if (ReferenceEquals(a.gameObjectValue, b.gameObjectValue) || !Physics2D.Overlaps(a, b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    now[key] = (a, b);
                }
            foreach (var kv in now)
            {
                string msg = contacts.ContainsKey(kv.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                var (a, b) = kv.Value;
                if (!a.destroyed && !b.destroyed) SendMessage(a.gameObjectValue, msg, b, SendMessageOptions.DontRequireReceiver);
                if (!a.destroyed && !b.destroyed) SendMessage(b.gameObjectValue, msg, a, SendMessageOptions.DontRequireReceiver);
            }
            foreach (var kv in contacts)
            {
                if (now.ContainsKey(kv.Key)) continue;
                var (a, b) = kv.Value;
                if (a.destroyed || b.destroyed) continue;
                SendMessage(a.gameObjectValue, "OnTriggerExit2D", b, SendMessageOptions.DontRequireReceiver);
                SendMessage(b.gameObjectValue, "OnTriggerExit2D", a, SendMessageOptions.DontRequireReceiver);
            }
            contacts.Clear();
            foreach (var kv in now) contacts[kv.Key] = kv.Value;
        }

        // Frame
        static void ForBehaviours(string message, Func<MonoBehaviour, bool> filter)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.destroyed || !filter(b)) continue;
                var m = Messages.Find(b.GetType(), message, null);
                if (m != null) Messages.Invoke(b, m, null);
            }
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || !b.enabledState) continue;
                    b.started = true;
                    any = true;
                    if (Messages.Call(b, "Start") is IEnumerator e && b.gameObjectValue.activeInHierarchy) StartCoroutine(b, e);
                }
            }
        }

        internal static void RunFrame(float dt)
        {
            if (inFrame) throw new InvalidOperationException("RunFrame called from inside a frame");
            inFrame = true;
            try
            {
                Time.frames++;
                Time.unscaledDelta = dt;
                // The step passed in is used as is, unlike Unity, which caps deltaTime at
                // maximumDeltaTime; that property is stored but never read here.
                Time.delta = dt * Time.timeScale;
                Time.unscaledValue += dt;
                Time.timeValue += Time.delta;
                Input.BeginFrame();
                foreach (var a in nextFrameActions.ToArray()) { nextFrameActions.Remove(a); try { a(); } catch (Exception e) { Debug.LogError(e); } }
                SceneManagement.SceneManager.ProcessPending();
                RunStarts();
                ForBehaviours("Update", b => b.started && b.enabledState);
                RunCoroutines(false);
                RunInvokes();
                foreach (var a in specials.OfType<Animation>().ToArray())
                    if (!a.destroyed && a.enabledState) a.Advance(Time.deltaTime);
                ForBehaviours("LateUpdate", b => b.started && b.enabledState);
                RunTriggers();
                GUI.BeginFrame();
                // OnGUI runs once per frame here for every enabled behaviour, even ones not yet
                // started, unlike Unity, which calls it once per GUI event.
                ForBehaviours("OnGUI", b => b.enabledState);
                GUI.EndFrame();
                inEndOfFrame = true;
                RunCoroutines(true);
                inEndOfFrame = false;
                RunDestroys();
                Input.EndFrame();
            }
            finally
            {
                inFrame = false;
                inEndOfFrame = false;
            }
        }

        static void RunDestroys()
        {
            foreach (var kv in timedDestroys.ToArray())
                if (Time.time >= kv.Value) { timedDestroys.Remove(kv); Destroy(kv.Key, 0f); }
            for (int guard = 0; pendingDestroys.Count > 0 && guard < 100; guard++)
            {
                var list = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in list) { o.destroyPending = false; DestroyNow(o); }
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            specials.RemoveAll(c => c.destroyed);
        }

        internal static void DestroyAllRoots(Func<GameObject, bool> filter)
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentValue == null && filter(g)) DestroyNow(g);
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            specials.RemoveAll(c => c.destroyed);
        }

        internal static void Reset()
        {
            DestroyAllRoots(g => !ReferenceEquals(g, prefabRoot));
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            contacts.Clear();
            nextFrameActions.Clear();
            activeScene = "";
            loadingScene = null;
            deferActivation = 0;
            inFrame = false;
            Time.frames = 0;
            Time.timeValue = Time.unscaledValue = Time.delta = Time.unscaledDelta = Time.levelLoadTime = 0f;
            Time.timeScale = 1f;
        }
    }
}
