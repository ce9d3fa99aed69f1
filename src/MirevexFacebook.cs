using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;

#if UNITY_ANALYTICS
using UnityEngine.Analytics;
#endif

/// <summary>
/// "Mirevex_Facebook" facebook backend
/// Joins JS interface to IFacebookBackend
/// </summary>
public class MirevexFacebook : MonoBehaviour
{
    /// <summary>
    /// Fake data to test connection to webpage
    /// </summary>
    [Serializable]
    public class FakeData
    {
        /// <summary>
        /// ID to get fake data
        /// </summary>
        public string _dataID;

        /// <summary>
        /// Data
        /// </summary>
        public TextAsset _data;
    }

    /// <summary>
    /// A fake request
    /// </summary>
    private class FakeRequest
    {
        /// <summary>
        /// The request ID
        /// </summary>
        public int _requestID;

        /// <summary>
        /// The action/data ID
        /// </summary>
        public string _actionDataID;

        /// <summary>
        /// Whether this is an action
        /// </summary>
        public bool _isAction;

        /// <summary>
        /// How long until response
        /// </summary>
        public float _timer;

        /// <summary>
        /// The fake response
        /// </summary>
        public JsonData _responseData;


        public FakeRequest(int requestID, string actionDataID, bool isAction, TextAsset data, float time)
        {
            _requestID = requestID;
            _actionDataID = actionDataID;
            _isAction = isAction;
            _timer = time;
            _responseData = new JsonData();
            _responseData["requestID"] = new JsonData(_requestID);
            if(isAction)
            {
                _responseData["actionID"] = new JsonData(_actionDataID);
                _responseData["success"] = new JsonData(true);
            }
            else
            {
                _responseData["dataID"] = new JsonData(_actionDataID);
            }
            if(data != null)
            {
                _responseData["data"] = Extensions.LoadJson(data.text);
            }
            _responseData["fake"] = new JsonData(true);
        }
    }


    /// <summary>
    /// Singleton instance
    /// </summary>
    private static MirevexFacebook _instance;

    /// <summary>
    /// Whether initialization has finished
    /// </summary>
    private bool _isInitialized;

    /// <summary>
    /// The next request ID
    /// </summary>
    private int _nextRequestID;

    /// <summary>
    /// Callbacks per request ID
    /// </summary>
    private Dictionary<int, Action<JsonData>> _requestCallbacks;


    /// <summary>
    /// The current authorization status
    /// </summary>
    private JsonData _authStatus;

    /// <summary>
    /// Whether the user is logged into facebook
    /// </summary>
    private bool _isLoggedIn = false;

    /// <summary>
    /// Whether the application is authorized
    /// </summary>
    private bool _isAuthorized = false;

    /// <summary>
    /// The user's access token
    /// </summary>
    private string _accessToken;

    /// <summary>
    /// The user's ID
    /// </summary>
    private string _userId;

    /// <summary>
    /// The user's info
    /// </summary>
    private JsonData _userInfo;

    /// <summary>
    /// The user's friends list
    /// </summary>
    private HashSet<string> _friendsList;


#region Developer-only c# debug functions
    /// <summary>
    /// Fake data to test connection to webpage
    /// </summary>
    public FakeData[] _fakeData;


    /// <summary>
    /// Whether to enable fake data. Only works in the UnityEditor
    /// </summary>
    public bool _isUseFakeData;

    /// <summary>
    /// Fake request time
    /// </summary>
    public float _fakeRequestTime;

    /// <summary>
    /// Fake request time variance
    /// </summary>
    public float _fakeRequestTimeVar;

    /// <summary>
    /// Fake requests list
    /// </summary>
    private Queue<FakeRequest> _fakeRequests;

    /// <summary>
    /// Full name of this game object, used as target for JS callbacks
    /// </summary>
    private string _thisFullName;


    /// <summary>
    /// A lower level version of _pIsLoggedIn
    /// </summary>
    /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
    public bool _pIsInitialized { get { return _isInitialized; } }
    #endregion


#region Properties
    /// <summary>
    /// Get the singleton instance
    /// </summary>
    public static MirevexFacebook _pInstance
    {
        get { return _instance; }
    }
    #endregion


    #region Unity functions
    private void Awake()
    {
        _requestCallbacks = new Dictionary<int, Action<JsonData>>();
        _fakeRequests = new Queue<FakeRequest>();

        _thisFullName = (transform.parent == null) ? name : gameObject.GetFullName('/');
    }


