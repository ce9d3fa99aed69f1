using LitJson;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FacebookTests
{
	[Fact]
	public void OnTheWebTheTestUserSignsInAndTheBackendGetsTheUserAndFriendsSharesAndInvites()
	{
		Engine.Reset();
		FacebookExample.Make();
		IFacebookBackend web = new FacebookBackend_Mirevex_Web();
		web.InitBackend();
		web.InitFacebook(null);
		bool loggedIn = false;
		JsonData me = null, friends = null;

		web.Login(new[] { "email" }, () => loggedIn = web._pIsLoggedIn);
		web.GetUserInfo(data => me = data);
		web.GetFriends(data => friends = data);
		web.Share("Victory", "Caption", "My team won.", "http://www.lego.com", "http://www.lego.com/a.png");
		web.Invite("Come and fight!");

		Assert.True(loggedIn);
		Assert.Equal(FacebookTestUser.NAME, (string)me["data"]["name"]);
		Assert.Equal(3, friends["data"].Count);
		Assert.Equal("Victory", (string)FacebookWebPage.Posts[0]["name"]);
		Assert.Equal("My team won.", (string)FacebookWebPage.Posts[0]["caption"]);	// the summary is the post's caption
		Assert.Equal(3, FacebookWebPage.Requests[0]["to"].Count);

		web.Logout();
		web.GetUserInfo(data => me = data);
		Assert.False(web._pIsLoggedIn);
		Assert.Equal("no user info", (string)me["error"]);
	}

	[Fact]
	public void ThePrime31BackendSignsInGetsTheUserAndFriendsSharesAndInvites()
	{
		Engine.Reset();
		IFacebookBackend prime31 = new FacebookBackend_Prime31();
		JsonData me = null, friends = null;
		bool loggedIn = false;

		prime31.Login(new[] { "email" }, () => loggedIn = prime31._pIsLoggedIn);
		prime31.GetUserInfo(data => me = data);
		prime31.GetFriends(data => friends = data);
		prime31.Share("Victory", "Caption", "My team won.", "http://www.lego.com", "http://www.lego.com/a.png");
		prime31.Invite("Come and fight!");

		Assert.Equal(FacebookTestUser.EMAIL, (string)me["data"]["email"]);
		Assert.Equal(FacebookTestUser.FRIENDS[0, 0], (string)friends["data"][0]);
		Assert.Equal(3, friends["data"].Count);
		Assert.True(loggedIn);
		Assert.Equal("feed", Facebook.instance.dialogs[Facebook.instance.dialogs.Count - 2].Key);
		Assert.Equal("Come and fight!", Facebook.instance.dialogs[Facebook.instance.dialogs.Count - 1].Value["message"]);
	}

	[Fact]
	public void InTheEditorMirevexFacebookAnswersFromItsFakeDataAfterTheRequestTime()
	{
		Engine.Reset();
		Application.isEditor = true;
		try
		{
			MirevexFacebook facebook = FacebookExample.Make();
			IFacebookBackend web = new FacebookBackend_Mirevex_Web();
			web.InitFacebook(null);
			Engine.Run(2f);
			Assert.True(facebook._pIsInitialized);	// initialize, auth status, user info and friends answered in turn
			Assert.Equal(FacebookTestUser.NAME, facebook._pUserName);

			bool loggedIn = false;
			JsonData friends = null, invite = null;
			web.Login(null, () => loggedIn = web._pIsLoggedIn);
			web.GetFriends(data => friends = data);
			facebook.Invite(data => invite = data);
			Assert.False(loggedIn);
			Engine.Run(2f);

			Assert.True(loggedIn);
			Assert.Equal(3, friends["data"].Count);
			Assert.True((bool)invite["fake"]);
		}
		finally
		{
			Application.isEditor = false;
		}
	}
}
