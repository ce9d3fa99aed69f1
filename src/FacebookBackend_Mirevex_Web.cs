/*
 * Adapts IFacebookBackend to the MirevexFacebook singleton, which forwards requests to the hosting
 * web page's JavaScript layer. Every member reads MirevexFacebook._pInstance at call time, so this
 * class keeps no state of its own. When no instance exists, calls do nothing, or their callbacks
 * get an object with an "error" key. GetUserInfo and GetFriends first ask the instance to refresh
 * its cached data. When that refresh is answered, they repackage the cache as a LitJson object
 * holding either a "data" or an "error" key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Facebook backend for "Mirevex Facebook Web" asset
/// </summary>
public class FacebookBackend_Mirevex_Web : IFacebookBackend
{
    /// <summary>
    /// Only reports the missing instance and does not create one; a MirevexFacebook component
    /// registers itself as the instance in its OnEnable.
    /// </summary>
    void IFacebookBackend.InitBackend()
    {
        // check for instance
        if(MirevexFacebook._pInstance == null)
        {
            Debug.LogError("No MirevexFacebook instance");
        }
    }

    void IFacebookBackend.InitFacebook(LitJson.JsonData args)
    {
        // should initialize in JS layer if the instance exists
        if(MirevexFacebook._pInstance != null)
        {
            // Passing null discards the init args returned by the page; the instance sets its
            // _pIsInitialized only after the auth status, and the user data too if logged in, have
            // been refreshed.
            MirevexFacebook._pInstance.Initialize(args, null);
        }
    }

    void IFacebookBackend.Login(string[] extPerms, Action callback)
    {
        // should log in to facebook if the instance exists
        if(MirevexFacebook._pInstance != null)
        {
            // The inner callback runs once the instance's login chain finishes, whatever the
            // outcome, so callers must read _pIsLoggedIn to learn the result.
            MirevexFacebook._pInstance.Login(extPerms, delegate()
            {
                // call callback no matter what
                if(callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            // call callback no matter what
            if(callback != null)
            {
                // With no instance the callback still runs, synchronously, so callers waiting on
                // login always resume.
                callback();
            }
        }
    }

    void IFacebookBackend.Share(string name, string caption, string summary, string url, string image)
    {
        if(MirevexFacebook._pInstance == null)
        {
            return;
        }
        // The instance's Share takes four values and sends summary in the request's "caption"
        // field.
        MirevexFacebook._pInstance.Share(name, summary, url, image);
    }

    void IFacebookBackend.ShareAction(string action, Dictionary<string, string> actionProperties)
    {
        if(MirevexFacebook._pInstance == null)
        {
            return;
        }
    }

    void IFacebookBackend.Invite(string message)
    {
        if(MirevexFacebook._pInstance != null)
        {
            MirevexFacebook._pInstance.Invite(null);
        }
    }

    void IFacebookBackend.Logout()
    {
        if(MirevexFacebook._pInstance != null)
        {
            MirevexFacebook._pInstance.Logout(null);
        }
    }

    bool IFacebookBackend._pIsLoggedIn
    {
        get
        {
            // Both flags are set together from the latest auth status, so this is true only when
            // the page reported the user as logged in and the app as authorized.
            return (MirevexFacebook._pInstance != null && MirevexFacebook._pInstance._pIsLoggedIn && MirevexFacebook._pInstance._pIsAuthorized);
        }
    }

    string IFacebookBackend._pAccessToken
    {
        get
        {
            // Empty string when there is no instance; the instance's own token is null until its
            // first auth status arrives.
            return (MirevexFacebook._pInstance != null) ? MirevexFacebook._pInstance._pAccessToken : string.Empty;
        }
    }

    void IFacebookBackend.GetUserInfo(Action<LitJson.JsonData> callback)
    {
        if(MirevexFacebook._pInstance != null)
        {
            // RefreshUserInfo clears the cached info first, so _pIsUserInfoValid holds only if
            // this response carried a "data" field.
            MirevexFacebook._pInstance.RefreshUserInfo(delegate()
            {
                if(callback != null)
                {
                    LitJson.JsonData data = new LitJson.JsonData();
                    if(MirevexFacebook._pInstance._pIsUserInfoValid)
                    {
                        LitJson.JsonData userData = new LitJson.JsonData();
                        // A missing or non-string key falls back to the empty string, so all five
                        // fields are always strings; for example {"id":"42","name":"A"} gives an
                        // empty email.
                        userData["id"] = new LitJson.JsonData(MirevexFacebook._pInstance.GetUserInfo("id", string.Empty));
                        userData["name"] = new LitJson.JsonData(MirevexFacebook._pInstance.GetUserInfo("name", string.Empty));
                        userData["first_name"] = new LitJson.JsonData(MirevexFacebook._pInstance.GetUserInfo("first_name", string.Empty));
                        userData["last_name"] = new LitJson.JsonData(MirevexFacebook._pInstance.GetUserInfo("last_name", string.Empty));
                        userData["email"] = new LitJson.JsonData(MirevexFacebook._pInstance.GetUserInfo("email", string.Empty));

                        data["data"] = userData;
                    }
                    else
                    {
                        data["error"] = new LitJson.JsonData("no user info");
                    }
                    callback(data);
                }
            });
        }
        else
        {
            if(callback != null)
            {
                LitJson.JsonData data = new LitJson.JsonData();
                data["error"] = new LitJson.JsonData("no instance");
                callback(data);
            }
        }
    }

    void IFacebookBackend.GetFriends(Action<LitJson.JsonData> callback)
    {
        if(MirevexFacebook._pInstance != null)
        {
            MirevexFacebook._pInstance.RefreshFriendsList(delegate()
            {
                if(callback != null)
                {
                    LitJson.JsonData data = new LitJson.JsonData();
                    if(MirevexFacebook._pInstance._pIsFriendsListValid)
                    {
                        LitJson.JsonData friendsData = new LitJson.JsonData();
                        // Forcing the array type means an empty friends set still produces an
                        // empty array rather than an untyped value.
                        friendsData.SetJsonType(LitJson.JsonType.Array);
                        // The ids come from a HashSet, so each id appears once and their order is
                        // unspecified.
                        foreach(var id in MirevexFacebook._pInstance._pFriendsList)
                        {
                            friendsData.Add(id);
                        }

                        data["data"] = friendsData;
                    }
                    else
                    {
                        data["error"] = new LitJson.JsonData("no friends list");
                    }
                    callback(data);
                }
            });
        }
        else
        {
            if(callback != null)
            {
                LitJson.JsonData data = new LitJson.JsonData();
                data["error"] = new LitJson.JsonData("no instance");
                callback(data);
            }
        }
    }

    string IFacebookBackend.OverrideProfilePicUrl(string facebookId, string type, bool isRedirect)
    {
        // Returning null leaves profile picture URLs unchanged by this backend.
        return null;
    }
}
