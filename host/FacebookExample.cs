// An example of the Facebook glue at work, as nothing on a screen reaches Facebook: the host's `facebook` lines call the
// code as the game's Facebook caller would and print what comes back (MirevexFacebook logs its own answers too).
//   facebook web LINE       MirevexFacebook in the player, through the web page (stubs/FacebookWeb)
//   facebook fake LINE      MirevexFacebook as in the editor, answered from its fake data
//      LINE: login | logout | me | friends | share | invite | like | graph PATH
//   facebook prime31 login | logout | me | friends | share | invite      the Prime31 plugin (stubs/Prime31)
using System;
using LitJson;
using UnityEngine;

public static class FacebookExample
{
	static readonly string[] WEB_COMMANDS = { "login", "logout", "me", "friends", "share", "invite", "like", "graph" };
	static readonly string[] PRIME31_COMMANDS = { "login", "logout", "me", "friends", "share", "invite" };
	static readonly string[] PERMISSIONS = { "email", "user_friends" };
	static readonly IFacebookBackend _web = new FacebookBackend_Mirevex_Web();
	static readonly IFacebookBackend _prime31 = new FacebookBackend_Prime31();
	static bool _answered;
	static JsonData _answer;

	// Runs a `facebook ...` line, given as its words; false for a line that is not one.
	public static bool Run(string[] words)
	{
		if (words.Length < 3 || words[0] != "facebook")
			return false;
		bool prime31 = words[1] == "prime31";
		string command = words[2];
		if ((!prime31 && words[1] != "web" && words[1] != "fake") || Array.IndexOf(prime31 ? PRIME31_COMMANDS : WEB_COMMANDS, command) < 0
			|| (command == "graph" && words.Length < 4))
			return false;
		IFacebookBackend backend = prime31 ? _prime31 : _web;
		Application.isEditor = words[1] == "fake";
		try
		{
			if (!prime31 && MirevexFacebook._pInstance == null)
			{
				Make();
				_web.InitBackend();
				_web.InitFacebook(null);
				Wait(() => MirevexFacebook._pInstance._pIsInitialized);
			}
			_answered = false;
			_answer = null;
			switch (command)
			{
				case "login":
					backend.Login(PERMISSIONS, () => _answered = true);
					Wait(() => _answered);
					Console.WriteLine("logged in: " + backend._pIsLoggedIn + ", access token: " + backend._pAccessToken);
					break;
				case "logout":
					backend.Logout();
					Wait(() => !backend._pIsLoggedIn);
					Console.WriteLine("logged in: " + backend._pIsLoggedIn);
					break;
				case "me":
					backend.GetUserInfo(Answer);
					Print("me");
					break;
				case "friends":
					backend.GetFriends(Answer);
					Print("friends");
					break;
				case "share":
					// no answer comes back to the caller: the web page's (or the fake data's) is in MirevexFacebook's log
					backend.Share("LEGO Super Heroes", "Victory!", "My team won the fight.", "http://www.lego.com/superheroes", "http://www.lego.com/superheroes/share.png");
					Wait(() => false);
					break;
				case "invite":
					backend.Invite("Come and fight with my team!");
					Wait(() => false);
					break;
				case "like":
					MirevexFacebook._pInstance.Like(Answer);
					Print("like");
					break;
				case "graph":
					if (MirevexFacebook._pInstance.DoGraphQuery(words[3], Answer))
						Print("graph");
					else
						Console.WriteLine("graph: not authorised, or not a path");
					break;
			}
		}
		finally
		{
			Application.isEditor = false;
		}
		return true;
	}

	// What the first scene would hold for Facebook, in the web page that holds the player (loaded with it): the
	// MirevexFacebook object, kept across scenes, with the fake data that the editor's inspector would set on it.
	public static MirevexFacebook Make()
	{
		FacebookWebPage.Load();
		GameObject go = new GameObject("MirevexFacebook");
		GameObject.DontDestroyOnLoad(go);
		MirevexFacebook facebook = go.AddComponent<MirevexFacebook>();
		facebook._isUseFakeData = true;
		facebook._fakeRequestTime = 0.25f;
		facebook._fakeRequestTimeVar = 0.1f;
		facebook._fakeData = new[]
		{
			Fake("initialize", "{}"),
			Fake("authStatus", "{\"isLoggedIn\":true,\"isAuthorized\":true,\"accessToken\":\"fake-token\",\"userID\":\"" + FacebookTestUser.ID + "\"}"),
			Fake("userInfo", FacebookTestUser.Me().ToJson()),
			Fake("friends", FacebookTestUser.Friends().ToJson()),
			Fake("share", "{\"post_id\":\"" + FacebookTestUser.ID + "_1\"}"),
			Fake("invite", "{\"request\":\"1\",\"to\":[\"" + FacebookTestUser.FRIENDS[0, 0] + "\"]}"),
		};
		return facebook;
	}

	static MirevexFacebook.FakeData Fake(string id, string json)
	{
		return new MirevexFacebook.FakeData { _dataID = id, _data = new TextAsset(json) };
	}

	static void Answer(JsonData data)
	{
		_answer = data;
		_answered = true;
	}

	static void Print(string what)
	{
		Wait(() => _answered);
		Console.WriteLine(what + ": " + (_answer != null ? _answer.ToJson() : "no answer"));
	}

	// The editor's fake answers come after their request time: frames run until it is done (3 s at most). The page's
	// and the plugin's answers are in at once.
	static void Wait(Func<bool> done)
	{
		for (int i = 0; i < 180 && Application.isEditor && !done(); i++)
			Engine.Frame();
	}
}
