/*
 * Gives components the serialized references a scene would have given them. Add puts a component
 * on an object, adds its companions, wires it, then runs any Setup actions for its type chain.
 * Wire sends each serialized field to WireField. WireField picks a Table rule and then either sets
 * a value, leaves the field alone, or builds objects, arrays, lists and nested data. Created
 * components go back through Add, so recursion continues until depth reaches MaxDepth. Field lists
 * are cached per type in one static dictionary shared by every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// Generic wiring of serialized fields, as the editor would have saved them: a null reference gets a new object
// of its declared type (a child named after the field, or the component already on the same object), recursively;
// Table gives what code cannot infer (lengths, concrete types, data, shared objects, values).
static class Wiring
{
	/// <summary>
	/// Bounds the recursion. At depth 8, Create returns null and nested plain data is no longer
	/// filled, so types that refer to each other stop instead of looping.
	/// </summary>
	const int MaxDepth = 8;
	static readonly Assembly GameAssembly = typeof(GameManager).Assembly;

	// Adds a component (the concrete class the table names for an abstract type) with its companions, and wires it.
	public static Component Add(GameObject go, Type type, int depth)
	{
		// Resolved before AddComponent, because an abstract type cannot be added as a component.
		type = Table.Concrete(type);
		var c = go.AddComponent(type);
		if (c == null) return null;
		// Companions are added before Wire so Create's same-object lookup finds them instead of
		// making child objects.
		foreach (var companion in Table.CompanionsOf(type))
			if (go.GetComponent(companion) == null) Add(go, companion, depth);
		Wire(c, depth);
		// Walks from the concrete type up through its bases, so a derived type's setup runs before
		// its base's.
		for (var t = type; t != null; t = t.BaseType)
			if (Table.Setup.TryGetValue(t, out var setup)) setup(c);
		return c;
	}

	public static void Wire(Component c, int depth)
	{
		// Outside generic mode, only fields with an explicit table rule are touched.
		bool generic = c.GetType().Assembly == GameAssembly || Table.WiredStubTypes.Contains(c.GetType());
		foreach (var f in SerializedFields(c.GetType()))
			WireField(c, c, f, depth, generic);
	}

	static void WireField(Component owner, object target, FieldInfo f, int depth, bool generic)
	{
		// A rule may be Leave, a value function, an int length, a Type or a Type[]. The type
		// default only applies in generic mode.
		object rule = Table.RuleFor(target.GetType(), f.Name) ?? (generic ? Table.TypeDefault(f.FieldType) : null);
		if (rule is Table.Leave) return;
		if (rule is Func<Component, object> value)
		{
			// The function always receives the owning component, even for fields nested in plain
			// data.
			f.SetValue(target, Convert(value(owner), f.FieldType));
			return;
		}
		if (!generic && rule == null) return;
		var type = f.FieldType;
		var current = f.GetValue(target);
		if (type == typeof(AnimationCurve))
		{
			if (current == null) f.SetValue(target, AnimationCurve.Linear(0f, 0f, 1f, 1f));
		}
		else if (IsObjectType(type))
		{
			// Casting to Object makes the check use Unity's equality, so destroyed objects count
			// as missing too.
			if (current as Object == null) f.SetValue(target, Create(owner, type, f.Name, rule, depth));
		}
		else if (type.IsArray)
		{
			// An existing empty array is replaced only when a rule gives its contents. A null
			// array with no rule becomes empty, since Length returns 0.
			if (current == null || (((Array)current).Length == 0 && rule != null))
			{
				var element = type.GetElementType();
				int length = Length(rule);
				var array = Array.CreateInstance(element, length);
				// Elements are named with their index, e.g. "enemyPrefab2", which Create trims
				// back to "enemyPrefab".
				for (int i = 0; i < length; i++) array.SetValue(Element(owner, element, f.Name + i, rule, i, depth), i);
				f.SetValue(target, array);
			}
		}
		else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			if (current == null || (((IList)current).Count == 0 && rule != null))
			{
				var element = type.GetGenericArguments()[0];
				var list = (IList)Activator.CreateInstance(type);
				for (int i = 0, n = Length(rule); i < n; i++) list.Add(Element(owner, element, f.Name + i, rule, i, depth));
				f.SetValue(target, list);
			}
		}
		else if (IsPlainData(type) && depth < MaxDepth)
		{
			// The new instance is stored in current so the loop below wires its fields.
			if (current == null) f.SetValue(target, current = Activator.CreateInstance(type, true));
			// Nested fields keep the same owner, so created children attach to the component, not
			// to the data object.
			foreach (var sub in SerializedFields(type)) WireField(owner, current, sub, depth + 1, generic);
		}
	}

	static int Length(object rule)
	{
		if (rule is int n) return n;
		if (rule is Type[] types) return types.Length;
		return 0;
	}

	static object Element(Component owner, Type element, string name, object rule, int index, int depth)
	{
		// A Type[] rule gives each element its own type by index.
		var type = rule is Type[] types ? types[index] : element;
		// The result is converted to the declared element type, e.g. a created component becomes
		// its GameObject when the element type is GameObject.
		if (IsObjectType(element)) return Convert(Create(owner, type, name, rule is Type t ? t : null, depth), element);
		if (IsPlainData(element))
		{
			var item = Activator.CreateInstance(element, true);
			// Plain-data elements are always wired generically, whatever the caller's mode.
			foreach (var sub in SerializedFields(element)) WireField(owner, item, sub, depth + 1, true);
			return item;
		}
		return element.IsValueType ? Activator.CreateInstance(element) : null;
	}

	// A new object for a null reference: prefab-like fields (…Prefab, …Template, and the elements of such arrays and
	// lists, named with their index) become hidden prefabs, the rest children.
	static Object Create(Component owner, Type type, string name, object rule, int depth)
	{
		if (depth >= MaxDepth) return null;
		// "spawnPrefab3" becomes "spawnPrefab", so the element counts as a prefab.
		var field = name.TrimEnd("0123456789".ToCharArray());
		bool prefab = field.EndsWith("Prefab") || field.EndsWith("Template");
		if (type == typeof(GameObject) || type == typeof(Transform))
		{
			var go = NewObject(owner, name, prefab);
			foreach (var component in rule is Type t ? new[] { t } : rule as Type[] ?? new Type[0]) Add(go, component, depth + 1);
			return type == typeof(GameObject) ? (Object)go : go.transform;
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (rule is Type[] several)
			{
				var target = NewObject(owner, name, prefab);
				foreach (var component in several) Add(target, component, depth + 1);
				// Returns null if none of the listed components matches the field type.
				return target.GetComponent(type);
			}
			var concrete = Table.Concrete(rule as Type ?? type);
			if (!prefab)
			{
				// Reuses a sibling component of that type, never the owner itself, so references
				// on the same object are shared.
				var same = owner.GetComponent(concrete);
				if (same != null && same != owner) return same;
			}
			return Add(NewObject(owner, name, prefab), concrete, depth + 1);
		}
		if (typeof(ScriptableObject).IsAssignableFrom(type)) return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
		// Other assets load from Resources/Placeholders by field name, or stay null.
		return Resources.Load("Placeholders/" + name, type);
	}

	static GameObject NewObject(Component owner, string name, bool prefab)
	{
		if (prefab) return EngineHost.NewPrefab(name);
		var go = new GameObject(name);
		go.layer = owner.gameObject.layer;
		// Passing false keeps the child's local transform at its defaults under the owner.
		go.transform.SetParent(owner.transform, false);
		return go;
	}

	static object Convert(object value, Type type)
	{
		if (value == null) return null;
		if (type.IsInstanceOfType(value)) return value;
		if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
		if (value is Component c && type == typeof(GameObject)) return c.gameObject;
		if (value is Component c2 && typeof(Component).IsAssignableFrom(type)) return c2.GetComponent(type);
		if (type.IsArray && value is IList list)
		{
			var array = Array.CreateInstance(type.GetElementType(), list.Count);
			for (int i = 0; i < list.Count; i++) array.SetValue(Convert(list[i], type.GetElementType()), i);
			return array;
		}
		// Lets an int value set an enum field. ChangeType covers other conversions, such as int to
		// float.
		if (type.IsEnum) return Enum.ToObject(type, value);
		return System.Convert.ChangeType(value, type);
	}

	static bool IsObjectType(Type t) { return typeof(Object).IsAssignableFrom(t); }

	static bool IsPlainData(Type t)
	{
		// The classes Unity serializes inline: concrete, serializable, and outside System
		// namespaces.
		return t.IsClass && !t.IsAbstract && t.IsSerializable && !IsObjectType(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
			&& (t.Namespace == null || !t.Namespace.StartsWith("System"));
	}

	static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

	// The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized].
	public static FieldInfo[] SerializedFields(Type type)
	{
		if (fieldCache.TryGetValue(type, out var cached)) return cached;
		var list = new List<FieldInfo>();
		// Stops before engine base classes, and DeclaredOnly keeps each level's fields from
		// repeating.
		for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				// Delegates and interfaces are skipped because nothing can be created for them.
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface) continue;
				list.Add(f);
			}
		return fieldCache[type] = list.ToArray();
	}
}
