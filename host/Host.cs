// The start: does what the Unity player does for this game and no more. It makes what the first scene holds, registers
// a builder for each scene the flow loads, shows the flow's first location and runs the engine's frame loop on commands
// read from a script file (the first argument) or from standard input, one a line:
//   wait S         run S seconds of frames
//   key NAME       press a KeyCode for one frame
//   hold NAME S    hold a KeyCode for S seconds
//   click NAME     click the button with that GameObject name on the shown screens
//   show           print the shown location and, for each shown screen, its labels, sprites, pictures and buttons
//   quit           stop
// Debug.Log output is printed as it happens.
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
		TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Start();
		string line;
		while ((line = commands.ReadLine()) != null)
		{
			try
			{
				if (!Run(line))
					break;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line + " (" + e.Message + ")");
			}
		}
		return 0;
	}

	// What the first scene holds, the scenes the flow loads, and the flow's first location.
	public static void Start()
	{
		Application.SceneBuilders["FrontEnd"] = () => { };
		Application.SceneBuilders["CombatArena"] = Arena.Build;
		new GameObject("SFXTriggerManager").AddComponent<SFXTriggerManager>();
		new GameObject("MusicFlowHandler").AddComponent<MusicFlowHandlerProject>();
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
				Engine.Run(Seconds(words[1]));
				break;
			case "key":
				Hold(Key(words[1]), Engine.FRAME_TIME);
				break;
			case "hold":
				Hold(Key(words[1]), Seconds(words[2]));
				break;
			case "click":
				if (!Click(words[1]))
					Console.WriteLine("? no button " + words[1] + " shown");
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("? " + line);
				break;
		}
		return true;
	}

	static float Seconds(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static KeyCode Key(string word) { return Enum.Parse<KeyCode>(word, true); }

	static void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Engine.Run(seconds);
		Input.SetKey(key, false);
	}

	// Clicks (as NGUI does) the shown button of that name, then runs a frame.
	public static bool Click(string name)
	{
		foreach (ScreenBase screen in ShownScreens())
		{
			foreach (UIButton button in screen.GetComponentsInChildren<UIButton>(false))
			{
				if (button.name != name)
					continue;
				UICamera.Notify(button.gameObject, "OnClick", null);
				Engine.Frame();
				return true;
			}
		}
		return false;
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

	static void ShowWidgets(Transform t, StringBuilder text)
	{
		StringBuilder line = new StringBuilder();
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled)
			line.Append(" \"" + label.text + "\"");
		UISprite sprite = t.GetComponent<UISprite>();
		if (sprite != null && sprite.enabled)
			line.Append(" sprite " + sprite.spriteName + (sprite.fillAmount < 1f ? " fill " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
		UITexture picture = t.GetComponent<UITexture>();
		if (picture != null && picture.enabled && picture.mainTexture != null)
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
