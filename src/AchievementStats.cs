using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The named stats that achievements are judged on. Integer, float and boolean (1 or 0) stats are each kept as one
/// number; the stat's EStatisticsRule says how a value that is set is taken. A stat not in the data file is made
/// when first set, taking each value as set.
/// </summary>
public class AchievementStats
{
	private class Stat
	{
		public float _value;
		public float _startValue;
		public EStatisticsRule _rule = EStatisticsRule.OVERRIDE_ALWAYS;
	}

	private readonly Dictionary<string, Stat> _stats = new Dictionary<string, Stat>();
	private readonly Action<string> _onStatChanged;

	internal AchievementStats(Action<string> onStatChanged)
	{
		_onStatChanged = onStatChanged;
	}

	internal void DefineStat(string name, float startValue, EStatisticsRule rule)
	{
		_stats[name] = new Stat { _value = startValue, _startValue = startValue, _rule = rule };
	}

	public int GetStatInteger(string name)
	{
		return (int)GetStatFloat(name);
	}

	public void SetStatInteger(string name, int value)
	{
		SetStatFloat(name, value);
	}

	public float GetStatFloat(string name)
	{
		Stat stat;
		return _stats.TryGetValue(name, out stat) ? stat._value : 0.0f;
	}

	public void SetStatBoolean(string name, bool value)
	{
		SetStatFloat(name, value ? 1.0f : 0.0f);
	}

	public void SetStatFloat(string name, float value)
	{
		Stat stat = GetOrMake(name);
		float old = stat._value;
		switch (stat._rule)
		{
		case EStatisticsRule.INCREMENT:		stat._value += value; break;
		case EStatisticsRule.KEEP_HIGHEST:	stat._value = Math.Max(old, value); break;
		case EStatisticsRule.KEEP_LOWEST:	stat._value = Math.Min(old, value); break;
		case EStatisticsRule.MULTIPLY:		stat._value *= value; break;
		case EStatisticsRule.KEEP_IF_DIRTY:	if (old == stat._startValue) stat._value = value; break;	// once changed, kept
		case EStatisticsRule.NO_RULE:		break;	// a fixed value of the data file, such as an unlock's studs
		default:							stat._value = value; break;
		}

		if (stat._value != old)
		{
			_onStatChanged(name);
		}
	}

	// The stats that change, as JSON for PlayerPrefs (fixed values come from the data file each run).
	internal string ToPrefsString()
	{
		JsonData saved = new JsonData();
		saved.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<string, Stat> pair in _stats)
		{
			if (pair.Value._rule != EStatisticsRule.NO_RULE)
			{
				saved[pair.Key] = new JsonData(pair.Value._value);
			}
		}
		return saved.ToJson();
	}

	internal void FromPrefsString(string prefs)
	{
		JsonData saved = prefs.LoadJson();
		if (saved == null)
		{
			return;
		}
		foreach (string name in saved.Keys)
		{
			GetOrMake(name)._value = (float)saved[name];
		}
	}

	private Stat GetOrMake(string name)
	{
		Stat stat;
		if (!_stats.TryGetValue(name, out stat))
		{
			_stats[name] = stat = new Stat();
		}
		return stat;
	}
}
