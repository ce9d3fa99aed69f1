// Stand-in for UnityEngine.Input and KeyCode (the Unity engine): key states set by the host (SetKey), read by the game.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		A = 97,
		D = 100,
		S = 115,
		W = 119,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F2 = 283
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _heldLastFrame = new HashSet<KeyCode>();

		// Not Unity API: the host presses (true) or releases (false) a key before the next frame.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				_held.Add(key);
			else
				_held.Remove(key);
		}

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _held.Contains(key) && !_heldLastFrame.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_held.Contains(key) && _heldLastFrame.Contains(key); }

		internal static void EndFrame()
		{
			_heldLastFrame.Clear();
			_heldLastFrame.UnionWith(_held);
		}

		internal static void Reset()
		{
			_held.Clear();
			_heldLastFrame.Clear();
		}
	}
}
