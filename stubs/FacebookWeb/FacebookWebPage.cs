// Stand-in for the web page that holds the player: the Mirevex "AFB" JavaScript layer over Facebook's JavaScript SDK,
// with Facebook's test user (FacebookTestUser) in the browser. MirevexFacebook calls it by Application.ExternalCall
// (AfbFollowEvent, AfbRequestData, AfbRequestAction); it answers as the SDK's callbacks do, by the player's SendMessage
// to the named GameObject with a JSON string ({ requestID, dataID or actionID, success, data or error }), and sends
// the authStatusChanged event to its follower when the user signs in or out. It keeps its state (signed in or not,
// the access token, the posts on the wall, the likes) until it is loaded again.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class FacebookWebPage
{
	static bool _loggedIn;			// the test user is signed in and has granted the app
	static string _accessToken;
	static int _nextId;
	static readonly Dictionary<string, string[]> _followers = new Dictionary<string, string[]>();	// event: object, method
	static readonly List<string> _likes = new List<string>();

	// The posts the app has put on the test user's wall, and the app requests it has sent.
	public static readonly List<JsonData> Posts = new List<JsonData>();
	public static readonly List<JsonData> Requests = new List<JsonData>();

	// The page loads (again): nobody signed in, nothing done yet; its functions are there for the player to call.
	public static void Load()
	{
		_loggedIn = false;
		_accessToken = null;
		_followers.Clear();
		_likes.Clear();
		Posts.Clear();
		Requests.Clear();
		Application.PageFunctions["AfbFollowEvent"] = args => _followers[(string)args[0]] = new[] { (string)args[1], (string)args[2] };
		Application.PageFunctions["AfbRequestData"] = RequestData;
		Application.PageFunctions["AfbRequestAction"] = RequestAction;
	}

	// (requestID, dataID, args, object, method): the auth status; signed in, the user, the friends or a Graph API path.
	static void RequestData(object[] args)
	{
		string dataID = (string)args[1];
		JsonData data = dataID == "authStatus" ? AuthStatus() : !_loggedIn ? null : Graph(dataID == "userInfo" ? "/me" : dataID == "friends" ? "/me/friends" : dataID);
		JsonData response = Response(args, "dataID");
		if (data != null)
			response["data"] = data;
		else
			response["error"] = new JsonData(_loggedIn ? "Unknown path " + dataID : "Not logged in");
		Send((string)args[3], (string)args[4], response);
	}

	static JsonData Graph(string path)
	{
		if (path == "/me")
			return FacebookTestUser.Me();
		if (path == "/me/friends")
			return FacebookTestUser.Friends();
		for (int i = 0; i < FacebookTestUser.FRIENDS.GetLength(0); i++)
		{
			if (path == "/" + FacebookTestUser.FRIENDS[i, 0])
				return FacebookTestUser.Friend(i);
		}
		return null;
	}

	// (requestID, actionID, args, object, method): what the SDK's calls and dialogs do, the test user saying yes.
	static void RequestAction(object[] args)
	{
		JsonData actionArgs = args[2] == null ? null : JsonMapper.ToObject((string)args[2]);
		string action = (string)args[1];
		JsonData data = null;
		string error = null;
		if (action == "initialize")
			data = actionArgs;		// FB.init: the init args back
		else if (action == "login")
		{
			_loggedIn = true;
			_accessToken = "web-" + FacebookTestUser.ID + "-" + (++_nextId);
			Event("authStatusChanged", AuthStatus());
			data = AuthStatus();
		}
		else if (action == "logout")
		{
			if (_loggedIn)
			{
				_loggedIn = false;
				_accessToken = null;
				Event("authStatusChanged", AuthStatus());
			}
		}
		else if (!_loggedIn)
			error = "Not logged in";
		else if (action == "share" || action == "shareVictory")
		{
			// the feed dialog: posted on the wall
			actionArgs["id"] = new JsonData(FacebookTestUser.ID + "_" + (++_nextId));
			Posts.Add(actionArgs);
			data = new JsonData();
			data["post_id"] = actionArgs["id"];
		}
		else if (action == "invite")
		{
			// the app request dialog: sent to every friend
			JsonData to = new JsonData();
			to.SetJsonType(JsonType.Array);
			for (int i = 0; i < FacebookTestUser.FRIENDS.GetLength(0); i++)
				to.Add(FacebookTestUser.FRIENDS[i, 0]);
			data = new JsonData();
			data["request"] = new JsonData((++_nextId).ToString());
			data["to"] = to;
			Requests.Add(data);
		}
		else if (action == "like")
		{
			string url = (string)actionArgs["url"];
			data = new JsonData();
			data["alreadyLiked"] = new JsonData(_likes.Contains(url));
			if (!_likes.Contains(url))
				_likes.Add(url);
		}
		else
			error = "Unknown action " + action;
		JsonData response = Response(args, "actionID");
		response["success"] = new JsonData(error == null);
		if (data != null)
			response["data"] = data;
		if (error != null)
			response["error"] = new JsonData(error);
		Send((string)args[3], (string)args[4], response);
	}

	static JsonData AuthStatus()
	{
		JsonData status = new JsonData();
		status["isLoggedIn"] = new JsonData(_loggedIn);
		status["isAuthorized"] = new JsonData(_loggedIn);
		if (_loggedIn)
		{
			status["accessToken"] = new JsonData(_accessToken);
			status["userID"] = new JsonData(FacebookTestUser.ID);
		}
		return status;
	}

	static JsonData Response(object[] args, string idKey)
	{
		JsonData response = new JsonData();
		response["requestID"] = new JsonData((int)args[0]);
		response[idKey] = new JsonData((string)args[1]);
		return response;
	}

	static void Event(string eventID, JsonData eventData)
	{
		string[] follower;
		if (!_followers.TryGetValue(eventID, out follower))
			return;
		JsonData message = new JsonData();
		message["eventID"] = new JsonData(eventID);
		message["eventData"] = eventData;
		Send(follower[0], follower[1], message);
	}

	static void Send(string objectName, string method, JsonData message)
	{
		Application.SendMessageFromPage(objectName, method, message.ToJson());
	}
}
