// The parts of the game that no screen reaches, called as their callers would, from host command lines:
//   build                   print the build's info (Bamboo)
//   encrypt TEXT            print TEXT encrypted as a saved object's text is (MirevexEncryption)
//   decrypt TEXT            print encrypted TEXT decrypted
//   dragtest X Y            touch an object that has FastDragTest, dragging it by X Y (0 0: a tap), as NGUI does
//   sabre                   hold a blade (SabreEffect), holster it and draw it again, printing its length as it animates
//   pathtest X1 Z1 X2 Z2    run the path finder's test bench (PathFindTesterCAID) from one point to the other
//   swapper FIGHTER X Z     put a character swapper holding FIGHTER at X Z: walk the player into it to swap
//   debugcamera             put the combat arena's development camera in the scene: it follows the player
// The last three need the arena (a fight).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class RestExample
{
	// The pass phrase a saved object of this example encrypts with.
	static readonly MirevexEncryption _encryption = new MirevexEncryption("RestExample");

	// Runs the line if it is one of these commands; false if it is not.
	public static bool Run(string[] words)
	{
		switch (words[0])
		{
			case "build":
				foreach (PropertyInfo variable in typeof(Bamboo).GetProperties(BindingFlags.Public | BindingFlags.Static))
					Console.WriteLine(variable.Name + ": " + variable.GetValue(null));
				return true;
			case "encrypt":
				Console.WriteLine(_encryption.Encrypt(string.Join(" ", words, 1, words.Length - 1)));
				return true;
			case "decrypt":
				Console.WriteLine(_encryption.Decrypt(words[1]));
				return true;
			case "dragtest":
				Touch(new GameObject("FastDragTest"), new Vector2(Number(words[1]), Number(words[2])));
				return true;
			case "pathtest":
				PathTest(Point(words[1], words[2]), Point(words[3], words[4]));
				return true;
			case "swapper":
				GameObject swapper = new GameObject("CharacterSwapperCombatArena");
				swapper.transform.position = Point(words[2], words[3]);
				swapper.AddComponent<CharacterSwapperCombatArena>()._fighterToHold = Enum.Parse<GameDefines.EFighters>(words[1], true);
				return true;
			case "sabre":
				Sabre();
				return true;
			case "debugcamera":
				GameObject camera = new GameObject("CameraCombatArena");
				camera.AddComponent<Camera>();
				camera.AddComponent<CameraControllerCombatArena>();
				return true;
		}
		return false;
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static Vector3 Point(string x, string z) { return new Vector3(Number(x), 0f, Number(z)); }

	// NGUI's messages for a touch: the press; the drag where the touch moves; the release; the click where it did not.
	static void Touch(GameObject go, Vector2 delta)
	{
		go.AddComponent<FastDragTest>();
		bool drags = delta.x != 0f || delta.y != 0f;
		UICamera.Notify(go, "OnPress", true);
		if (drags)
		{
			UICamera.Notify(go, "OnDragStart", null);
			UICamera.Notify(go, "OnDrag", delta);
			UICamera.Notify(go, "OnDragEnd", null);
		}
		UICamera.Notify(go, "OnPress", false);
		if (!drags)
			UICamera.Notify(go, "OnClick", null);
	}

	// A blade of 1 m, seen by the main camera (one is put in for it where there is none), holstered and drawn again.
	static void Sabre()
	{
		Camera viewer = Camera.main == null ? new GameObject("Main Camera").AddComponent<Camera>() : null;
		GameObject blade = new GameObject("Sabre");
		blade.SetActive(false);
		SabreEffect sabre = blade.AddComponent<SabreEffect>();
		sabre.start = new GameObject("Start").transform;
		sabre.start.parent = blade.transform;
		sabre.end = new GameObject("End").transform;
		sabre.end.parent = blade.transform;
		sabre.end.localPosition = Vector3.forward;
		blade.SetActive(true);
		sabre.Holster();
		Animate(sabre, "holster");
		sabre.Unholster();
		Animate(sabre, "unholster");
		UnityEngine.Object.Destroy(blade);
		if (viewer != null)
			UnityEngine.Object.Destroy(viewer.gameObject);
		Engine.Frame();	// gone before the next command
	}

	// The blade's length every 3 frames, over its holster time and a little more.
	static void Animate(SabreEffect sabre, string what)
	{
		string lengths = "";
		for (int frame = 0; frame <= 15; frame++)
		{
			if (frame % 3 == 0)
				lengths += " " + Vector3.Distance(sabre.start.position, sabre.end.position).ToString("0.00", CultureInfo.InvariantCulture);
			Engine.Frame();
		}
		Console.WriteLine("[sabre] " + what + ":" + lengths);
	}

	// The bench as a developer sets it: start and end markers, heading for the end, a new path find run to its end;
	// then, once it has stopped, what its inspector shows.
	static void PathTest(Vector3 start, Vector3 end)
	{
		PathFindTesterCAID tester = new GameObject("PathFindTesterCAID").AddComponent<PathFindTesterCAID>();
		tester._startPos = new GameObject("Start").transform;
		tester._startPos.position = start;
		tester._endPos = tester._dirMarker = new GameObject("End").transform;
		tester._endPos.position = end;
		tester._autoFinish = true;
		tester._startNewPathFind = true;
		Engine.Frame();
		int iterations;
		do
		{
			iterations = tester._resultNumIterations;
			Engine.Frame();
		}
		while (tester._resultNumIterations != iterations);
		Console.WriteLine("path find: " + tester._resultNumIterations + " iterations, " + tester._framesTaken + " frames");
	}
}
