using LitJson;
using UnityEngine;

/// <summary>
/// Extension methods the project uses on JSON data, game objects and vectors.
/// </summary>
public static class Extensions
{
	/// Parses JSON text; null where the text is not JSON.
	public static JsonData LoadJson(this string json)
	{
		try
		{
			return JsonMapper.ToObject(json);
		}
		catch (System.Text.Json.JsonException)
		{
			return null;
		}
	}

	/// The value under key, or null where data is not an object or has no such key.
	public static JsonData TryGet(this JsonData data, string key)
	{
		if (data == null || !data.ContainsKey(key))
			return null;
		return data[key];
	}

	/// The names from the root of the hierarchy down to this object, joined by separator.
	public static string GetFullName(this GameObject go, char separator)
	{
		string fullName = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			fullName = t.name + separator + fullName;
		return fullName;
	}

	public static bool IsApproximately(this Vector3 a, Vector3 b, float tolerance)
	{
		return (a - b).sqrMagnitude <= tolerance * tolerance;
	}
}
