using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Fighters;
using GameDefines;

// Around the fight, run from the start: the pause, the info pages, the tutorial and the front end's buttons.
[Collection("Engine")]
public class PauseInfoTutorialTests : IDisposable
{
	// A tutorial left running would gate the next test's fight.
	public void Dispose()
	{
		GlobalDefines._pTutorialActive = false;
	}

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }

	// From the start through the flow's clicks to the fight, past its countdown.
	static void StartAndClick(params string[] buttons)
	{
		Engine.Reset();
		Host.Start();
		foreach (string button in buttons)
			Assert.True(Host.Click(button), button);
		Host.Run("wait 4.5");
	}

	[Fact]
	public void PauseHoldsTheFightResumeLetsItGoOnAndQuitLeavesForTheFrontEnd()
	{
		StartAndClick("Play", "Add", "Right", "Add", "Right", "Add", "Fight", "Next");
		ActorFighter player = Active(EAllegiance.PLAYER), enemy = Active(EAllegiance.ENEMY);
		Host.Run("click Pause");
		Assert.Equal("Paused", Location);
		Vector3 playerAt = player._pPosition, enemyAt = enemy._pPosition;
		float time = Time.time;
		Host.Run("hold D 1");
		Host.Run("wait 2");
		Assert.Equal(playerAt, player._pPosition);
		Assert.Equal(enemyAt, enemy._pPosition);
		Assert.Equal(time, Time.time);

		Host.Run("click Resume");
		Assert.Contains("Countdown: \"3\"", Host.Show());
		Host.Run("wait 4.5");
		Assert.False(GlobalDefines._pPauseScreenActive);
		Host.Run("hold D 1");
		Assert.True(player._pPosition.x > playerAt.x + 0.5f);

		Host.Run("click Pause");
		Host.Run("click Quit");
		Assert.Equal("FrontEnd", Location);
		Assert.Null(Active(EAllegiance.PLAYER));
	}

	[Fact]
	public void APauseInTheCountdownCountsAgainFromThree()
	{
		Engine.Reset();
		Host.Start();
		foreach (string button in new[] { "Play", "Random", "Next" })
			Host.Run("click " + button);
		Host.Run("wait 2.2");
		Host.Run("click Pause");	// the countdown shows "1" by now
		Host.Run("click Resume");
		Assert.Contains("Countdown: \"3\"", Host.Show());
	}

	[Fact]
	public void QuittingWhileTheFinishMessageShowsDoesNotEndTheNextFight()
	{
		StartAndClick("Play", "Random", "Next");
		for (int i = 0; i < 3; i++)
		{
			KnockOut(EAllegiance.ENEMY);
			Host.Run(i < 2 ? "wait 4" : "wait 1");
		}
		Assert.Contains("FinishMessage:", Host.Show());
		Host.Run("click Pause");
		Host.Run("click Quit");
		foreach (string button in new[] { "Play", "Random", "Next" })
			Host.Run("click " + button);
		Host.Run("wait 10");
		Assert.Equal("Game", Location);
	}

	// Pause and Quit, then the next fight with the team picked at these places of the select list
	static void QuitAndFightAgain(params string[] teamClicks)
	{
		Host.Run("click Pause");
		Host.Run("click Quit");
		foreach (string button in new[] { "Play" }.Concat(teamClicks).Concat(new[] { "Next" }))
			Host.Run("click " + button);
	}

	[Fact]
	public void QuittingDuringAKnockOutLeavesTheNextFightWhole()
	{
		StartAndClick("Play", "Random", "Next");
		ActorFighter enemy = Active(EAllegiance.ENEMY), player = Active(EAllegiance.PLAYER);
		enemy._pHitManager.OnDefensiveBoxHit(player._pIdActor, 0, enemy._pHealth + 1f, 5f, enemy._pPosition, Vector3.right);
		Host.Run("wait 0.3");	// in the knock-out's slow motion
		QuitAndFightAgain("Random");
		Host.Run("wait 4.5");
		enemy = Active(EAllegiance.ENEMY);
		Assert.True(enemy._pIsFighting);
		Assert.Equal(ManagerFight._pInstance._pTeamEnemy1, enemy._pTypeFighter);
	}

	[Fact]
	public void QuittingDuringTheSpecialMoveLeavesOneFighterASideInTheNextFight()
	{
		StartAndClick("Play", "Add", "Right", "Add", "Right", "Add", "Fight", "Next");	// AQUAMAN leads
		ManagerFight._pInstance.RegisterSuperCollected(Active(EAllegiance.PLAYER)._pIdActor, EAllegiance.PLAYER, 100f);
		Host.Run("key Alpha1");
		Host.Run("wait 2");
		QuitAndFightAgain("Right", "Add", "Left", "Add", "Right", "Right", "Add", "Fight");	// BATMAN leads
		Host.Run("wait 4.5");
		Assert.Single(ActorFighter._pListActorsFighter, fighter => fighter._pIsInUse && fighter._pIsFighting && fighter._pBrain._pAllegiance == EAllegiance.PLAYER);
	}

	[Fact]
	public void ATagPressedBeforeAQuitIsNotMadeInTheNextFight()
	{
		StartAndClick("Play", "Add", "Right", "Add", "Right", "Add", "Fight", "Next");
		Host.Run("key Alpha2");
		Host.Run("wait 0.1");
		Host.Run("key Alpha1");	// in the air: kept for when it lands
		Host.Run("wait 0.1");
		QuitAndFightAgain("Add", "Right", "Add", "Right", "Add", "Fight");
		Host.Run("wait 4.5");
		Assert.False(GlobalDefines._taggedTeamMate);
		Assert.Equal(EFighters.AQUAMAN, Active(EAllegiance.PLAYER)._pTypeFighter);
	}

	[Fact]
	public void InfoShowsTheTopicsPagesFromTheStrings()
	{
		StartAndClick("HowToPlay");
		string shown = Host.Show();
		Assert.Contains("location Info.HowToPlay", shown);
		Assert.Contains("Title: \"HOW TO PLAY\"", shown);
		Assert.Contains(LocalisationFacade.Instance.GetString("HowToPlay.Text_01") + " \n\n", shown);
		Assert.Contains(LocalisationFacade.Instance.GetString("HowToPlay.Text_04") + "\"", shown);
		Host.Run("click Back");
		Assert.Equal("FrontEnd", Location);
	}

	[Fact]
	public void TheTutorialRunsItsStagesWithTheInputGateAndEnds()
	{
		StartAndClick("Tutorial", "Next", "Next");
		ActorFighter player = Active(EAllegiance.PLAYER);
		Assert.Equal(EFighters.BATMAN, player._pTypeFighter);
		Assert.Contains("TutorialText: \"" + LocalisationFacade.Instance.GetString("Tutorial.Movement"), Host.Show());
		// stage 1 allows only moving: the jump key does nothing
		Host.Run("key Alpha2");
		Host.Run("wait 0.3");
		Assert.Equal(0f, player._pPosition.y, 2);
		foreach (string key in new[] { "W", "S", "A", "D" })
			Host.Run("hold " + key + " 0.2");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Jump"), Host.Show());
		Host.Run("key Alpha2");
		Host.Run("wait 0.3");
		Host.Run("key Alpha2");
		Host.Run("wait 2");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Attack"), Host.Show());
		for (int i = 0; i < 8; i++)
		{
			Host.Run("key Alpha3");
			Host.Run("wait 0.25");
		}
		Host.Run("wait 1");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Charge"), Host.Show());
		Host.Run("hold Alpha3 1.5");
		Host.Run("wait 1");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Swap"), Host.Show());
		Host.Run("key Alpha1");
		Host.Run("wait 3");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Studs"), Host.Show());
		Host.Run("wait 1");
		player = Active(EAllegiance.PLAYER);
		ActorBaseProject stud = ActorBaseProject._pListActorsProject.Find(a => a is ActorPickUp && a._pIsInUse);
		player.Teleport(stud._pPosition - new Vector3(0f, stud._pPosition.y, 0f), Vector3.right);
		Host.Run("wait 1.5");
		Assert.Contains(LocalisationFacade.Instance.GetString("Tutorial.Super"), Host.Show());
		Host.Run("wait 3");
		Host.Run("key Alpha1");
		Host.Run("wait 20");
		Assert.False(GlobalDefines._pTutorialActive);
		Assert.True(GlobalDefines._pTutorialFinishedOnce);
	}

	[Fact]
	public void TheTutorialsTeamIsNotARandomOneLeftFromAQuitFight()
	{
		StartAndClick("Play", "Random", "Next");
		Host.Run("click Pause");
		Host.Run("click Quit");
		foreach (string button in new[] { "Tutorial", "Next", "Next" })
			Host.Run("click " + button);
		Assert.False(GlobalDefines._randomTeam);	// no LUCK OF THE DRAW for winning it
	}

	[Fact]
	public void QuittingTheTutorialFromThePauseStopsIt()
	{
		StartAndClick("Tutorial", "Next", "Next");
		Host.Run("click Pause");
		Host.Run("click Quit");
		Host.Run("wait 0.1");
		Assert.Equal("FrontEnd", Location);
		Assert.False(GlobalDefines._pTutorialActive);
	}

	[Fact]
	public void TheFrontEndsButtonsReachTheirLocations()
	{
		foreach (string[] button in new[] { new[] { "Tutorial", "Tutorial" }, new[] { "Unlocks", "Unlocks" }, new[] { "HowToPlay", "Info.HowToPlay" } })
		{
			Engine.Reset();
			Host.Start();
			Host.Run("click " + button[0]);
			Assert.Equal(button[1], Location);
		}
	}
}
