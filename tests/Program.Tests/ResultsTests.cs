using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static Fighters;

// After the fight, from the start: the results tally, achievements and unlocks, the saved progress, the unlocks gallery.
[Collection("Engine")]
public class ResultsTests
{
	// No progress saved by earlier runs (the keys AchievementSystem, ResultsScreen and the local leaderboard keep it under).
	static void StartWithoutProgress()
	{
		Engine.Reset();
		PlayerPrefs.SetString("AchievementStats", "");
		PlayerPrefs.SetString("AchievementsCompleted", "");
		ObscuredPrefs.SetInt("HighScore", 0);
		PlayerPrefs.SetInt("Leaderboard.Total.Player", 0);
		Host.Start();
	}

	// Picks the first three heroes and fights; the side that loses is knocked out fighter by fighter.
	static void Fight(bool playerWins, int studsCollected = 0)
	{
		foreach (string command in new[] { "click Play", "click Add", "click Right", "click Add", "click Right", "click Add", "click Fight", "click Next" })
			Host.Run(command);
		Host.Run("wait 4.5");
		GameDefines.GlobalDefines._inGameStuds += studsCollected;
		for (int i = 0; i < 3; i++)
		{
			KnockOut(playerWins ? EAllegiance.ENEMY : EAllegiance.PLAYER);
			Host.Run("wait 4");
		}
		Host.Run("wait 2");
		Assert.Equal("Results", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	// Runs frames until the shown screens show the text (at most the seconds given).
	static bool WaitFor(string text, float seconds = 15f)
	{
		for (float t = 0f; t < seconds; t += 0.1f)
		{
			if (Host.Show().Contains(text))
				return true;
			Engine.Run(0.1f);
		}
		return false;
	}

	// The studs the tally adds up from a won fight: victory, studs collected, pick-up bonus, flawless.
	static int WonFightStuds()
	{
		return 100 + GameDefines.GlobalDefines._inGameStuds + GameDefines.GlobalDefines._pickUpsCollected * 25
			+ (ManagerFight._pInstance.GetTeamMembersAlive() == 3 ? 100 : 0);
	}

	[Fact]
	public void AWonFightIsTalliedWithItsAchievementsIntoTheStudProgress()
	{
		StartWithoutProgress();
		Fight(true);
		string shown = Host.Show();
		Assert.Contains("Victory: \"VICTORY!\"\n  Value: \"100\"", shown);
		Assert.Contains("Studs: \"STUDS COLLECTED\"\n  Value: \"" + GameDefines.GlobalDefines._inGameStuds + "\"", shown);
		Assert.Contains("Bonus: \"PICK-UP BONUS\"\n  Value: \"" + GameDefines.GlobalDefines._pickUpsCollected * 25 + "\"", shown);
		Assert.Contains("Flawless: \"FLAWLESS\"", shown);
		Assert.Contains("Retry: button (disabled)", shown);
		Assert.True(WaitFor("Continue: button\n"));
		Host.Run("click Continue");	// past the pop-up of the first unlock

		Assert.True(WaitFor("Name: \"FIRST VICTORY\"\n  Reward: \"100\""));
		Assert.True(WaitFor("Name: \"FLAWLESS VICTORY\"\n  Reward: \"250\""));
		Assert.True(WaitFor("Retry: button\n"));
		int total = WonFightStuds() + 100 + 250;
		Assert.Contains("StudBar: sprite StudBar fill " + ((total - 100) / 1900f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), Host.Show());
		Assert.Contains("StudProgress: \"" + total + " / 2000\"", Host.Show());
	}

	[Fact]
	public void ProgressIsSavedAndTheNextRunStartsFromIt()
	{
		StartWithoutProgress();
		Fight(true);
		int total = WonFightStuds() + 100 + 250;
		Assert.True(WaitFor("Continue: button\n"));
		Host.Run("click Continue");
		Assert.True(WaitFor("Retry: button\n"));
		Assert.Equal(total, ObscuredPrefs.GetInt("HighScore"));
		Assert.Equal(total, PlayerPrefs.GetInt("Leaderboard.Total.Player"));

		Engine.Reset();
		Host.Start();
		Assert.Equal(total, AchievementSystem.Instance.stats.GetStatInteger("totalStuds"));
		Fight(false);
		Assert.Contains("Victory: \"DEFEAT!\"", Host.Show());
		Assert.True(WaitFor("Retry: button\n"));
		Assert.DoesNotContain("Continue", Host.Show());
		AchievementSystem achievements = AchievementSystem.Instance;
		Assert.Equal(2, achievements.stats.GetStatInteger("FightCount"));
		Assert.True(achievements.HasAchievementCompleted("WinBattle"));
		Assert.True(achievements.HasAchievementCompleted("Unlock04"));
		Assert.Equal(total, ObscuredPrefs.GetInt("HighScore"));	// the lower score of the lost fight is not kept
	}

	[Fact]
	public void AnUnlockPopsUpAndLeadsToTheUnlockedScreen()
	{
		StartWithoutProgress();
		Fight(true);
		Assert.True(WaitFor("Name: \"HAMMER\"\n  Item: sprite HAMMER"));
		Assert.Contains("StudProgress: \"100 / 2000\"", Host.Show());
		Host.Run("click Unlocked");
		Assert.Contains("location Unlocked\nscreen UnlockedScreen\n  Title: \"UNLOCKED!\"\n  Item: \"HAMMER\"", Host.Show());
		Host.Run("click Next");
		Assert.Equal("SelectFighter", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	[Fact]
	public void TheStudBarIsFullWhenTheTallyStopsAtAnUnlock()
	{
		StartWithoutProgress();
		Fight(false, 150);
		Assert.True(WaitFor("Name: \"HAMMER\""));
		Assert.Contains("StudBar: sprite StudBar\n  StudProgress: \"100 / 100\"", Host.Show());	// full
	}

	[Fact]
	public void LeavingThroughTheUnlockPopUpSavesTheTallyAndLeavesThePopUpClosedForTheNextResults()
	{
		StartWithoutProgress();
		Fight(true);
		int total = WonFightStuds() + 100 + 250;
		Assert.True(WaitFor("Continue: button\n"));
		Host.Run("click Unlocked");
		Assert.Equal(total, ObscuredPrefs.GetInt("HighScore"));
		AchievementSystem.Instance.loadAchievementsFromPrefs();	// what is saved
		Assert.Equal(total, AchievementSystem.Instance.stats.GetStatInteger("totalStuds"));
		Host.Run("click Next");
		Fight(false);
		Assert.DoesNotContain("NEW ITEM UNLOCKED!", Host.Show());
	}

	[Fact]
	public void RetryStartsAFreshFightAndNextGoesToTeamSelection()
	{
		StartWithoutProgress();
		Fight(false);
		Assert.True(WaitFor("Retry: button\n"));
		Host.Run("click Retry");
		Assert.Equal("Verses", Facades<FlowFacade>.Instance.CurrentLocation);
		Host.Run("click Next");
		Host.Run("wait 1");
		Assert.Equal("Game", Facades<FlowFacade>.Instance.CurrentLocation);
		Assert.False(ManagerFight._pInstance._pHasFinished);
		Assert.Equal(3, ManagerFight._pInstance.GetTeamMembersAlive());

		Host.Run("wait 3.5");
		for (int i = 0; i < 3; i++)
		{
			KnockOut(EAllegiance.ENEMY);
			Host.Run("wait 4");
		}
		Assert.True(WaitFor("Victory: \"VICTORY!\""));
		Assert.True(WaitFor("Continue: button\n"));
		Host.Run("click Continue");
		Assert.True(WaitFor("Next: button\n"));
		Host.Run("click Next");
		Assert.Equal("SelectFighter", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	[Fact]
	public void TheUnlocksGalleryShowsLockStateAndProgress()
	{
		StartWithoutProgress();
		AchievementSystem.Instance.stats.SetStatInteger("totalStuds", 2500);	// past the hammer's and the spear's studs
		Facades<FlowFacade>.Instance.FollowLink("Unlocks");
		string shown = Host.Show();
		Assert.Contains("StudBar: sprite StudBar fill 0.50\n  StudProgress: \"2500 / 3000\"", shown);
		Assert.Contains("Name: \"HAMMER\"\n  Studs: \"100\"\n  Icon: sprite SPEAR", shown);
		Assert.Contains("Name: \"SPEAR\"\n  Studs: \"2000\"\n  Icon: sprite FLOWERS", shown);
		Assert.Contains("Name: \"FLOWERS\"\n  Studs: \"3000\"\n  Locked: sprite Locked", shown);
		Assert.Contains("Name: \"MALLET\"\n  Studs: \"10000\"\n  Locked: sprite Locked", shown);
		Assert.DoesNotContain("KATANA", shown);	// a Marvel item, not in the DC game
		foreach (int i in AchievementSystem.Instance.GetAchievementIndexesInCategory("Unlocks"))	// the studs boxes drop it from
		{
			Achievement unlock = AchievementSystem.Instance.achievements[i];
			Assert.Equal(ActorPickUp.RequiredStuds(PoolPickUp.GetTypeFromString(unlock.GetMetaString("PICKUP"))),
				AchievementSystem.Instance.stats.GetStatInteger(unlock.rulePairs[0].valBName));
		}
		AchievementSystem.Instance.stats.SetStatBoolean("BattleWon", true);
		Host.Run("click Achievements");
		shown = Host.Show();
		Assert.Contains("Name: \"FIRST VICTORY\"\n  Description: \"Win a battle.\"\n  Stud: sprite Stud\n  Reward: \"100\"\n  Open: sprite", shown);
		Assert.Contains("Reward: \"250\"\n  Locked: sprite Locked", shown);	// FLAWLESS VICTORY, not won
		Host.Run("click Back");
		Host.Run("click Back");
		Assert.Equal("FrontEnd", Facades<FlowFacade>.Instance.CurrentLocation);
	}
}
