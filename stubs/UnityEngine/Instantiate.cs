// Stand-in for UnityEngine.Object.Instantiate (the Unity engine): deep-clones a GameObject hierarchy as Unity does,
// copying the serialized fields (public or [SerializeField]; all the state of the engine's own components) and
// pointing references to objects inside the hierarchy at their clones. The clone then wakes up as a new object would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				return null;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject clone = CloneObject(source, map, pairs);
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = source.transform.position;
			clone.transform.localRotation = source.transform.rotation;
			foreach ((Component from, Component to) in pairs)
				CopyFields(from, to, map);
			if (clone.activeInHierarchy)
				clone.Activate();
			return original is Component ? map[original] : clone;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject clone = new GameObject(source.name);
			clone._activeSelf = source._activeSelf;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = clone;
				clone._components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in source.transform.ChildrenSnapshot())
			{
				GameObject childClone = CloneObject(child.gameObject, map, pairs);
				childClone.transform.AttachTo(clone.transform);
			}
			return clone;
		}

		static readonly Type[] ENGINE_BASES = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b)
				((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); Array.IndexOf(ENGINE_BASES, t) < 0; t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineType ? !f.IsInitOnly : IsSerialized(f))
						f.SetValue(to, CopyValue(f.GetValue(from), map, engineType));
				}
			}
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool engineType)
		{
			switch (value)
			{
				case null:
					return null;
				case Object o:
					return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _:
					return value;
				case Array array:
					Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (int i = 0; i < array.Length; i++)
						copy.SetValue(CopyValue(array.GetValue(i), map, engineType), i);
					return copy;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList listCopy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list)
						listCopy.Add(CopyValue(item, map, engineType));
					return listCopy;
			}
			Type type = value.GetType();
			if (type.IsValueType || (engineType && !(type.Assembly == typeof(Object).Assembly && type.IsDefined(typeof(SerializableAttribute), false))))
				return value;
			if (!type.IsDefined(typeof(SerializableAttribute), false))
				return null;
			object instance = Prefab.New(type);
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (IsSerialized(f))
					f.SetValue(instance, CopyValue(f.GetValue(value), map, false));
			}
			return instance;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object x, Object y) { return ReferenceEquals(x, y); }
			public int GetHashCode(Object obj) { return obj._instanceId; }
		}
	}
}
