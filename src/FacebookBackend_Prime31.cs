/*
 * Implements IFacebookBackend on top of the Prime31 plugin's Facebook.instance. Share and Invite
 * open plugin dialogs. Login state is kept locally in _hasLoggedIn, which is set from the login
 * callback. User info and friends are reshaped into the same {"data"}/{"error"} JsonData shapes
 * that the web backend produces. The two init methods do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookBackend_Prime31 : IFacebookBackend
{
    // whether the user is logged in
    private bool _hasLoggedIn = false;

    void IFacebookBackend.InitBackend()
    {
    }

    void IFacebookBackend.InitFacebook(LitJson.JsonData args)
    {
    }

    void IFacebookBackend.Share(string name, string caption, string summary, string url, string image)
    {
        Debug.Log("Prime 31 sharing.");

        // These keys are the parameters passed to the "feed" dialog; caption and summary go out as
        // separate fields.
        var share = new Dictionary<string, object>
        {
            { "link", url },
            { "name", name },
            { "picture", image },
            { "caption", caption },
            { "description", summary }
        };
        Facebook.instance.showDialog("feed", share);
    }

    void IFacebookBackend.ShareAction(string action, Dictionary<string, string> actionProperties)
    {
        Debug.Log("Prime 31 sharing action ["+action+"]");
    }

    void IFacebookBackend.Invite(string message)
    {
        var inviteProperties = new Dictionary<string, string>
        {
            { "message", message }
        };
        // Opens the "apprequests" dialog with the given message as its only parameter.
        Facebook.instance.showDialog("apprequests", inviteProperties);
    }

    void IFacebookBackend.Login(string[] extPerms, Action callback)
    {
        Debug.Log("Signing in to Facebook.");

		// Resetting first means _pIsLoggedIn reads false while the login is pending and after a
		// failed attempt.
		_hasLoggedIn = false;
		// The plugin's result sets the flag before the caller's callback runs, so the callback can
		// read the outcome directly.
		Facebook.instance.login(extPerms, delegate(bool loggedIn) { _hasLoggedIn = loggedIn; if (callback != null) callback(); });
    }

    void IFacebookBackend.Logout()
    {
		// Only the local flag is cleared here; no plugin call is made.
		_hasLoggedIn = false;
    }

    bool IFacebookBackend._pIsLoggedIn
    {
        get
        {
			return _hasLoggedIn;
        }
    }

    string IFacebookBackend._pAccessToken
    {
        get
        {
            return (Facebook.instance != null) ? Facebook.instance.accessToken : string.Empty;
        }
    }

    void IFacebookBackend.GetUserInfo(Action<LitJson.JsonData> callback)
    {
		if(Facebook.instance != null)
		{
			Facebook.instance.getMe(
				delegate(string error, FacebookMeResult result)
				{
					if(callback != null)
					{
						LitJson.JsonData data = new LitJson.JsonData();
						// A reported error takes precedence over any result; a null result with no
						// error becomes "no result".
						if(error != null)
						{
							data["error"] = new LitJson.JsonData(error);
						}
						else if(result != null)
						{
							LitJson.JsonData userData = new LitJson.JsonData();
							userData["id"] = new LitJson.JsonData(result.id);
							userData["name"] = new LitJson.JsonData(result.name);
							userData["first_name"] = new LitJson.JsonData(result.first_name);
							userData["last_name"] = new LitJson.JsonData(result.last_name);
							userData["email"] = new LitJson.JsonData(result.email);
							data["data"] = userData;
						}
						else
						{
							data["error"] = new LitJson.JsonData("no result");
						}
						callback(data);
					}
				}
			);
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
		if(Facebook.instance != null)
		{
			Facebook.instance.getFriends(
				delegate (string error, FacebookFriendsResult result)
				{
					if(callback != null)
					{
						LitJson.JsonData data = new LitJson.JsonData();
						if(error != null)
						{
							data["error"] = new LitJson.JsonData(error);
						}
						else if(result != null && result.data != null)
						{
							LitJson.JsonData friendsData = new LitJson.JsonData();
							friendsData.SetJsonType(LitJson.JsonType.Array);
							// Only each friend's id is kept, in the plugin's order.
							for(int i = 0;i < result.data.Count;i++)
							{
								friendsData.Add(new LitJson.JsonData(result.data[i].id));
							}

							data["data"] = friendsData;
						}
						else
						{
							data["error"] = new LitJson.JsonData("no result");
						}
						callback(data);
					}
				}
			);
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
