// Stand-in for UnityEngine.Application (the Unity engine): a player build, always playing.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
	}
}