    /// <summary>
    /// Enable the behaviour
    /// </summary>
    private void OnEnable()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }


    /// <summary>
    /// Disable the behaviour
    /// </summary>
    private void OnDisable()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }


    /// <summary>
    /// Called once per frame
    /// </summary>
    private void Update()
    {
        UpdateFakeRequests(Time.deltaTime);
    }
    #endregion


    #region Initialization
    /// <summary>
    /// Initialize the facebook instance
    /// </summary>
    /// <param name="initArgs">Init arguments</param>
    public void Initialize(JsonData initArgs, Action<JsonData> onReturnInitArgs)
    {
		MirevexFacebookLogger.Log("Initializing");

        // set facebook login status change callback
		Application.ExternalCall("AfbFollowEvent", "authStatusChanged", _thisFullName, "AuthStatusChangedCallback");

        if(initArgs == null)
        {
            initArgs = new JsonData();
            initArgs.SetJsonType(JsonType.Object);
        }

        RequestAction("initialize", initArgs.ToJson(false,false),
            delegate(JsonData responseData)
            {
                if(responseData != null && responseData.IsObject)
                {
                    var successData = responseData.TryGet("success");
                    if(successData != null && successData.IsBoolean && (bool)successData)
                    {
                        // equal to returned init args
                        initArgs = responseData.TryGet("data");
                        if(initArgs != null)
                        {
                            if(onReturnInitArgs != null)
                            {
                                onReturnInitArgs(initArgs);
                            }
                        }
                        else
                        {
						    MirevexFacebookLogger.LogWarning("initialize did not return initArgs");
                        }

					    // first thing we need to do is refresh auth status
					    RefreshAuthStatus(
						    delegate
						    {
							    if(_isLoggedIn && _isAuthorized)
							    {
								    RefreshUserData(
									    delegate
									    {
											// all done
										    _isInitialized = true;
									    }
								    );
							    }
							    else
							    {
								    // all done
								    _isInitialized = true;
							    }
						    }
					    );
                    }
                }
            }
        );
    }
    #endregion


    #region Request
    /// <summary>
    /// Request data
    /// </summary>
    /// <param name="dataID">Data ID</param>
    /// <param name="dataArgs">JSON arguments as string</param>
    /// <param name="callback">Callback for response data</param>
    private void RequestData(string dataID, string dataArgs, Action<JsonData> callback)
    {
        int requestID = _newRequestID;

        if(callback != null)
        {
            AddRequestCallback(requestID, callback);
        }

        if(Application.isEditor)
        {
            if(_isUseFakeData == true)
            {
                DoFakeRequest(requestID, dataID, false);
            }
        }
        else
        {
			Application.ExternalCall("AfbRequestData", requestID, dataID, dataArgs, _thisFullName, "DataCallback");
        }
    }


    /// <summary>
    /// Receive response as JSON-formatted string
    /// </summary>
    /// <param name="response">Response</param>
    private void DataCallback(string response)
    {
		MirevexFacebookLogger.Log("data response:"+response);

        JsonData jsonResponse = Extensions.LoadJson(response);

        if(jsonResponse != null)
        {
            // look for a request ID
            JsonData requestIDData = jsonResponse.TryGet("requestID");
            if(requestIDData != null)
            {
                int requestID = (int)requestIDData;

                // should invoke the callback for specified request ID
                DoRequestCallback(requestID, jsonResponse);
            }
            else
            {
                MirevexFacebookLogger.LogWarning("Missing request ID");
            }
        }
        else
        {
            MirevexFacebookLogger.LogWarning("Failed to parse response");
        }
    }


    /// <summary>
    /// Request an action
    /// </summary>
    /// <param name="actionID">Action ID</param>
    /// <param name="actionArgs">JSON arguments as string</param>
    /// <param name="callback">Callback for response data</param>
    private void RequestAction(string actionID, string actionArgs, Action<JsonData> callback)
    {
        int requestID = _newRequestID;

        if(callback != null)
        {
            AddRequestCallback(requestID, callback);
        }

        if(Application.isEditor)
        {
            if(_isUseFakeData == true)
            {
                DoFakeRequest(requestID, actionID, true);
            }
        }
        else
        {
			Application.ExternalCall("AfbRequestAction", requestID, actionID, actionArgs, _thisFullName, "ActionCallback");
		}
    }


    /// <summary>
    /// Receive response as JSON-formatted string
    /// </summary>
    /// <param name="response">Response</param>
    private void ActionCallback(string response)
    {
		MirevexFacebookLogger.Log("action response:"+response);

        JsonData jsonResponse = Extensions.LoadJson(response);

        if(jsonResponse != null)
        {
            // look for a request ID
            JsonData requestIDData = jsonResponse.TryGet("requestID");
            if(requestIDData != null)
            {
                int requestID = (int)requestIDData;

                // should invoke the callback for specified request ID
                DoRequestCallback(requestID, jsonResponse);
            }
            else
            {
                MirevexFacebookLogger.LogWarning("Missing request ID");
            }
        }
        else
        {
            MirevexFacebookLogger.LogWarning("Failed to parse response");
        }
    }


    /// <summary>
    /// Add a request callback
    /// </summary>
    /// <param name="requestID">Request ID</param>
    /// <param name="callback">Callback</param>
    private void AddRequestCallback(int requestID, Action<JsonData> callback)
    {
        if(_requestCallbacks != null)
        {
            _requestCallbacks[requestID] = callback;
        }
    }

    /// <summary>
    /// Remove a request
    /// </summary>
    /// <param name="requestID">Request ID</param>
    private void RemoveRequestCallback(int requestID)
    {
        if(_requestCallbacks != null && _requestCallbacks.ContainsKey(requestID) == true)
        {
            _requestCallbacks.Remove(requestID);
        }
    }

    /// <summary>
    /// Do a request callback
    /// </summary>
    /// <param name="requestID">Request ID</param>
    /// <param name="callbackData">Callback data</param>
    private void DoRequestCallback(int requestID, JsonData callbackData)
    {
        if(_requestCallbacks != null && _requestCallbacks.ContainsKey(requestID) == true)
        {
            if(_requestCallbacks[requestID] != null)
            {
                _requestCallbacks[requestID](callbackData);
            }
            _requestCallbacks.Remove(requestID);
        }
    }


    private void DoFakeRequest(int requestID, string actionDataID, bool isAction)
    {
        if(_fakeRequests != null)
        {
            TextAsset data = null;
            if(_fakeData != null)
            {
                FakeData match = System.Array.Find(_fakeData, (d) => d._dataID == actionDataID);
                if(match != null)
                {
                    data = match._data;
                }
                else
                {
                    Debug.LogWarning("No fake data found for request ["+actionDataID+"]");
                }
            }
            _fakeRequests.Enqueue(new FakeRequest(requestID, actionDataID, isAction, data, _randomFakeRequestTime));
        }
    }


    /// <summary>
    /// Fake request time
    /// </summary>
    private float _randomFakeRequestTime
    {
        get { return UnityEngine.Random.Range(_fakeRequestTime-_fakeRequestTimeVar, _fakeRequestTime+_fakeRequestTimeVar); }
    }


    private void UpdateFakeRequests(float dt)
    {
        if(_fakeRequests.Count > 0)
        {
            FakeRequest req = _fakeRequests.Peek();
            req._timer -= dt;
            if(req._timer <= 0)
            {
                _fakeRequests.Dequeue();
                if(req._isAction)
                {
                    ActionCallback(req._responseData.ToJson(false,false));
                }
                else
                {
                    DataCallback(req._responseData.ToJson(false,false));
                }
            }
        }
    }


    /// <summary>
    /// New request ID
    /// </summary>
    private int _newRequestID
    {
        get { return _nextRequestID++; }
    }
    #endregion


    /// <summary>
    /// Login to Facebook
    /// </summary>
    /// <param name="extPerms">Extended permissions</param>
    /// <param name="callback">Post-login callback</param>
    public void Login(string[] extPerms, Action callback)
    {
        RefreshAuthStatus(
            delegate()
            {
                // if not logged in or authorized
                if(_isLoggedIn == false || _isAuthorized == false)
                {
					MirevexFacebookLogger.Log("Attempting login");

                    // create JSON-formatted request arguments
                    string jsonArgs = null;
                    // extended permissions must be specified in json args
                    if(extPerms != null && extPerms.Length > 0)
                    {
                        string allExtPerms = string.Join(",", extPerms);
                        if(allExtPerms != null && allExtPerms.Length > 0)
                        {
                            jsonArgs = "{\"scope\":\"" + allExtPerms + "\"}";
                        }
                    }

                    RequestAction("login", jsonArgs,
                        delegate(JsonData responseData)
                        {
                            if(_isLoggedIn == true)
                            {
                                if(_isAuthorized == true)
                                {
								    MirevexFacebookLogger.Log("Logged in and authorized");

                                    // refresh user data
                                    RefreshUserData(callback);
                                }
                                else
                                {
								    MirevexFacebookLogger.LogWarning("Logged in but not authorized");

                                    if(callback != null)
                                    {
                                        callback();
                                    }
                                }
                            }
                            else
                            {
							    MirevexFacebookLogger.LogWarning("Not logged in");

                                if(callback != null)
                                {
                                    callback();
                                }
                            }
                        }
                    );
                }
			    else
			    {
				    // already logged in and authorized
				    MirevexFacebookLogger.Log("Already logged in");

				    if(callback != null)
				    {
					    callback();
				    }
			    }
            }
        );
    }


    /// <summary>
    /// Logout of Facebook
    /// </summary>
    /// <param name="callback">Post-logout callback</param>
    public void Logout(Action callback)
    {
        RefreshAuthStatus(
            delegate()
            {
                if(_isLoggedIn == true)
                {
				    MirevexFacebookLogger.Log("Logged in");

                    if(_isAuthorized == true)
                    {
					    MirevexFacebookLogger.Log("Attempting logout");

                        RequestAction("logout", null,
                            delegate(JsonData responseData)
                            {
                                if(_isLoggedIn == true)
                                {
								    MirevexFacebookLogger.LogWarning("Not logged out");
                                }
                                else 
                                {
								    MirevexFacebookLogger.Log("Logged out");

                                    // reset user info
                                    _userInfo = null;
                                    _friendsList = null;
                                }

                                if(callback != null)
                                {
                                    callback();
                                }
                            }
                        );
                    }
                    else
                    {
					    MirevexFacebookLogger.LogWarning("Cannot log out");

                        if(callback != null)
                        {
                            callback();
                        }
                    }
                }
                else
                {
				    // already logged out
				    MirevexFacebookLogger.Log("Already logged out");

                    if(callback != null)
                    {
                        callback();
                    }
                }
            }
        );
    }


    /// <summary>
    /// Invite friends
    /// </summary>
    /// <param name="callback">Invite callback</param>
    public void Invite(Action<JsonData> callback)
    {
        RequestAction("invite", null, callback);
    }


    /// <summary>
    /// Like the app
    /// </summary>
    /// <param name="callback">Like callback</param>
    public void Like(Action<JsonData> callback)
    {
		MirevexFacebookLogger.LogWarning("Incorrectly implemented");

        JsonData data = new JsonData();
        data["id"] = new JsonData(string.Empty);
        data["url"] = new JsonData(string.Empty);
        data["alreadyLiked"] = new JsonData(false);

        RequestAction("like", data.ToJson(false,false), callback);
    }


    /// <summary>
    /// Share to Facebook
    /// </summary>
    /// <param name="title">Title of post</param>
    /// <param name="summary">Summary of post</param>
    /// <param name="url">URL of content</param>
    /// <param name="image">URL of image</param>
    public void Share(string title, string summary, string url, string image)
    {
        JsonData args = new JsonData();
        args["name"] = new JsonData(title);
        args["caption"] = new JsonData(summary);
        args["link"] = new JsonData(url);
        args["picture"] = new JsonData(image);

        RequestAction("share", args.ToJson(false,false), null);
    }


    /// <summary>
    /// Share victory to Facebook
    /// </summary>
    /// <param name="title">Title of post</param>
    /// <param name="summary">Summary of post</param>
    /// <param name="url">URL of content</param>
    /// <param name="image">URL of image</param>
    public void ShareVictory(string title, string summary, string url, string image)
    {
        JsonData args = new JsonData();
        args["name"] = new JsonData(title);
        args["caption"] = new JsonData(summary);
        args["link"] = new JsonData(url);
        args["picture"] = new JsonData(image);

        RequestAction("shareVictory", args.ToJson(false,false), null);
    }


    /// <summary>
    /// MireVex-specific function to check likes
    /// </summary>
    /// <param name="callback">Callback</param>
    private void CheckLikes(Action<JsonData> callback)
    {
        RequestData("likes", null, callback);
    }


    /// <summary>
    /// Refresh authorization status
    /// </summary>
    /// <param name="callback">Refresh callback</param>
    private void RefreshAuthStatus(Action callback)
    {
		MirevexFacebookLogger.Log("Refreshing auth status");

        JsonData args = new JsonData();
        args["forceRefresh"] = new JsonData(true);

        RequestData("authStatus", args.ToJson(false,false), 
            delegate(JsonData responseData)
            {
                if(responseData != null && responseData.IsObject)
                {
                    _newAuthStatus = responseData.TryGet("data");
                }

                if(callback != null)
                {
                    callback();
                }
            }
        );
    }
    /// <summary>
    /// New authorization status
    /// </summary>
    private JsonData _newAuthStatus
    {
        set
        {
            _authStatus = value;
            OnNewAuthStatus();
        }
    }
    /// <summary>
    /// Update data based on new authorization status
    /// </summary>
    private void OnNewAuthStatus()
    {
        bool isLoggedIn = false;
        bool isAuthorized = false;
        string accessToken = string.Empty;
        string userId = string.Empty;

        if(_authStatus != null)
        {
		    // interpret new data if it exists
            JsonData tempData = null;

		    tempData = _authStatus.TryGet("isLoggedIn");
		    if(tempData != null && tempData.IsBoolean)
		    {
			    isLoggedIn = (bool)tempData;
		    }

		    tempData = _authStatus.TryGet("isAuthorized");
		    if(tempData != null && tempData.IsBoolean)
		    {
			    isAuthorized = (bool)tempData;
		    }

		    tempData = _authStatus.TryGet("accessToken");
		    if(tempData != null && tempData.IsString)
		    {
			    accessToken = (string)tempData;
		    }

		    tempData = _authStatus.TryGet("userID");
		    if(tempData != null && tempData.IsString)
		    {
			    userId = (string)tempData;
		    }
        }

        _isLoggedIn = isLoggedIn;
        _isAuthorized = isAuthorized;
        _accessToken = accessToken;
        _userId = userId;
    }
    /// <summary>
    /// Whether our current auth status is valid
    /// </summary>
    public bool _pIsAuthStatusValid { get { return (_authStatus != null); } }
    /// <summary>
    /// Whether user is logged in
    /// </summary>
    public bool _pIsLoggedIn { get { return _isLoggedIn; } }
    /// <summary>
    /// Whether application is authorized
    /// </summary>
    public bool _pIsAuthorized { get { return _isAuthorized; } }
    /// <summary>
    /// The user's access token
    /// </summary>
    public string _pAccessToken { get { return _accessToken; } }
    /// <summary>
    /// The user's ID
    /// </summary>
    public string _pUserId { get { return _userId; } }


    /// <summary>
    /// Receive response as JSON-formatted string
    /// </summary>
    /// <param name="response">Response</param>
    private void AuthStatusChangedCallback(string response)
    {
		MirevexFacebookLogger.Log("authStatusChanged response:"+response);

        JsonData jsonResponse = Extensions.LoadJson(response);

        if(jsonResponse != null)
        {
            JsonData eventID = jsonResponse.TryGet("eventID");
            // should check event ID to make sure it's correct event (should be)
            if(eventID != null && eventID.IsString && (string)eventID == "authStatusChanged")
            {
			    // should be automatic when this callback is being delivered,
			    // but let's just cache data anyways

                // update auth status
                _newAuthStatus = jsonResponse.TryGet("eventData");
            }
        }
    }


    /// <summary>
    /// Refresh connection status
    /// </summary>
    /// <param name="onFinished">Callback upon finishing</param>
    public void RefreshConnectionStatus(Action onFinished)
    {
        RefreshAuthStatus(onFinished);
    }


    /// <summary>
    /// Refresh user info
    /// </summary>
    /// <param name="callback">Refresh callback</param>
    public void RefreshUserInfo(Action callback)
    {
		MirevexFacebookLogger.Log("Refreshing user info");

        _userInfo = null;
        RequestData("userInfo", null,
            delegate(JsonData responseData)
            {
                if(responseData != null && responseData.IsObject)
                {
                    _userInfo = responseData.TryGet("data");
                }
                if(callback != null)
                {
                    callback();
                }
            }
        );
    }
    /// <summary>
    /// Whether our current user info is valid
    /// </summary>
    public bool _pIsUserInfoValid { get { return (_userInfo != null); } }
    /// <summary>
    /// The user's name
    /// </summary>
    public string _pUserName { get { return GetUserInfo("name", "no user"); } }
    /// <summary>
    /// Get user info based on key
    /// </summary>
    /// <returns>User info</returns>
    /// <param name="infoKey">User info key</param>
    /// <param name="defaultValue">Return value if error</param>
    public string GetUserInfo(string infoKey, string defaultValue = null)
    {
        if(_userInfo != null)
        {
		    JsonData value = _userInfo.TryGet(infoKey);
		    if(value != null && value.IsString == true)
		    {
			    return (string)value;
		    }
        }
        return defaultValue;
    }


    /// <summary>
    /// Refresh friends list
    /// </summary>
    /// <param name="callback">Refresh callback</param>
    public void RefreshFriendsList(Action callback)
    {
		MirevexFacebookLogger.Log("Refreshing friends list");

        _friendsList = null;
        RequestData("friends", null, 
            delegate(JsonData responseData)
            {
                if(responseData != null && responseData.IsObject)
                {
                    UpdateFriendsList(responseData.TryGet("data"));
                }
                if(callback != null)
                {
                    callback();
                }
            }
        );
    }
    /// <summary>
    /// Update friends list based on list data
    /// </summary>
    /// <param name="data">List data</param>
    private void UpdateFriendsList(JsonData data)
    {
        _friendsList = null;

        if(data != null && data.IsObject)
        {
            var arrayData = data.TryGet("data");
            if(arrayData != null && arrayData.IsArray == true)
            {
                int arraySize = arrayData.Count;
                _friendsList = new HashSet<string>();
                for(int i = 0;i < arraySize;i++)
                {
                    var friend = arrayData[i];
                    if(friend != null && friend.IsObject == true)
                    {
                        var friendID = friend.TryGet("id");
                        if(friendID != null && friendID.IsString == true)
                        {
                            _friendsList.Add((string)friendID);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Whether the user's friends list is valid
    /// </summary>
    public bool _pIsFriendsListValid { get { return (_friendsList != null); } }
    /// <summary>
    /// The number of friends
    /// </summary>
    public int _pFriendsCount { get { return (_friendsList != null) ? _friendsList.Count : 0; } }
    /// <summary>
    /// Access user's friends list
    /// </summary>
    public IEnumerable<string> _pFriendsList { get { return _friendsList; } }
    /// <summary>
    /// The friends list as a string
    /// </summary>
    /// <value>The friends list string</value>
    public string FriendsListString
    {
        get
        {
            if(_friendsList != null)
            {
                StringBuilder sb = new StringBuilder(string.Empty);
                foreach(var friendID in _friendsList)
                {
                    if(sb.Length > 0)
                    {
                        sb.Append(',');
                    }
                    sb.Append(friendID);
                }
                return sb.ToString();
            }
            return null;
        }
    }
    /// <summary>
    /// The friends list plus user id as a string
    /// </summary>
    /// <value>The user and friends list string.</value>
    public string UserAndFriendsListString
    {
        get
        {
            string friendListString = FriendsListString;
            // add user id if valid
            if(friendListString != null && friendListString.Length > 0)
            {
                friendListString = _userId + "," + friendListString;
            }
            else
            {
                friendListString = _userId;
            }
            return friendListString;
        }
    }


    /// <summary>
    /// Refresh user data after gaining authorization
    /// </summary>
    private void RefreshUserData(Action callback)
    {
        int numRefreshed = 0;
        Action OnRefreshed = delegate()
        {
            // invoke callback after numRefreshed reaches threshold
            numRefreshed++;
            MirevexFacebookLogger.Log("Refreshed "+numRefreshed+"/2");
            if(numRefreshed == 2 && callback != null)
            {
                callback();
            }
        };

        RefreshUserInfo(OnRefreshed);
        RefreshFriendsList(OnRefreshed);
    }


    /// <summary>
    /// Do query (graph api)
    /// </summary>
    /// <returns><c>true</c>, if query was done, <c>false</c> otherwise.</returns>
    /// <param name="query">Query</param>
    /// <param name="callback">Callback</param>
    public bool DoGraphQuery(string query, Action<JsonData> callback)
    {
        // must be authorized
        if(_isAuthorized == true)
        {
            // must be valid query (starts with '/')
            if(query != null && query.Length > 0 && query[0] == '/')
            {
                RequestData(query, null, callback);
                return true;
            }
        }

        return false;
    }
}
