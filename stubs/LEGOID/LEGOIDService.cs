// Stand-in for the LEGO ID native plug-in and the LEGO ID service behind it (the LEGO ID SDK), without a network: a fake
// account store (register adds a user, log in checks the password, a session id while logged in, log out), the log-in,
// register and generic web views as windows that the user fills in (EnterDetails), and web requests answered by the
// service's own endpoints: GET URL + "user" (the logged-in user), POST URL + "echo" (what was posted). As the plug-in
// does, it answers by method name on the callback GameObject (UnitySendMessage, one string each): each call is served
// on the main thread in the next frame, and a call not yet served can be canceled.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class LEGOIDService
{
	public const string URL = "http://legoid.local/";
	const string NO_NETWORK = "No network connection";
	const string NO_USER = "No user logged in";
	const string TEXTS = "{\"HeaderTexts\":{\"LoginText\":\"Log in\",\"LogoutText\":\"Log out\"}}";

	// The answers, in the order of the method names given to SetUpCallbackParameters (LEGOIDCallbackHandler.methodName).
	enum Answer
	{
		LogInUpdate, LoginFailed, LogInCanceled, RegisterComplete, RegisterFailed, RegisterCanceled,
		LogInStared, LogInFinishLoad, RegisterStarted, RegisterFinishLoad,
		SetupUpEndpointComplete, SetUpEndpointFailed, SetUpEndpointCanceled,
		LoggedOut, LogOutFailed, LogOutCanceled, CurrentUser, CurrentUserFailed, CurrentUserCanceled,
		GetRequestUpdate, GetRequestFailed, GetProgressUpdate, GetRequestCanceled,
		PostRequestUpdate, PostRequestFailed, PostProgressUpdate, PostRequestCanceled,
		PostFileRequestUpdate, PostFileRequestFailed, PostFileProgressUpdate, PostFileRequestCanceled,
		GenericPostRequestUpdate, GenericPostProgressUpdate, GenericPostRequestFailed, GenericPostRequestCanceled,
		GenericViewLoadStarted, GenericViewLoadComplete, GenericViewError, GenericViewClosed,
		GetTextsUpdate, GetTextsFailed, SessionIDUpdate, NoSessionID, CancelAllRequests
	}

	enum Window { None, LogIn, Register, Generic }

	static string _callbackObject;
	static string[] _callbackMethods;
	static readonly Dictionary<string, string> _users = new Dictionary<string, string>();	// name: password
	static string _user;	// logged in, else null
	static string _sessionId;
	static int _sessions;
	static Window _window;
	// Calls not yet served, each under the answer that reports its cancel (else its own answer).
	static readonly List<KeyValuePair<Answer, Action>> _pending = new List<KeyValuePair<Answer, Action>>();

	static LEGOIDService()
	{
		Engine._afterUpdate += Serve;
	}

	public static void SetUpCallbackParameters(string callbackObjectName, string[] callbackMethods)
	{
		_callbackObject = callbackObjectName;
		_callbackMethods = callbackMethods;
	}

	// The endpoints come from the configurator at that address: the service's own ("" for the default) or none.
	public static void SetUpEndpoint(string endpointConfigurator)
	{
		Later(Answer.SetUpEndpointCanceled, () =>
		{
			if (string.IsNullOrEmpty(endpointConfigurator) || endpointConfigurator.StartsWith(URL))
				Send(Answer.SetupUpEndpointComplete, "");
			else
				Send(Answer.SetUpEndpointFailed, NO_NETWORK);
		});
	}

	#region Windows

	public static void LogIn()
	{
		OpenWindow(Window.LogIn, Answer.LogInCanceled, Answer.LogInStared, Answer.LogInFinishLoad);
	}

	public static void SignUp()
	{
		OpenWindow(Window.Register, Answer.RegisterCanceled, Answer.RegisterStarted, Answer.RegisterFinishLoad);
	}

	static void OpenWindow(Window window, Answer canceled, Answer started, Answer loaded)
	{
		_window = window;
		Later(canceled, () =>
		{
			Send(started, "");
			Send(loaded, "");
		});
	}

	// What the user types into the open log-in or register window and sends.
	public static void EnterDetails(string userName, string password)
	{
		if (_window == Window.LogIn)
		{
			Later(Answer.LogInCanceled, () =>
			{
				string known;
				if (_users.TryGetValue(userName, out known) && known == password)
				{
					_user = userName;
					_sessionId = "SSID" + ++_sessions;
					Send(Answer.LogInUpdate, UserJson(true));
				}
				else
					Send(Answer.LoginFailed, "Wrong user name or password");
			});
		}
		else if (_window == Window.Register)
		{
			Later(Answer.RegisterCanceled, () =>
			{
				if (_users.ContainsKey(userName))
					Send(Answer.RegisterFailed, "User name already taken");
				else
				{
					_users[userName] = password;
					Send(Answer.RegisterComplete, "");
				}
			});
		}
	}

	public static void LoadGenericWebPage(string url)
	{
		_window = Window.Generic;
		Later(Answer.GenericViewLoadStarted, () =>
		{
			Send(Answer.GenericViewLoadStarted, "");
			if (url.StartsWith(URL))
				Send(Answer.GenericViewLoadComplete, "");
			else
				Send(Answer.GenericViewError, NO_NETWORK);
		});
	}

	public static void CloseNativeWindow()
	{
		if (_window == Window.Generic)
			SendLater(Answer.GenericViewClosed, "");
		_window = Window.None;
	}

	public static void CancelShowLoginWebView() { CancelWindow(Window.LogIn, Answer.LogInCanceled); }

	public static void CancelShowRegisterWebView() { CancelWindow(Window.Register, Answer.RegisterCanceled); }

	static void CancelWindow(Window window, Answer canceled)
	{
		if (_window != window)
			return;
		_window = Window.None;
		_pending.RemoveAll(p => p.Key == canceled);
		SendLater(canceled, "Canceled");
	}

	#endregion

	#region Account

	public static void LogOutUser()
	{
		Later(Answer.LogOutCanceled, () =>
		{
			if (_user == null)
			{
				Send(Answer.LogOutFailed, NO_USER);
				return;
			}
			string json = UserJson(false);
			DeleteLEGOCookies();
			Send(Answer.LoggedOut, json);
		});
	}

	public static void GetCurrentUser()
	{
		Later(Answer.CurrentUserCanceled, () =>
		{
			if (_user != null)
				Send(Answer.CurrentUser, UserJson(true));
			else
				Send(Answer.CurrentUserFailed, NO_USER);
		});
	}

	public static void GetSessionID()
	{
		Later(Answer.SessionIDUpdate, () =>
		{
			if (_sessionId != null)
				Send(Answer.SessionIDUpdate, _sessionId);
			else
				Send(Answer.NoSessionID, "");
		});
	}

	public static void GetTexts()
	{
		SendLater(Answer.GetTextsUpdate, TEXTS);
	}

	// The log-in is kept in the service's cookies.
	public static void DeleteLEGOCookies()
	{
		_user = null;
		_sessionId = null;
	}

	static string UserJson(bool authenticated)
	{
		return JsonSerializer.Serialize(new { Data = new { UserName = _user, Authenticated = authenticated } });
	}

	#endregion

	#region Web requests

	// Each kind's answers: update, failed, progress, canceled.
	static readonly Answer[] GET =
		{ Answer.GetRequestUpdate, Answer.GetRequestFailed, Answer.GetProgressUpdate, Answer.GetRequestCanceled };
	static readonly Answer[] POST =
		{ Answer.PostRequestUpdate, Answer.PostRequestFailed, Answer.PostProgressUpdate, Answer.PostRequestCanceled };
	static readonly Answer[] POST_FILE = { Answer.PostFileRequestUpdate, Answer.PostFileRequestFailed,
		Answer.PostFileProgressUpdate, Answer.PostFileRequestCanceled };
	static readonly Answer[] GENERIC_POST = { Answer.GenericPostRequestUpdate, Answer.GenericPostRequestFailed,
		Answer.GenericPostProgressUpdate, Answer.GenericPostRequestCanceled };

	public static void GetRequest(string url)
	{
		Request(GET, url, "GET", null);
	}

	public static void PostRequest(string url, string[] keys, string[] values)
	{
		Request(POST, url, "POST", Form(keys, values));
	}

	// Each file is posted as a field under its name.
	public static void PostFileRequest(string url, string[] keys, string[] values, string[] fileNames, string[] fileData)
	{
		Dictionary<string, string> form = Form(keys, values);
		for (int i = 0; i < fileNames.Length; i++)
			form[fileNames[i]] = fileData[i];
		Request(POST_FILE, url, "POST", form);
	}

	public static void GenericPostRequest(string url, byte[] data, string contentType)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		form["ContentType"] = contentType;
		form["Body"] = Encoding.UTF8.GetString(data);
		Request(GENERIC_POST, url, "POST", form);
	}

	static Dictionary<string, string> Form(string[] keys, string[] values)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		for (int i = 0; i < keys.Length; i++)
			form[keys[i]] = values[i];
		return form;
	}

	// The service's own endpoints answer; any other address finds no network.
	static void Request(Answer[] answers, string url, string method, Dictionary<string, string> form)
	{
		Later(answers[3], () =>
		{
			string route = url.StartsWith(URL) ? method + " " + url.Substring(URL.Length) : null;
			string response = null, error = null;
			if (route == null)
				error = NO_NETWORK;
			else if (route == "GET user")
			{
				if (_user != null)
					response = UserJson(true);
				else
					error = NO_USER;
			}
			else if (route == "POST echo")
				response = JsonSerializer.Serialize(new { Data = form });
			else
				error = "404 Not Found";

			if (error != null)
				Send(answers[1], error);
			else
			{
				Send(answers[2], "1");
				Send(answers[0], response);
			}
		});
	}

	#endregion

	#region Cancels

	public static void CancelGetRequest() { Cancel(Answer.GetRequestCanceled); }

	public static void CancelPostRequest() { Cancel(Answer.PostRequestCanceled); }

	public static void CancelPostFilesRequest() { Cancel(Answer.PostFileRequestCanceled); }

	public static void CancelGenericPostRequest() { Cancel(Answer.GenericPostRequestCanceled); }

	public static void CancelSetupEndpointConfigurator() { Cancel(Answer.SetUpEndpointCanceled); }

	public static void CancelCurrentUserRequest() { Cancel(Answer.CurrentUserCanceled); }

	public static void CancelLogout() { Cancel(Answer.LogOutCanceled); }

	// Drops the calls of that kind not yet served, and says so.
	static void Cancel(Answer canceled)
	{
		if (_pending.RemoveAll(p => p.Key == canceled) > 0)
			SendLater(canceled, "Canceled");
	}

	public static void CancelAllRequests()
	{
		_pending.Clear();
		SendLater(Answer.CancelAllRequests, "Canceled");
	}

	#endregion

	#region Answers

	static void Later(Answer job, Action call)
	{
		_pending.Add(new KeyValuePair<Answer, Action>(job, call));
	}

	static void SendLater(Answer answer, string message)
	{
		Later(answer, () => Send(answer, message));
	}

	// Serves the calls made since the last frame (the engine runs it between Update and LateUpdate).
	static void Serve()
	{
		KeyValuePair<Answer, Action>[] due = _pending.ToArray();
		_pending.Clear();
		foreach (KeyValuePair<Answer, Action> call in due)
			call.Value();
	}

	// As UnitySendMessage: the method of that name taking a string, on each script of the (active) callback object.
	static void Send(Answer answer, string message)
	{
		GameObject target = _callbackMethods != null ? GameObject.Find(_callbackObject) : null;
		if (target == null)
			return;
		target.SendMessage(_callbackMethods[(int)answer], message);
	}

	#endregion
}
