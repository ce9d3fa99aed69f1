// The start: does what the Unity player does for this game and no more. It makes what the first scene holds, registers
// a builder for each scene the flow loads, shows the flow's first location and runs the engine's frame loop on commands
// read from a script file (the first argument) or from standard input, one a line. `--mobile` starts it as a phone would
// (GlobalDefines.IS_MOBILE: the fight shows its touch controls); `--marvel` starts the Marvel game (GlobalDefines._pMarvel).
//   wait S         run S seconds of frames
//   key NAME       press a KeyCode for one frame
//   hold NAME S    hold a KeyCode for S seconds
//   click NAME     click the button with that GameObject name on the shown screens
//   press NAME     press the touch widget (a widget that is not a button) of that name on the shown screens
//   release NAME   lift the touch off it (ending a drag)
//   drag NAME X Y  drag the touch on it by X, Y pixels
//   show           print the shown location and, for each shown screen, its labels, sprites, pictures and buttons
//   quit           stop
//   facebook ..., legoid ..., build, encrypt, decrypt, dragtest, pathtest, swapper, debugcamera, sabre: the parts that no
//                  screen reaches (FacebookExample.cs, LegoIdExample.cs, RestExample.cs; see the README)
// Debug.Log output and the `[sound] NAME` lines of what the game plays are printed as they happen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		string script = Array.Find(args, a => a != "--mobile" && a != "--marvel");
		TextReader commands = script != null ? new StreamReader(script) : Console.In;
		Start(Array.IndexOf(args, "--mobile") >= 0, Array.IndexOf(args, "--marvel") >= 0);
		string line;
		while ((line = commands.ReadLine()) != null)
		{
			try
			{
				if (!Run(line))
					break;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException
				|| e is System.Security.Cryptography.CryptographicException)
			{
				Console.WriteLine("? " + line + " (" + e.Message + ")");
			}
		}
		return 0;
	}

	// What the first scene holds (on a phone or not, for the Marvel game or the DC one), the scenes the flow loads, and the
	// flow's first location.
	public static void Start(bool mobile = false, bool marvel = false)
	{
		GameDefines.GlobalDefines.IS_MOBILE = mobile;
		GameDefines.GlobalDefines._pMarvel = marvel;
		new GameObject("SFXTriggerManager").AddComponent<SFXTriggerManager>();
		MusicFlowHandlerProject music = new GameObject("MusicFlowHandler").AddComponent<MusicFlowHandlerProject>();
		// the front-end scene plays the front end's music (the connection named as the scene)
		Application.SceneBuilders["FrontEnd"] = () => music.PlaySoundConnection(MusicFlowHandlerProject.EMusicInstance.FRONT_END);
		Application.SceneBuilders["CombatArena"] = Arena.Build;
		Facades<FlowFacade>.Instance.Begin();
		Engine.Frame();
	}

	// Runs one command line; false to stop.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		switch (words[0])
		{
			case "wait":
				Engine.Run(Number(words[1]));
				break;
			case "key":
				Hold(Key(words[1]), Engine.FRAME_TIME);
				break;
			case "hold":
				Hold(Key(words[1]), Number(words[2]));
				break;
			case "click":
				if (!Click(words[1]))
					Console.WriteLine("? no button " + words[1] + " shown");
				break;
			case "press":
			case "release":
				Touch(words[1], "OnPress", words[0] == "press");
				break;
			case "drag":
				Touch(words[1], "OnDrag", new Vector2(Number(words[2]), Number(words[3])));
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				return false;
			default:
				// the parts that no screen reaches: Facebook, LEGO ID and the rest (their own files)
				if (!FacebookExample.Run(words) && !LegoIdExample.Run(words) && !RestExample.Run(words))
					Console.WriteLine("? " + line);
				break;
		}
		return true;
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static KeyCode Key(string word)
	{
		KeyCode key;
		if (!Enum.TryParse(word, true, out key) || !Enum.IsDefined(key))
			throw new ArgumentException("no key " + word);
		return key;
	}

	static void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
	}

	// Clicks (as NGUI does) the shown button of that name, then runs a frame.
	public static bool Click(string name)
	{
		GameObject button = FindShown(name, true);
		if (button == null)
			return false;
		UICamera.Notify(button, "OnClick", null);
		Engine.Frame();
		return true;
	}

	// The first active object of that name on the shown screens that is (or is not) a button.
	static GameObject FindShown(string name, bool button)
	{
		foreach (ScreenBase screen in ShownScreens())
		{
			Transform found = Array.Find(screen.GetComponentsInChildren<Transform>(false), t => t.name == name && (t.GetComponent<UIButton>() != null) == button);
			if (found != null)
				return found.gameObject;
		}
		return null;
	}

	static GameObject _dragged = null;

	// Touches (as NGUI does) the shown touch widget of that name, then runs a frame: a drag starts with OnDragStart and
	// the release after it sends OnDragEnd.
	static void Touch(string name, string message, object argument)
	{
		GameObject widget = FindShown(name, false);
		if (widget == null)
		{
			Console.WriteLine("? no touch widget " + name + " shown");
			return;
		}
		if (message == "OnDrag" && _dragged != widget)
			UICamera.Notify(_dragged = widget, "OnDragStart", null);
		if (message == "OnPress" && !(bool)argument && _dragged == widget)
		{
			_dragged = null;
			UICamera.Notify(widget, "OnDragEnd", null);
		}
		UICamera.Notify(widget, message, argument);
		Engine.Frame();
	}

	public static string Show()
	{
		StringBuilder text = new StringBuilder("location " + Facades<FlowFacade>.Instance.CurrentLocation + "\n");
		foreach (ScreenBase screen in ShownScreens())
		{
			text.Append("screen " + screen.GetType().Name + "\n");
			ShowWidgets(screen.transform, text);
		}
		return text.ToString();
	}

	// The screens of the shown views (a view is a top object with its screen).
	static List<ScreenBase> ShownScreens()
	{
		List<ScreenBase> screens = new List<ScreenBase>();
		foreach (GameObject go in Engine.Objects)
		{
			ScreenBase screen = go.GetComponent<ScreenBase>();
			if (screen != null && go.activeInHierarchy && go.transform.parent == null)
				screens.Add(screen);
		}
		return screens;
	}

	// a widget is seen while it is enabled and not fully transparent (screens hide some by their colour)
	static bool Seen(UIWidget widget) { return widget != null && widget.enabled && widget.color.a > 0f; }

	static void ShowWidgets(Transform t, StringBuilder text)
	{
		StringBuilder line = new StringBuilder();
		UILabel label = t.GetComponent<UILabel>();
		if (Seen(label))
			line.Append(" \"" + label.text + "\"");
		UISprite sprite = t.GetComponent<UISprite>();
		if (Seen(sprite))
			line.Append(" sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
		UITexture picture = t.GetComponent<UITexture>();
		if (Seen(picture) && picture.mainTexture != null)
			line.Append(" picture " + picture.mainTexture.name);
		UIButton button = t.GetComponent<UIButton>();
		if (button != null)
			line.Append(button.isEnabled ? " button" : " button (disabled)");
		if (line.Length > 0)
			text.Append("  " + t.name + ":" + line + "\n");
		foreach (Transform child in t)
		{
			if (child.gameObject.activeInHierarchy)
				ShowWidgets(child, text);
		}
	}
}
