// Stand-in for the Unity engine: serialized-field rules, Instantiate (deep copy), Resources (JSON data, prefab registry, placeholders) and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Mimics Unity serialization. SerializedData picks the fields to copy or write and deep-copies
    /// their values. Cloner rebuilds a GameObject tree or a single Object, then copies component
    /// fields through a map from each source object to its clone, so references inside the copied
    /// tree point at the clones. Json drives Newtonsoft with those same fields for JsonUtility and
    /// for Resources. Resources first checks a case-insensitive prefab registry, then reads JSON
    /// and text files under a root folder and caches what it loads.
    /// </summary>
    static class SerializedData
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> typeCache = new Dictionary<Type, bool>();

        // The fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        public static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && !f.IsDefined(typeof(SerializeReference), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        public static bool IsSerializableType(Type t)
        {
            if (typeCache.TryGetValue(t, out bool ok)) return ok;
            typeCache[t] = false;
            if (t.IsArray) ok = t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ok = IsElement(t.GetGenericArguments()[0]);
            else ok = IsElement(t);
            return typeCache[t] = ok;
        }

        static bool IsElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer || t.IsGenericTypeDefinition) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && !t.IsAbstract;
        }

        public static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(src.GetType()))
            {
                try { f.SetValue(dst, CopyValue(f.GetValue(src), map, depth)); }
                catch (Exception e) { Debug.LogWarning("Could not copy field " + f.DeclaringType.Name + "." + f.Name + ": " + e.Message); }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return r;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var item in list) r.Add(CopyValue(item, map, depth));
                return r;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            if (depth > 10) return null;
            object inst;
            try { inst = Activator.CreateInstance(t, true); } catch { inst = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, inst, map, depth + 1);
            return inst;
        }
    }

    static class Cloner
    {
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo != null)
            {
                var root = CloneTree(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component c && !(c is Transform)) SerializedData.CopyFields(c, kv.Value, map, 0);
                var t = root.transform;
                var src = srcGo.transform;
                if (parent != null)
                {
                    t.parentValue = parent;
                    parent.children.Add(t);
                    root.sceneName = parent.root.gameObjectValue.sceneName;
                    if (worldPositionStays) { t.position = src.position; t.rotation = src.rotation; }
                }
                else if (!position.HasValue) { t.position = src.position; t.rotation = src.rotation; }
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                Engine.Activate(root);
                return original is GameObject ? root : map[original];
            }
            if (original is Material m) return new Material(m) { name = m.name + "(Clone)" };
            Object clone;
            try { clone = (Object)Activator.CreateInstance(original.GetType(), true); }
            catch { clone = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType()); }
            map[original] = clone;
            SerializedData.CopyFields(original, clone, map, 0);
            clone.name = original.name + "(Clone)";
            if (clone is ScriptableObject so) Engine.CallScriptableAwake(so);
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.activeSelf) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = Engine.AddComponent(go, c.GetType(), false);
                if (copy != null) map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var cc = CloneTree(child.gameObjectValue, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }
    }

    class UnityContractResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var list = new List<JsonProperty>();
            foreach (var f in SerializedData.Fields(type))
            {
                var p = CreateProperty(f, memberSerialization);
                p.PropertyName = f.Name;
                p.Readable = p.Writable = true;
                p.Ignored = false;
                list.Add(p);
                foreach (Serialization.FormerlySerializedAsAttribute a in f.GetCustomAttributes(typeof(Serialization.FormerlySerializedAsAttribute), false))
                {
                    if (list.Any(x => x.PropertyName == a.oldName)) continue;
                    var old = CreateProperty(f, memberSerialization);
                    old.PropertyName = a.oldName;
                    old.Readable = false;
                    old.Writable = true;
                    old.Ignored = false;
                    list.Add(old);
                }
            }
            return list;
        }
    }

    // A field that holds an asset is given in JSON as the asset's resource path (or inline, for ScriptableObjects).
    class UnityObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
        public override bool CanWrite { get { return true; } }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;
            if (reader.TokenType == JsonToken.String) return Resources.Load((string)reader.Value, objectType);
            if (reader.TokenType == JsonToken.StartObject && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            {
                var so = (ScriptableObject)Activator.CreateInstance(objectType, true);
                serializer.Populate(reader, so);
                Engine.CallScriptableAwake(so);
                return so;
            }
            JToken.Load(reader);
            return null;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var o = value as Object;
            if (o == null) writer.WriteNull(); else writer.WriteValue(o.name);
        }
    }

    static class Json
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            Converters = { new UnityObjectConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static void Populate(string json, object target)
        {
            var serializer = JsonSerializer.Create(Settings);
            using (var reader = new JsonTextReader(new StringReader(json)))
                serializer.Populate(reader, target);
        }

        public static string Write(object obj, bool pretty)
        {
            var serializer = JsonSerializer.Create(Settings);
            var jo = new JObject();
            foreach (var f in SerializedData.Fields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                // Object references are written as the object's name, while Unity's JsonUtility
                // writes them as an instanceID.
                jo[f.Name] = v == null ? JValue.CreateNull() : v is Object o ? new JValue(o.name) : JToken.FromObject(v, serializer);
            }
            return jo.ToString(pretty ? Formatting.Indented : Formatting.None);
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return obj == null ? "" : Json.Write(obj, prettyPrint); }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            object inst;
            try { inst = Activator.CreateInstance(type, true); } catch { inst = RuntimeHelpers.GetUninitializedObject(type); }
            if (!string.IsNullOrEmpty(json)) Json.Populate(json, inst);
            return inst;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { if (!string.IsNullOrEmpty(json)) Json.Populate(json, objectToOverwrite); }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return done; } }
        /// <summary>
        /// While pending, progress is a fixed 0.5, or 0.9 when allowSceneActivation is false,
        /// whereas Unity reports real loading progress.
        /// </summary>
        public float progress { get { return done ? 1f : allowSceneActivation ? 0.5f : 0.9f; } }
        /// <summary>
        /// Priority is stored but nothing here reads it, while in Unity it orders pending async
        /// operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { done = true; completed?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public static class Resources
    {
        internal static string root;
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static string Root { get { return root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            if (prefabs.TryGetValue(path, out var prefab) && prefab != null)
            {
                var go = prefab as GameObject ?? (prefab as Component)?.gameObject;
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (go != null && type == typeof(GameObject)) return go;
                if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            string key = CacheKey(path, type);
            if (cache.TryGetValue(key, out var hit) && hit != null) return type.IsInstanceOfType(hit) ? hit : null;
            var loaded = LoadAsset(path, type);
            if (loaded != null) cache[key] = loaded;
            return loaded;
        }

        static string CacheKey(string path, Type type)
        {
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)) return "data:" + path;
            return type.FullName + ":" + path;
        }

        static Object LoadAsset(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string shortName = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".csv", ".xml" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = shortName };
                return null;
            }
            // ScriptableObjects are read from .json files under Root, typed by a $type or m_Script
            // entry or by the file name, whereas Unity loads them from imported asset files.
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".json")) return null;
                string json = File.ReadAllText(file + ".json");
                var soType = type;
                try
                {
                    var jo = JObject.Parse(json);
                    var declared = (string)(jo["$type"] ?? jo["m_Script"]);
                    if (declared != null) soType = Engine.FindType(declared) ?? soType;
                }
                catch (Exception e) { Debug.LogError("Resources.Load: bad JSON in " + file + ".json: " + e.Message); return null; }
                if (!typeof(ScriptableObject).IsAssignableFrom(soType)) soType = Engine.FindType(shortName);
                if (soType == null || !typeof(ScriptableObject).IsAssignableFrom(soType) || !type.IsAssignableFrom(soType)) return null;
                var so = (ScriptableObject)Activator.CreateInstance(soType, true);
                so.name = shortName;
                cache[CacheKey(path, type)] = so;
                try { Json.Populate(json, so); }
                catch (Exception e) { Debug.LogError("Resources.Load: could not read " + file + ".json: " + e.Message); }
                Engine.CallScriptableAwake(so);
                return so;
            }
            // A Sprite is returned for any path, even one with no file behind it, where Unity
            // returns null for a missing asset.
            if (type == typeof(Sprite))
                return new Sprite { name = shortName };
            // Any other concrete type with a parameterless constructor gets an empty placeholder
            // named after the path, where Unity returns null.
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = shortName;
            return placeholder;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once on the calling thread, and only the Complete call is
            // queued on Engine.nextFrameActions, whereas Unity loads in the background.
            var r = new ResourceRequest { loaded = Load(path, type) };
            Engine.nextFrameActions.Add(r.Complete);
            return r;
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            var result = new List<Object>();
            string prefix = path.Length == 0 ? "" : path + "/";
            foreach (var key in prefabs.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                var o = Load(key, type);
                if (o != null) result.Add(o);
            }
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    var rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                    var o = Load(rel.Substring(0, rel.Length - 5), type);
                    if (o != null && !result.Contains(o)) result.Add(o);
                }
            return result.ToArray();
        }
        /// <summary>
        /// Does nothing, while Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Returns an operation that is already done and frees nothing, unlike Unity, which unloads
        /// unused assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// Loads from the Resources root like Load, not from Unity's built-in engine resources.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object { return Load<T>(path); }
    }
}
