using System;
using System.Collections.Generic;

/// <summary>
/// An achievement from the achievements data file: completed once all its rule pairs hold. Meta strings (NODEID,
/// REWARD, PICKUP) carry what the screens show and award.
/// </summary>
public class Achievement
{
	public bool completed;
	public string achievementName;
	public string category;
	public AchievementRulePair[] rulePairs = new AchievementRulePair[0];
	internal Dictionary<string, string> _meta = new Dictionary<string, string>();

	public string GetMetaString(string key)
	{
		string value;
		return _meta.TryGetValue(key, out value) ? value : string.Empty;
	}

	internal bool UsesStat(string statName)
	{
		return Array.Exists(rulePairs, p => p.valAName == statName || p.valBName == statName);
	}

	internal bool RulesHold(AchievementStats stats)
	{
		return Array.TrueForAll(rulePairs, p => p.Holds(stats));
	}
}
