using System;
using UnityEngine;

/// <summary>
/// Where the user's records are saved. The active database here is the local one (LeaderboardType.LOCAL), kept in
/// PlayerPrefs: a leaderboard keeps the user's best score.
/// </summary>
public class DatabaseFacade
{
	private const string PREFS_PREFIX = "Leaderboard.";

	public UserData _userData = new UserData { _name = "Player" };

	public static DatabaseFacade Instance
	{
		get { return Facades<DatabaseFacade>.Instance; }
	}

	public void saveUserToAllActiveDatabases(UserData data, Action onSuccess, Action onFail)
	{
		string key = PREFS_PREFIX + data._data["leaderboardName"] + "." + data._name;
		int score = int.Parse(data._data["score"]);
		if (!PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) < score)
		{
			PlayerPrefs.SetInt(key, score);
		}
		if (onSuccess != null)
		{
			onSuccess();
		}
	}
}
