// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (the Unity engine): the script lifecycle, with the
// messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) found by name as Unity does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public Camera camera { get { return _gameObject.GetComponent<Camera>(); } }

		internal override string GetName() { return _gameObject != null ? _gameObject.name : base.GetName(); }
		internal override void SetName(string value) { if (_gameObject != null) _gameObject.name = value; else base.SetName(value); }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged() { }
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> _messageCache = new Dictionary<(Type, string, int), MethodInfo>();

		internal bool _awoken;
		internal bool _started;
		internal Action _fixedUpdate, _update, _lateUpdate;

		internal bool IsRunning { get { return !_destroyed && _awoken && enabled && _gameObject.activeInHierarchy; } }

		// The named message taking that many parameters, of this script's class or the nearest base that declares it,
		// whatever its access.
		internal static MethodInfo FindMessage(Type type, string message, int parameters = 0)
		{
			lock (_messageCache)
			{
				if (_messageCache.TryGetValue((type, message, parameters), out MethodInfo found))
					return found;
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == message && m.GetParameters().Length == parameters)
						{
							found = m;
							break;
						}
					}
				}
				return _messageCache[(type, message, parameters)] = found;
			}
		}

		internal Action MessageDelegate(string message)
		{
			MethodInfo mi = FindMessage(GetType(), message);
			return mi == null || mi.ReturnType != typeof(void) ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, mi);
		}

		// Calls the named method of this script (any access, declared here or in a base) that takes the argument, converted
		// to its parameter's type (or takes none, without one), as Unity's SendMessage does for each script.
		internal void CallMessage(string method, object arg)
		{
			MethodInfo m = FindMessage(GetType(), method, arg == null ? 0 : 1);
			if (m == null)
				return;
			Type parameter = arg == null ? null : m.GetParameters()[0].ParameterType;
			object[] args = arg == null ? null : new[] { parameter.IsInstanceOfType(arg) ? arg : Convert.ChangeType(arg, parameter, CultureInfo.InvariantCulture) };
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { Engine.ReportException(e.InnerException ?? e); }
		}

		internal void SendMessageInternal(string message)
		{
			CallMessage(message, null);
		}

		// Called when the script's GameObject is (or becomes) active in the hierarchy.
		internal void OnBecameActive()
		{
			if (!_awoken)
			{
				_awoken = true;
				_fixedUpdate = MessageDelegate("FixedUpdate");
				_update = MessageDelegate("Update");
				_lateUpdate = MessageDelegate("LateUpdate");
				Engine._behaviours.Add(this);
				SendMessageInternal("Awake");
			}
			if (enabled && !_destroyed && _gameObject.activeInHierarchy)
				SendMessageInternal("OnEnable");
		}

		internal override void OnEnabledChanged()
		{
			if (!_awoken || _destroyed || !_gameObject.activeInHierarchy)
				return;
			SendMessageInternal(enabled ? "OnEnable" : "OnDisable");
		}
	}
}
