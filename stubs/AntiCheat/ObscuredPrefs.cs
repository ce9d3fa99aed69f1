// Stand-in for ObscuredPrefs of the Code Stage Anti-Cheat Toolkit: prefs kept hidden from casual editing. Here they
// are kept in UnityEngine.PlayerPrefs, under their own keys, without the toolkit's encryption.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		const string PREFIX = "Obscured.";

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(PREFIX + key); }
		public static int GetInt(string key) { return PlayerPrefs.GetInt(PREFIX + key); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(PREFIX + key, value); }
	}
}
