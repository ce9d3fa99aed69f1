// Stand-in for UnityEngine.PlayerPrefs (the Unity engine): kept in PlayerPrefs.json in the working folder, written at
// each change, so that progress carries over between runs.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FILE_NAME = "PlayerPrefs.json";
		static Dictionary<string, string> _values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
				{
					_values = File.Exists(FILE_NAME)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FILE_NAME))
						: new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static string GetString(string key)
		{
			return Values.TryGetValue(key, out string value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			File.WriteAllText(FILE_NAME, JsonSerializer.Serialize(Values));
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static int GetInt(string key)
		{
			return Values.TryGetValue(key, out string value) && int.TryParse(value, out int i) ? i : 0;
		}

		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
	}
}
