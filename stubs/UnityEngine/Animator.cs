// Stand-in for UnityEngine.Animator and AnimatorStateInfo (the Unity engine): the parameters the game sets and the state
// that the animator is in.
using System.Collections.Generic;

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
		internal readonly Dictionary<int, float> _parameters = new Dictionary<int, float>();
		internal AnimatorStateInfo _current;
		internal AnimatorStateInfo _next;
		internal bool _inTransition;

		public float speed { get; set; } = 1f;
		public int layerCount { get { return 1; } }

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

		internal float GetParameter(int id) { return _parameters.TryGetValue(id, out float v) ? v : 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return _current; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return _next; }
		public bool IsInTransition(int layerIndex) { return _inTransition; }
	}
}
