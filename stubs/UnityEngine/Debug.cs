// Stand-in for UnityEngine.Debug (the Unity engine): the log goes to standard output; lines are not drawn.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
		public static void LogError(object message) { Console.WriteLine("[error] " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
