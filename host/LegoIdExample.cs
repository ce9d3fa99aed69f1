// LEGO ID on host command lines (nothing on a screen reaches it):
//   legoid register NAME PASS    open the register window and send a name and password in it
//   legoid login NAME PASS       the same in the log-in window
//   legoid user | texts | session | logout
//   legoid get URL               a GET request (the service's own: http://legoid.local/user)
// Each calls LEGOIDFacade as LEGOIDCallbackHandlerExample's caller would, runs a frame for the answers and prints what
// the example handler wrote to its debug log as "[legoid] ..." lines.
using System;
using UnityEngine;

public static class LegoIdExample
{
	static readonly string[] COMMANDS = { "register", "login", "user", "texts", "session", "get", "logout" };
	static LEGOIDCallbackHandlerExample _handler;

	// False for lines that are not a legoid command.
	public static bool Run(string[] words)
	{
		if (words.Length < 2 || words[0] != "legoid" || Array.IndexOf(COMMANDS, words[1]) < 0)
			return false;
		int seen = _handler ? _handler.debugger._pLines.Count : 0;
		if (!_handler)
			Begin();
		LEGOIDFacade id = LEGOIDFacade.Instance;
		switch (words[1])
		{
			case "register":
				id.SignUp();
				Engine.Frame();
				LEGOIDService.EnterDetails(words[2], words[3]);
				break;
			case "login":
				id.LogIn();
				Engine.Frame();
				LEGOIDService.EnterDetails(words[2], words[3]);
				break;
			case "user":
				id.GetCurrentUser();
				break;
			case "texts":
				id.GetTexts();
				break;
			case "session":
				id.GetSessionID();
				break;
			case "get":
				id.GetRequest(words[2], "application/json");
				break;
			case "logout":
				id.LogOutUser();
				break;
		}
		Engine.Frame();
		for (int i = seen; i < _handler.debugger._pLines.Count; i++)
			Console.WriteLine("[legoid] " + _handler.debugger._pLines[i]);
		return true;
	}

	// The sign-in object as a scene would hold it: the example handler with its debug log, kept across scenes.
	static void Begin()
	{
		GameObject go = new GameObject("LEGOID");
		UnityEngine.Object.DontDestroyOnLoad(go);
		ScreenDebug debugger = go.AddComponent<ScreenDebug>();
		_handler = go.AddComponent<LEGOIDCallbackHandlerExample>();
		_handler.debugger = debugger;
		Engine.Frame();
	}
}
