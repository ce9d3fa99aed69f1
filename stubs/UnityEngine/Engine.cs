// Stand-in for the Unity player's frame loop (the Unity engine). Not Unity API: the host and the tests drive it.
// A frame advances game time by a fixed 1/60 s (no sleeping) and runs: pending Starts, FixedUpdate, Update,
// the animators, LateUpdate, then the destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FRAME_TIME = 1f / 60f;

		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Object> _toDestroy = new List<Object>();
		static float _fixedAccumulated;

		// Steps that the engine runs between Update and LateUpdate (the animators).
		internal static event Action _afterUpdate;

		// Every GameObject that is alive, in creation order.
		public static IEnumerable<GameObject> Objects { get { return _objects.ToArray(); } }

		internal static void Register(GameObject go) { _objects.Add(go); }

		internal static void ReportException(Exception e)
		{
			Debug.LogError(e.ToString());
		}

		public static void Frame()
		{
			Time.BeginFrame(FRAME_TIME);
			RunStarts();

			_fixedAccumulated += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && _fixedAccumulated >= Time.fixedDeltaTime - 1e-5f)
			{
				_fixedAccumulated -= Time.fixedDeltaTime;
				Time._inFixedStep = true;
				Call(b => b._fixedUpdate);
				Time._inFixedStep = false;
			}

			Call(b => b._update);
			try { _afterUpdate?.Invoke(); }
			catch (Exception e) { ReportException(e); }
			Call(b => b._lateUpdate);
			DestroyPending();
			Input.EndFrame();
		}

		// Runs frames for the given seconds of game time (at least one frame).
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FRAME_TIME));
			for (int i = 0; i < frames; i++)
				Frame();
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in _behaviours.ToArray())
				{
					if (b._started || !b.IsRunning)
						continue;
					b._started = true;
					any = true;
					b.SendMessageInternal("Start");
				}
			}
		}

		static void Call(Func<MonoBehaviour, Action> message)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				Action a = message(b);
				if (a == null || !b._started || !b.IsRunning)
					continue;
				try { a(); }
				catch (Exception e) { ReportException(e); }
			}
		}

		internal static void ScheduleDestroy(Object obj)
		{
			if (!_toDestroy.Contains(obj))
				_toDestroy.Add(obj);
		}

		static void DestroyPending()
		{
			while (_toDestroy.Count > 0)
			{
				Object[] pending = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (Object o in pending)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed)
				return;
			if (obj is GameObject go)
			{
				bool wasActive = go.activeInHierarchy;
				foreach (Transform child in go.transform.ChildrenSnapshot())
					DestroyNow(child.gameObject);
				foreach (Component c in go._components.ToArray())
					DestroyComponent(c, wasActive);
				go.transform.DetachFromParent();
				go._destroyed = true;
				_objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform)
					DestroyNow(c.gameObject);
				else
				{
					DestroyComponent(c, c.gameObject.activeInHierarchy);
					c.gameObject._components.Remove(c);
				}
			}
			else
				obj._destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb && mb._awoken)
			{
				if (active && mb.enabled)
					mb.SendMessageInternal("OnDisable");
				mb.SendMessageInternal("OnDestroy");
				_behaviours.Remove(mb);
			}
			c._destroyed = true;
		}

		// Destroys every object but those kept with DontDestroyOnLoad (loading a scene).
		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (go.transform.parent == null && !go._dontDestroyOnLoad)
					DestroyNow(go);
			}
		}

		// Back to a fresh start: every object destroyed, time, input and chance reset.
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (go.transform.parent == null)
					DestroyNow(go);
			}
			_toDestroy.Clear();
			_fixedAccumulated = 0f;
			Time.Reset();
			Input.Reset();
			Random.Reset();
		}
	}
}
