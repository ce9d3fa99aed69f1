// Stand-in for Unity's prefab assets (the Unity engine): Resources/<path>.prefab (JSON) is read into a GameObject template
// that is never alive (no lifecycle calls, not in Engine.Objects); Object.Instantiate clones it into live objects.
// { "name": "...", "active": true, "components": [ { "type": "TypeName", "fields": { "name": value } } ], "children": [ ... ] }
// Field values: numbers, bools, strings, enum names, arrays and lists, [x,y,z] / [x,y] vectors, [r,g,b,a] colours,
// [Serializable] classes as objects, "Path/Below/Root" ("" or "." the root) for objects in the prefab, "@Resources/Path"
// for other assets, NGUI event delegates as { "target": "path", "method": "Name", "argument": optional }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	internal static class Prefab
	{
		const BindingFlags DECLARED = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

		internal static GameObject Load(string file, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				// The whole hierarchy first, so that fields can refer to any object in it.
				List<(Component, JsonElement)> fields = new List<(Component, JsonElement)>();
				GameObject root = Build(doc.RootElement, name, null, fields);
				foreach ((Component c, JsonElement values) in fields)
				{
					foreach (JsonProperty p in values.EnumerateObject())
						Set(c, p.Name, type => Convert(p.Value, type, root));
				}
				return root;
			}
		}

		static GameObject Build(JsonElement e, string name, Transform parent, List<(Component, JsonElement)> fields)
		{
			GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : name, true);
			go._activeSelf = !e.TryGetProperty("active", out JsonElement active) || active.GetBoolean();
			if (parent != null)
				go.transform.AttachTo(parent);
			List<Component> listed = new List<Component>();
			if (e.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement ce in components.EnumerateArray())
				{
					Type type = FindType(ce.GetProperty("type").GetString());
					// The file lists every component: one already there (the Transform, a RequireComponent) is used once.
					Component c = go._components.Find(x => x.GetType() == type && !listed.Contains(x)) ?? go.AddComponent(type);
					listed.Add(c);
					if (ce.TryGetProperty("fields", out JsonElement values))
						fields.Add((c, values));
				}
			}
			if (e.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
					Build(child, "GameObject", go.transform, fields);
			}
			return go;
		}

		// A component type of the game (global namespace), NGUI or the engine, by full or simple name.
		static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out Type found))
				return found;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
				if (found != null)
					break;
			}
			return _types[name] = found ?? throw new TypeLoadException("Prefab: no component type " + name);
		}

		// Sets a serialized field (public or [SerializeField]) or else a public settable property, by name.
		static void Set(object target, string name, Func<Type, object> value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, DECLARED);
				if (f != null && Object.IsSerialized(f))
				{
					f.SetValue(target, value(f.FieldType));
					return;
				}
			}
			PropertyInfo p = target.GetType().GetProperty(name) ?? throw new MissingMemberException(target.GetType().Name, name);
			p.SetValue(target, value(p.PropertyType));
		}

		static object Convert(JsonElement e, Type type, GameObject root)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.True:
				case JsonValueKind.False:
					return e.GetBoolean();
				case JsonValueKind.Number:
					return type == typeof(object) ? e.GetSingle() : System.Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
				case JsonValueKind.String:
					string s = e.GetString();
					if (type.IsEnum)
						return Enum.Parse(type, s);
					return typeof(Object).IsAssignableFrom(type) ? Reference(s, type, root) : s;
				case JsonValueKind.Array:
					if (type == typeof(Vector3))
						return new Vector3(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle());
					if (type == typeof(Vector2))
						return new Vector2(e[0].GetSingle(), e[1].GetSingle());
					if (type == typeof(Color))
						return new Color(e[0].GetSingle(), e[1].GetSingle(), e[2].GetSingle(), e[3].GetSingle());
					Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					IList list = type.IsArray ? Array.CreateInstance(element, e.GetArrayLength()) : (IList)Activator.CreateInstance(type);
					int i = 0;
					foreach (JsonElement item in e.EnumerateArray())
					{
						object value = Convert(item, element, root);
						if (type.IsArray)
							list[i++] = value;
						else
							list.Add(value);
					}
					return list;
				case JsonValueKind.Object:
					if (type.Name == "EventDelegate")
						return EventDelegate(e, type, root);
					object instance = New(type);
					foreach (JsonProperty p in e.EnumerateObject())
						Set(instance, p.Name, t => Convert(p.Value, t, root));
					return instance;
			}
			return null;
		}

		// "@path" loads another asset; else a path below the prefab root. A component-typed field gets that component.
		static Object Reference(string path, Type type, GameObject root)
		{
			Object found = path.StartsWith("@") ? Resources.Load(path.Substring(1))
				: path == "" || path == "." ? root : root.transform.Find(path)?.gameObject;
			return type.IsInstanceOfType(found) ? found : (found as GameObject)?.GetComponent(type);
		}

		// NGUI's EventDelegate, set through its members target (the script on the object that has the method),
		// methodName and parameter, so that only those names are relied on.
		static object EventDelegate(JsonElement e, Type type, GameObject root)
		{
			GameObject go = (GameObject)Reference(e.GetProperty("target").GetString(), typeof(GameObject), root);
			string method = e.GetProperty("method").GetString();
			MonoBehaviour target = (MonoBehaviour)go._components.Find(c => c is MonoBehaviour
				&& c.GetType().GetMember(method, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length > 0);
			object d = New(type);
			Set(d, "target", t => target);
			Set(d, "methodName", t => method);
			if (e.TryGetProperty("argument", out JsonElement argument))
				Set(d, "parameter", t => Convert(argument, t, root));
			return d;
		}

		// An instance made as a deserialiser makes one: by its parameterless constructor where it has one.
		internal static object New(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(type, true)
				: RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
