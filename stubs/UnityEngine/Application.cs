// Stand-in for UnityEngine.Application (the Unity engine): a player build, always playing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		// Set (not Unity API) to run as in the editor: the host's `facebook fake` lines and the tests do.
		public static bool isEditor { get; set; }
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

		// Not Unity API: the JavaScript functions of the web page that holds the player, by name (page stand-ins add them).
		public static readonly Dictionary<string, Action<object[]>> PageFunctions = new Dictionary<string, Action<object[]>>();

		// Calls a function of the page; one that the page does not have does nothing here (an error in the browser's console).
		public static void ExternalCall(string functionName, params object[] args)
		{
			Action<object[]> function;
			if (PageFunctions.TryGetValue(functionName, out function))
				function(args);
		}

		// Not Unity API: the player's SendMessage that the page's JavaScript calls, to the object at that path from the root
		// ("Parent/Child", or a root object's name).
		public static void SendMessageFromPage(string objectName, string methodName, string value)
		{
			foreach (GameObject go in Engine._objects.ToArray())
			{
				string path = go.name;
				for (Transform t = go.transform.parent; t != null; t = t.parent)
					path = t.name + "/" + path;
				if (path == objectName && go.activeInHierarchy)
				{
					go.SendMessage(methodName, value);
					return;
				}
			}
		}
	}
}
