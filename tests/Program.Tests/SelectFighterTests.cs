using UnityEngine;
using Xunit;

// The front end, team selection and the versus screen, driven from the start as a user would.
[Collection("Engine")]
public class SelectFighterTests
{
	// Starts the game afresh, runs the commands and gives what `show` prints.
	static string Play(params string[] commands)
	{
		Engine.Reset();
		Host.Start();
		foreach (string command in commands)
			Host.Run(command);
		return Host.Show();
	}

	[Fact]
	public void StartShowsTheFrontEndAndPlayReachesTeamSelection()
	{
		Assert.Contains("location FrontEnd", Play());
		Assert.Contains("location SelectFighter", Play("click Play"));
	}

	[Fact]
	public void SelectionShowsAHeroOfTheReleaseWithStatsAndSpecialMove()
	{
		string shown = Play("click Play");
		Assert.Contains("Name: \"AQUAMAN\"", shown);
		Assert.Contains("Life: \"4\"", shown);
		Assert.Contains("SpecialMove: \"TIDAL WAVE\"", shown);
		Assert.Contains("Left: button (disabled)", shown);
	}

	[Fact]
	public void LeftAndRightBrowseTheHeroes()
	{
		Assert.Contains("Name: \"BEAST BOY\"", Play("click Play", "click Right", "click Right"));
		Assert.Contains("Name: \"BATMAN\"", Play("click Play", "click Right", "click Right", "click Left"));
	}

	[Fact]
	public void CostumeTogglesOnlyWhereTheFighterHasOne()
	{
		Assert.DoesNotContain("Costume:", Play("click Play"));
		Assert.DoesNotContain("Pip0:", Play("click Play"));	// no costume pips either
		Assert.Contains("Name: \"SPACE BATMAN\"", Play("click Play", "click Right", "click Costume"));
		Assert.Contains("Name: \"BATMAN\"", Play("click Play", "click Right", "click Costume", "click Costume"));
		// a costume shown before Back is not the one the pips mark on the next visit
		Assert.Contains("Name: \"BATMAN\"\n  Strength: \"3\"\n  Speed: \"4\"\n  Life: \"3\"\n  SpecialMove: \"BATARANG STORM\"\n  CostumeBar: sprite CostumeBar\n  Pip0: sprite SelectedPip",
			Play("click Play", "click Right", "click Costume", "click Back", "click Play", "click Right"));
	}

	[Fact]
	public void AddFillsTeamSlotsAndRemoveEmptiesThem()
	{
		string shown = Play("click Play", "click Add", "click Right", "click Add", "click Remove1");
		Assert.Contains("Empty1: sprite EmptySlot", shown);
		Assert.Contains("Picture2: picture BATMAN", shown);
		Assert.DoesNotContain("Remove1:", shown);
		Assert.Contains("Add: button (disabled)", Play("click Play", "click Add"));
	}

	[Fact]
	public void FightIsEnabledOnlyWithAFullTeam()
	{
		Assert.Contains("Fight: button (disabled)", Play("click Play", "click Add", "click Right", "click Add"));
		Assert.Contains("Fight: button\n", Play("click Play", "click Add", "click Right", "click Add", "click Right", "click Add"));
	}

	[Fact]
	public void FightGoesToTheVersusScreenWithTheTeamAndThreeVillains()
	{
		string shown = Play("click Play", "click Add", "click Right", "click Add", "click Right", "click Add", "click Fight");
		Assert.Contains("location Verses", shown);
		Assert.Contains("Hero1: picture AQUAMAN", shown);
		Assert.Contains("Hero3: picture BEASTBOY", shown);
		for (int i = 1; i <= 3; i++)
			Assert.Matches("Villain" + i + ": picture (BLACK_MANTA|CAPTAIN_COLD|JOKER|SINESTRO|DARKSEID|GRODD)\n", shown);
	}

	[Fact]
	public void RandomPicksAFullTeamAndGoesToTheVersusScreen()
	{
		string shown = Play("click Play", "click Random");
		Assert.Contains("location Verses", shown);
		Assert.Matches("Hero3: picture [A-Z_]+\n", shown);
		Assert.Matches("Villain3: picture [A-Z_]+\n", shown);
	}

	[Fact]
	public void BackReturnsToTheFrontEnd()
	{
		Assert.Contains("location FrontEnd", Play("click Play", "click Back"));
	}
}
