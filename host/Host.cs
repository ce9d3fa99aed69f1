// The start: does what the Unity player does for this game and no more. It runs the engine's frame loop on commands
// read from a script file (the first argument) or from standard input, one a line:
//   wait S         run S seconds of frames
//   key NAME       press a KeyCode for one frame
//   hold NAME S    hold a KeyCode for S seconds
//   show           print what is shown
//   quit           stop
// Debug.Log output is printed as it happens.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Host
{
	public static int Main(string[] args)
	{
		TextReader commands = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while ((line = commands.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			try
			{
				if (!Run(words))
					break;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				Console.WriteLine("? " + line + " (" + e.Message + ")");
			}
		}
		return 0;
	}

	// Runs one command; false to stop.
	static bool Run(string[] words)
	{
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
			case "show":
				Show();
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("? " + string.Join(" ", words));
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

	static void Show()
	{
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00} s, frame {1}", Time.time, Time.frameCount));
		foreach (GameObject go in Engine.Objects)
		{
			if (go.transform.parent == null && go.activeInHierarchy)
				Console.WriteLine("  " + go.name);
		}
	}
}
