// Stand-in for UnityEngine.Application (the Unity engine): a player build, always playing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		// Not Unity API: scenes are not files here; the host registers, by scene name, code that makes a scene's objects.
		public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();

		// Destroys the scene's objects (but those kept with DontDestroyOnLoad) and makes the named scene's.
		public static void LoadLevel(string name)
		{
			Engine.DestroySceneObjects();
			Action build;
			if (SceneBuilders.TryGetValue(name, out build))
				build();
			else
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
		}
	}
}
