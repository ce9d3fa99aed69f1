using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Object = UnityEngine.Object;

/// <summary>
/// Singleton, made on demand and kept across scene loads: the achievement stats and the achievements of the data file
/// Resources/DataAchievements.json, shaped as
///   { "stats": { "totalStuds": { "value": 0, "rule": "KEEP_HIGHEST" }, "Unlock01Studs": { "value": 500, "rule": "NO_RULE" } },
///     "achievements": [ { "name": "Unlock01", "category": "Unlocks",
///                         "rules": [ { "valAName": "totalStuds", "valBName": "Unlock01Studs" } ],
///                         "meta": { "NODEID": "...", "REWARD": "0", "PICKUP": "..." } } ] }
/// A stat change that touches an achievement tells the listeners it changed, or completed once all its rules hold.
/// Stats and completions are kept in PlayerPrefs so that progress carries over between runs.
/// </summary>
public class AchievementSystem : MonoBehaviour
{
	public interface IAchievementListener
	{
		void OnAchievementChanged(string achiName, Achievement achi);
		void OnAchievementCompleted(string achiName, Achievement achi);
	}

	private const string GAME_OBJECT_NAME_ACHIEVEMENT_SYSTEM = "xxxAchievementSystem";
	private const string JSON_FILENAME_ACHIEVEMENTS = "DataAchievements";
	private const string PREFS_KEY_STATS = "AchievementStats";
	private const string PREFS_KEY_COMPLETED = "AchievementsCompleted";
	private const char COMPLETED_SEPARATOR = ';';

	private static AchievementSystem _instance = null;
	private readonly List<IAchievementListener> _listeners = new List<IAchievementListener>();

	public AchievementStats stats;
	public Achievement[] achievements = new Achievement[0];

	public static AchievementSystem Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject holder = new GameObject(GAME_OBJECT_NAME_ACHIEVEMENT_SYSTEM);
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<AchievementSystem>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		stats = new AchievementStats(OnStatChanged);
		LoadData();
		loadAchievementsFromPrefs();
	}

	public void RegisterForNotifications(AchievementSystem.IAchievementListener listener)
	{
		_listeners.Add(listener);
	}

	public void saveAchievementsToPrefs()
	{
		PlayerPrefs.SetString(PREFS_KEY_STATS, stats.ToPrefsString());
		List<string> completedNames = new List<string>();
		foreach (Achievement achi in achievements)
		{
			if (achi.completed)
			{
				completedNames.Add(achi.achievementName);
			}
		}
		PlayerPrefs.SetString(PREFS_KEY_COMPLETED, string.Join(COMPLETED_SEPARATOR.ToString(), completedNames.ToArray()));
	}

	public void loadAchievementsFromPrefs()
	{
		stats.FromPrefsString(PlayerPrefs.GetString(PREFS_KEY_STATS));
		string[] completedNames = PlayerPrefs.GetString(PREFS_KEY_COMPLETED).Split(COMPLETED_SEPARATOR);
		foreach (Achievement achi in achievements)
		{
			achi.completed = Array.IndexOf(completedNames, achi.achievementName) >= 0;
		}
	}

	public bool HasAchievementCompleted(string achiName)
	{
		Achievement achi = Array.Find(achievements, a => a.achievementName == achiName);
		return achi != null && achi.completed;
	}

	public int[] GetAchievementIndexesInCategory(string category)
	{
		return GetAchievementIndexesInCategoryList(category).ToArray();
	}

	public List<int> GetAchievementIndexesInCategoryList(string category)
	{
		List<int> indexes = new List<int>();
		for (int i = 0; i < achievements.Length; ++i)
		{
			if (achievements[i].category == category)
			{
				indexes.Add(i);
			}
		}
		return indexes;
	}

	private void OnStatChanged(string statName)
	{
		_listeners.RemoveAll(l => l is Object && (Object)l == null);	// screens destroyed since they registered

		foreach (Achievement achi in achievements)
		{
			if (achi.completed || !achi.UsesStat(statName))
			{
				continue;
			}

			achi.completed = achi.RulesHold(stats);
			foreach (IAchievementListener listener in _listeners)
			{
				if (achi.completed)
				{
					listener.OnAchievementCompleted(achi.achievementName, achi);
				}
				else
				{
					listener.OnAchievementChanged(achi.achievementName, achi);
				}
			}
		}
	}

	private void LoadData()
	{
		TextAsset asset = Resources.Load(JSON_FILENAME_ACHIEVEMENTS, typeof(TextAsset)) as TextAsset;
		JsonData data = (asset != null) ? asset.text.LoadJson() : null;
		if (data == null)
		{
			return;
		}

		JsonData statsData = data["stats"];
		foreach (string name in statsData.Keys)
		{
			stats.DefineStat(name, (float)statsData[name]["value"],
				(EStatisticsRule)Enum.Parse(typeof(EStatisticsRule), (string)statsData[name]["rule"]));
		}

		JsonData achievementsData = data["achievements"];
		achievements = new Achievement[achievementsData.Count];
		for (int i = 0; i < achievements.Length; ++i)
		{
			JsonData achiData = achievementsData[i];
			JsonData rules = achiData["rules"];
			Achievement achi = new Achievement();
			achi.achievementName = (string)achiData["name"];
			achi.category = (string)achiData["category"];
			achi.rulePairs = new AchievementRulePair[rules.Count];
			for (int r = 0; r < rules.Count; ++r)
			{
				achi.rulePairs[r] = new AchievementRulePair { valAName = (string)rules[r]["valAName"], valBName = (string)rules[r]["valBName"] };
			}
			foreach (string key in achiData["meta"].Keys)
			{
				achi._meta[key] = (string)achiData["meta"][key];
			}
			achievements[i] = achi;
		}
	}
}
