// Stand-in for Prime31's Facebook plugin (the native Facebook SDK on iOS and Android), the members that
// FacebookBackend_Prime31 calls: the session that the device opens when the app signs in with permissions, as
// Facebook's test user (FacebookTestUser), and the plugin's Graph API calls for the user and the user's friends,
// answered to the completion handler as (error, result) (an error without a session); the dialogs (feed, app
// requests) it shows, kept in `dialogs`.
using System;
using System.Collections;
using System.Collections.Generic;

public class Facebook
{
	static Facebook _instance;

	public static Facebook instance { get { return _instance ?? (_instance = new Facebook()); } }

	// The session's access token; empty until the session is open.
	public string accessToken { get; private set; }

	Facebook()
	{
		accessToken = string.Empty;
	}

	// The dialogs shown, by method, with their parameters.
	public readonly List<KeyValuePair<string, IDictionary>> dialogs = new List<KeyValuePair<string, IDictionary>>();

	// Opens the session with these permissions: the device's user grants them.
	public void login(string[] permissions, Action<bool> completionHandler)
	{
		accessToken = "device-" + FacebookTestUser.ID;
		completionHandler(true);
	}

	public void showDialog(string method, IDictionary parameters)
	{
		dialogs.Add(new KeyValuePair<string, IDictionary>(method, parameters));
		string shown = "Prime31 dialog " + method + ":";
		foreach (DictionaryEntry entry in parameters)
			shown += " " + entry.Key + "=" + entry.Value;
		UnityEngine.Debug.Log(shown);
	}

	// GET /me
	public void getMe(Action<string, FacebookMeResult> completionHandler)
	{
		if (accessToken.Length == 0)
		{
			completionHandler("No session", null);
			return;
		}
		completionHandler(null, new FacebookMeResult { id = FacebookTestUser.ID, name = FacebookTestUser.NAME, first_name = FacebookTestUser.FIRST_NAME, last_name = FacebookTestUser.LAST_NAME, email = FacebookTestUser.EMAIL });
	}

	// GET /me/friends
	public void getFriends(Action<string, FacebookFriendsResult> completionHandler)
	{
		if (accessToken.Length == 0)
		{
			completionHandler("No session", null);
			return;
		}
		FacebookFriendsResult result = new FacebookFriendsResult { data = new List<FacebookFriend>() };
		for (int i = 0; i < FacebookTestUser.FRIENDS.GetLength(0); i++)
			result.data.Add(new FacebookFriend { id = FacebookTestUser.FRIENDS[i, 0] });
		completionHandler(null, result);
	}
}

public class FacebookMeResult
{
	public string id;
	public string name;
	public string first_name;
	public string last_name;
	public string email;
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data;
}

public class FacebookFriend
{
	public string id;
}
