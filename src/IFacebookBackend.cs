/*
 * Contract for a Facebook backend covering set-up, login with extra permissions and a callback,
 * logout, login and token state, user and friend data passed to callbacks as LitJson data,
 * sharing, invites and profile picture URLs.
 */
using System.Collections.Generic;
using LitJson;

public interface IFacebookBackend
{
	void InitBackend();

	void InitFacebook(JsonData initArgs);

	void Login(string[] extPerms, System.Action callback);

	void Logout();

	bool _pIsLoggedIn { get; }

	string _pAccessToken { get; }

	void GetUserInfo(System.Action<JsonData> callback);

	void GetFriends(System.Action<JsonData> callback);

	void Share(string name, string caption, string summary, string url, string image);

	void ShareAction(string action, Dictionary<string, string> actionProperties);

	void Invite(string message);

	string OverrideProfilePicUrl(string facebookId, string type, bool isRedirect);
}
