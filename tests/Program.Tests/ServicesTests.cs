using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ServicesTests
{
	class Listener : AchievementSystem.IAchievementListener
	{
		public readonly List<string> _calls = new List<string>();

		public void OnAchievementChanged(string achiName, Achievement achi) { _calls.Add("changed " + achiName); }
		public void OnAchievementCompleted(string achiName, Achievement achi) { _calls.Add("completed " + achiName); }
	}

	static Achievement[] TestUnlock()
	{
		return new[] { new Achievement { achievementName = "TestUnlock", category = "Unlocks",
			rulePairs = new[] { new AchievementRulePair { valAName = "TestStuds", valBName = "TestUnlockStuds" } } } };
	}

	// No progress saved by earlier runs (the keys AchievementSystem keeps it under).
	static void StartWithoutProgress()
	{
		Engine.Reset();
		PlayerPrefs.SetString("AchievementStats", "");
		PlayerPrefs.SetString("AchievementsCompleted", "");
	}

	[Fact]
	public void DifficultyLearntInOneRunIsTheStartOfTheNext()
	{
		StartWithoutProgress();
		ManagerDifficulty._pInstance.OnFightComplete(true);	// a win: from 1.0 (the easiest AI) down to 0.915, saved

		Engine.Reset();
		ManagerDifficulty difficulty = ManagerDifficulty._pInstance;
		Engine.Frame();

		Assert.Equal(0.915f, difficulty._pMultiplier, 4);
		difficulty.OnFightComplete(false);	// a loss: easier again
		Engine.Frame();
		Assert.Equal(1f, difficulty._pMultiplier, 4);
	}

	[Fact]
	public void StudsReachingAnUnlockCompleteItOnceAndTheCompletionCarriesOver()
	{
		StartWithoutProgress();
		AchievementSystem system = AchievementSystem.Instance;
		system.stats.SetStatInteger("TestUnlockStuds", 100);
		system.stats.SetStatInteger("TestStuds", 0);
		system.achievements = TestUnlock();
		Listener listener = new Listener();
		system.RegisterForNotifications(listener);

		system.stats.SetStatInteger("TestStuds", 50);
		system.stats.SetStatInteger("TestStuds", 100);
		system.stats.SetStatInteger("TestStuds", 150);
		system.saveAchievementsToPrefs();

		Assert.Equal(new[] { "changed TestUnlock", "completed TestUnlock" }, listener._calls);
		Assert.Equal(new[] { 0 }, system.GetAchievementIndexesInCategory("Unlocks"));

		Engine.Reset();
		AchievementSystem next = AchievementSystem.Instance;
		next.achievements = TestUnlock();
		next.loadAchievementsFromPrefs();

		Assert.NotSame(system, next);
		Assert.True(next.HasAchievementCompleted("TestUnlock"));
		Assert.Equal(150, next.stats.GetStatInteger("TestStuds"));
	}
}
