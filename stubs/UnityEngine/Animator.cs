// Stand-in for UnityEngine.Animator and AnimatorStateInfo (the Unity engine): the Animator runs the controller file that its
// prefab names in `controller` (Resources path of a JSON text asset), once a frame between Update and LateUpdate, on
// scaled game time x speed:
// { "parameters": { "Name": default (bool or number), ... },
//   "layers": [ { "name": "Base Layer",
//     "states": [ { "name": "Movement", "length": seconds, "loop": bool, "events": [ [normalizedTime, "Method", argument?] ] } ],
//     "transitions": [ { "from": "Any" | name | [names], "to": name, "when": [ "Bool", "!Bool", "Param == 2" ],
//                        "exitTime": normalizedTime?, "duration": seconds? } ] } ] }
// A state's full name (its nameHash) is "<layer>.<name>", or its name as written when that already names its sub-machine
// ("AttackChain.AttackChain01"). A layer starts in its first state. "from" names states, or the sub-machine they are in;
// "Any" is any state. Any-state transitions are tried first, then the state's own, in file order; conditions compare with
// == != > <; a transition never restarts the state playing and none starts while one runs (IsInTransition). Events fire
// as the state's normalized time passes theirs (each loop of a looping state), sent as Unity's SendMessage to the scripts
// on the Animator's GameObject. As Unity's, an Animator deactivated or disabled starts again from its default states.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int _nameHash;
		internal float _normalizedTime;
		internal float _length;

		public int nameHash { get { return _nameHash; } }
		public float normalizedTime { get { return _normalizedTime; } }
		public float length { get { return _length; } }
	}

	public class Animator : Behaviour
	{
		static readonly List<Animator> _animators = new List<Animator>();
		static readonly Dictionary<string, Controller> _controllers = new Dictionary<string, Controller>();

		// Resources path of the controller file.
		public string controller;

		readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();
		readonly List<Layer> _layers = new List<Layer>();

		public float speed { get; set; } = 1f;
		public int layerCount { get { return Layers.Count; } }

		static Animator() { Engine._afterUpdate += StepAll; }

		internal Animator() { _animators.Add(this); }

		// As Unity: a stable hash of the name.
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
					hash = (hash ^ c) * 16777619;
				return (int)hash;
			}
		}

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { _parameters[id] = value ? 1f : 0f; }
		public void SetFloat(int id, float value) { _parameters[id] = value; }
		public void SetInteger(int id, int value) { _parameters[id] = value; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer layer = LayerAt(layerIndex);
			return layer == null ? default(AnimatorStateInfo) : Info(layer._current, layer._time);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Layer layer = LayerAt(layerIndex);
			return layer?._next == null ? default(AnimatorStateInfo) : Info(layer._next, layer._nextTime);
		}

		public bool IsInTransition(int layerIndex) { return LayerAt(layerIndex)?._next != null; }

		#region Running

		static void StepAll()
		{
			foreach (Animator a in _animators.ToArray())
			{
				if (a._destroyed)
					_animators.Remove(a);
				else if (a.enabled && a.gameObject.activeInHierarchy)
					a.Step(Time.deltaTime * a.speed);
				else
					a._layers.Clear();
			}
		}

		void Step(float dt)
		{
			foreach (Layer layer in Layers)
			{
				layer._time = Play(layer._current, layer._time, dt);
				if (layer._next != null)
				{
					layer._nextTime = Play(layer._next, layer._nextTime, dt);
					layer._blendTime += dt;
					if (layer._blendTime >= layer._blendDuration)
					{
						layer._current = layer._next;
						layer._time = layer._nextTime;
						layer._next = null;
					}
					continue;
				}
				Transition t = FindTransition(layer);
				if (t == null)
					continue;
				if (t._duration > 0f)
				{
					layer._next = t._to;
					layer._nextTime = layer._blendTime = 0f;
					layer._blendDuration = t._duration;
				}
				else
				{
					layer._current = t._to;
					layer._time = 0f;
				}
			}
		}

		// Advances a state's time by dt, firing the events whose normalized time it passes.
		float Play(State state, float time, float dt)
		{
			float from = time / state._length, to = (time + dt) / state._length;
			for (int loop = (int)Math.Floor(from); loop <= (state._loop ? (int)Math.Floor(to) : 0); loop++)
			{
				foreach ((float at, string method, object argument) in state._events)
				{
					if (loop + at >= from && loop + at < to)
						gameObject.SendMessage(method, argument);
				}
			}
			return time + dt;
		}

		Transition FindTransition(Layer layer)
		{
			foreach (List<Transition> list in new[] { layer._def._fromAny, layer._current._transitions })
			{
				foreach (Transition t in list)
				{
					if (t._to != layer._current && (t._exitTime < 0f || layer._time / layer._current._length >= t._exitTime)
						&& t._conditions.TrueForAll(Holds))
						return t;
				}
			}
			return null;
		}

		bool Holds((int id, string op, float value) c)
		{
			float v = _parameters.TryGetValue(c.id, out float set) ? set : Load(controller)._defaults.TryGetValue(c.id, out float d) ? d : 0f;
			switch (c.op)
			{
				case "==": return v == c.value;
				case "!=": return v != c.value;
				case ">": return v > c.value;
				default: return v < c.value;
			}
		}

		// The layers playing, made at their default states when the animator (re)starts.
		List<Layer> Layers
		{
			get
			{
				if (_layers.Count == 0 && !string.IsNullOrEmpty(controller))
				{
					foreach (LayerDef def in Load(controller)._layers)
						_layers.Add(new Layer { _def = def, _current = def._states[0] });
				}
				return _layers;
			}
		}

		Layer LayerAt(int index) { return index < Layers.Count ? Layers[index] : null; }

		static AnimatorStateInfo Info(State state, float time)
		{
			return new AnimatorStateInfo { _nameHash = state._hash, _normalizedTime = time / state._length, _length = state._length };
		}

		#endregion

		#region Controller files

		sealed class Controller
		{
			internal readonly Dictionary<int, float> _defaults = new Dictionary<int, float>();
			internal readonly List<LayerDef> _layers = new List<LayerDef>();
		}

		sealed class LayerDef
		{
			internal readonly List<State> _states = new List<State>();
			internal readonly List<Transition> _fromAny = new List<Transition>();
		}

		sealed class State
		{
			internal string _name;
			internal int _hash;
			internal float _length = 1f;
			internal bool _loop;
			internal readonly List<(float, string, object)> _events = new List<(float, string, object)>();
			internal readonly List<Transition> _transitions = new List<Transition>();
		}

		sealed class Transition
		{
			internal State _to;
			internal readonly List<(int, string, float)> _conditions = new List<(int, string, float)>();
			internal float _exitTime = -1f;
			internal float _duration;
		}

		sealed class Layer
		{
			internal LayerDef _def;
			internal State _current, _next;
			internal float _time, _nextTime, _blendTime, _blendDuration;
		}

		static Controller Load(string path)
		{
			if (_controllers.TryGetValue(path, out Controller found))
				return found;
			TextAsset asset = Resources.Load(path) as TextAsset ?? throw new FileNotFoundException("Animator: no controller " + path);
			Controller loaded = new Controller();
			using (JsonDocument doc = JsonDocument.Parse(asset.text))
			{
				foreach (JsonProperty p in doc.RootElement.GetProperty("parameters").EnumerateObject())
					loaded._defaults[StringToHash(p.Name)] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetSingle() : p.Value.GetBoolean() ? 1f : 0f;
				foreach (JsonElement l in doc.RootElement.GetProperty("layers").EnumerateArray())
					loaded._layers.Add(LoadLayer(l));
			}
			return _controllers[path] = loaded;
		}

		static LayerDef LoadLayer(JsonElement l)
		{
			LayerDef layer = new LayerDef();
			foreach (JsonElement s in l.GetProperty("states").EnumerateArray())
			{
				State state = new State { _name = s.GetProperty("name").GetString() };
				state._hash = StringToHash(state._name.Contains('.') ? state._name : l.GetProperty("name").GetString() + "." + state._name);
				if (s.TryGetProperty("length", out JsonElement length))
					state._length = length.GetSingle();
				state._loop = s.TryGetProperty("loop", out JsonElement loop) && loop.GetBoolean();
				if (s.TryGetProperty("events", out JsonElement events))
				{
					foreach (JsonElement e in events.EnumerateArray())
					{
						object argument = e.GetArrayLength() < 3 ? null : e[2].ValueKind == JsonValueKind.String ? e[2].GetString() : (object)e[2].GetSingle();
						state._events.Add((e[0].GetSingle(), e[1].GetString(), argument));
					}
				}
				layer._states.Add(state);
			}
			foreach (JsonElement t in l.GetProperty("transitions").EnumerateArray())
			{
				string to = t.GetProperty("to").GetString();
				Transition transition = new Transition { _to = layer._states.Find(s => s._name == to) ?? throw new KeyNotFoundException("Animator: no state " + to) };
				if (t.TryGetProperty("when", out JsonElement when))
				{
					foreach (JsonElement c in when.EnumerateArray())
					{
						// "Bool", "!Bool" or "Param op value"
						string[] words = c.GetString().Split(' ');
						transition._conditions.Add(words.Length == 3 ? (StringToHash(words[0]), words[1], float.Parse(words[2], CultureInfo.InvariantCulture))
							: words[0].StartsWith("!") ? (StringToHash(words[0].Substring(1)), "==", 0f) : (StringToHash(words[0]), "!=", 0f));
					}
				}
				if (t.TryGetProperty("exitTime", out JsonElement exitTime))
					transition._exitTime = exitTime.GetSingle();
				if (t.TryGetProperty("duration", out JsonElement duration))
					transition._duration = duration.GetSingle();
				JsonElement from = t.GetProperty("from");
				List<string> froms = new List<string>();
				if (from.ValueKind == JsonValueKind.Array)
				{
					foreach (JsonElement f in from.EnumerateArray())
						froms.Add(f.GetString());
				}
				else
					froms.Add(from.GetString());
				if (froms.Contains("Any"))
					layer._fromAny.Add(transition);
				foreach (State s in layer._states)
				{
					if (froms.Exists(f => s._name == f || s._name.StartsWith(f + ".")))
						s._transitions.Add(transition);
				}
			}
			return layer;
		}

		#endregion
	}
}
