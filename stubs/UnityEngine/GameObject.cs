// Stand-in for UnityEngine.GameObject (the Unity engine): components, activation and the lifecycle calls that follow it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroyOnLoad;
		internal readonly bool _template;
		Transform _transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		// A prefab template (Resources.Load) is never alive: not registered, never active; Instantiate clones it.
		internal GameObject(string name, bool template)
		{
			this.name = name;
			_template = template;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			if (!template)
				Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }

		public bool activeInHierarchy
		{
			get { return _activeSelf && !_destroyed && !_template && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			ActiveChanged(was);
		}

		// Wakes or sends to sleep the object's scripts when its activity in the hierarchy has changed from what it was.
		internal void ActiveChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (!was && now)
				Activate();
			else if (was && !now)
				Deactivate();
		}

		// Awake (first time) and OnEnable down the hierarchy that has just become active.
		internal void Activate()
		{
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb._destroyed)
					mb.OnBecameActive();
			}
			foreach (Transform child in _transform.ChildrenSnapshot())
			{
				if (child.gameObject._activeSelf)
					child.gameObject.Activate();
			}
		}

		internal void Deactivate()
		{
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && mb._awoken && mb.enabled && !mb._destroyed)
					mb.SendMessageInternal("OnDisable");
			}
			foreach (Transform child in _transform.ChildrenSnapshot())
			{
				if (child.gameObject._activeSelf)
					child.gameObject.Deactivate();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
			{
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy)
				mb.OnBecameActive();
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && c is T t)
					return t;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in _transform.ChildrenSnapshot())
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in _components)
			{
				if (!c._destroyed && c is T t)
					list.Add(t);
			}
			foreach (Transform child in _transform.ChildrenSnapshot())
				child.gameObject.CollectInChildren(list, includeInactive);
		}

		// Calls the method of that name which takes the value (or none, without one), on every script of this object (any
		// access), as Unity does.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in _components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb._destroyed)
					mb.CallMessage(methodName, value);
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine._objects)
			{
				if (go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}
	}
}
