// Stand-in for UnityEngine.Time (the Unity engine): game time advanced by the frame loop in Engine.
namespace UnityEngine
{
	public static class Time
	{
		static float _deltaTime;
		internal static bool _inFixedStep;

		// Scaled frame time; the fixed step inside FixedUpdate.
		public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		internal static float unscaledDeltaTime { get; private set; }

		internal static void BeginFrame(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			_deltaTime = frameTime * timeScale;
			time += _deltaTime;
			realtimeSinceStartup += frameTime;
		}

		internal static void Reset()
		{
			_deltaTime = 0f;
			_inFixedStep = false;
			fixedDeltaTime = 0.02f;
			time = 0f;
			realtimeSinceStartup = 0f;
			timeScale = 1f;
			frameCount = 0;
			unscaledDeltaTime = 0f;
		}
	}
}
