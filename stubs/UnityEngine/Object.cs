// Stand-in for UnityEngine.Object (the Unity engine): names, destruction at the end of the frame, Unity's "destroyed equals null".
namespace UnityEngine
{
	public partial class Object
	{
		static int _nextInstanceId = 1;

		internal readonly int _instanceId = _nextInstanceId++;
		internal bool _destroyed;
		string _name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		public HideFlags hideFlags { get; set; }

		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		public static void Destroy(Object obj)
		{
			if (obj != null)
				Engine.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o._destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && _destroyed;
		}

		public override int GetHashCode()
		{
			return _instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
