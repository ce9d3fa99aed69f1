using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using Xunit;

// LEGO ID through the game's facade and example handler; the service stand-in answers in the next frame.
[Collection("Engine")]
public class LegoIdTests
{
	static LEGOIDFacade Id { get { return LEGOIDFacade.Instance; } }

	// The sign-in object with its debug log, set up in its first frame, and nobody logged in.
	static LEGOIDCallbackHandlerExample Begin()
	{
		Engine.Reset();
		Id.DeleteLEGOCookies();
		GameObject go = new GameObject("LEGOID");
		LEGOIDCallbackHandlerExample handler = go.AddComponent<LEGOIDCallbackHandlerExample>();
		handler.debugger = go.AddComponent<ScreenDebug>();
		Engine.Frame();
		return handler;
	}

	// Makes the calls, runs a frame and gives what the handler logged meanwhile.
	static List<string> Answers(LEGOIDCallbackHandlerExample handler, Action calls)
	{
		int seen = handler.debugger._pLines.Count;
		calls();
		Engine.Frame();
		return handler.debugger._pLines.GetRange(seen, handler.debugger._pLines.Count - seen);
	}

	// Opens the register (or log-in) window, lets it load, then sends the details typed into it.
	static List<string> InWindow(LEGOIDCallbackHandlerExample handler, bool register, string name, string password)
	{
		Answers(handler, () => { if (register) Id.SignUp(); else Id.LogIn(); });
		return Answers(handler, () => LEGOIDService.EnterDetails(name, password));
	}

	[Fact]
	public void ARegisteredUserLogsInHasASessionAndRequestsThenLogsOut()
	{
		LEGOIDCallbackHandlerExample handler = Begin();
		Assert.Equal(new[] { "Endpoint set up" }, handler.debugger._pLines);

		Assert.Equal(new[] { "Signup complete" }, InWindow(handler, true, "Ace", "brick"));
		Assert.Equal(new[] { "Ace", "True" }, InWindow(handler, false, "Ace", "brick"));
		Assert.True(handler.Authenticated);

		List<string> lines = Answers(handler, () =>
		{
			Id.GetCurrentUser();
			Id.GetSessionID();
			Id.GetTexts();
			Id.GetRequest(LEGOIDService.URL + "user", "application/json");
		});
		string user = "{\"Data\":{\"UserName\":\"Ace\",\"Authenticated\":true}}";
		Assert.Equal("Current user information: " + user, lines[0]);
		Assert.StartsWith("Session ID is: SSID", lines[1]);
		Assert.Equal("Log out", lines[3]);
		Assert.Equal(new[] { "Get Progress Update :1", user }, lines.GetRange(4, 2));

		lines = Answers(handler, () => { Id.LogOutUser(); Id.GetSessionID(); });
		Assert.Equal(new[] { "{\"Data\":{\"UserName\":\"Ace\",\"Authenticated\":false}}", "No session id" }, lines);
	}

	[Fact]
	public void AWrongPasswordOrATakenNameFails()
	{
		LEGOIDCallbackHandlerExample handler = Begin();
		InWindow(handler, true, "Bat", "cave");

		Assert.Equal(new[] { "Wrong user name or password" }, InWindow(handler, false, "Bat", "joker"));
		Assert.False(handler.Authenticated);
		Assert.Equal(new[] { "No session id" }, Answers(handler, () => Id.GetSessionID()));
		Assert.Equal(new[] { "User name already taken" }, InWindow(handler, true, "Bat", "other"));
	}

	[Fact]
	public void APostedFileKeepsItsBytes()
	{
		LEGOIDCallbackHandlerExample handler = Begin();
		byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0xFF, 0x00 };

		List<string> lines = Answers(handler, () => Id.PostFileRequest(LEGOIDService.URL + "echo",
			new Dictionary<string, string>(), new[] { new LEGOIDFacade.FileInformation("icon.png", png, "image/png") }));

		string posted = JsonDocument.Parse(lines[1]).RootElement.GetProperty("Data").GetProperty("icon.png").GetString();
		Assert.Equal(png, Convert.FromBase64String(posted));
	}

	[Fact]
	public void ACallCanceledBeforeItIsServedIsNotAnsweredAndOtherAddressesFindNoNetwork()
	{
		LEGOIDCallbackHandlerExample handler = Begin();

		List<string> lines = Answers(handler, () =>
		{
			Id.GetRequest(LEGOIDService.URL + "user", "application/json");
			Id.CancelGetRequest();
			Id.GetRequest("http://example.com/", "application/json");
		});

		Assert.Equal(new[] { "Get request canceled with status: Canceled",
			"Get request failed with error: No network connection" }, lines);
	}
}
