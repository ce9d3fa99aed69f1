using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Fighters;

// Sound as `[sound]` lines (mute, music per state, fighter sounds) and the touch controls of a phone, from the start.
[Collection("Engine")]
public class SoundTouchTests
{
	// What is printed while it runs.
	static string Printed(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Host.Run(command);
	}

	// Starts the game (as a phone would, or not) and takes a random team to the fight.
	static void StartFight(bool mobile = false)
	{
		Engine.Reset();
		Host.Start(mobile);
		Run("click Play", "click Random", "click Next", "wait 4.5");
	}

	static ActorFighter Player() { return Active(EAllegiance.PLAYER); }

	[Fact]
	public void MuteOnTheSelectScreenStopsTheSoundLinesAndUnmuteInTheFightBringsThemBack()
	{
		Engine.Reset();
		Host.Start();
		string muted = Printed(() => Run("click Play", "click Mute", "click Right", "click Random", "click Next", "wait 4.5"));
		string unmuted = Printed(() => Run("click Mute", "key Alpha2", "wait 0.5"));
		Assert.DoesNotContain("[sound]", muted);
		Assert.Contains("[sound] JUMP_", unmuted);
	}

	[Fact]
	public void MusicOfTheFrontEndThenInGameThenOfTheWin()
	{
		Engine.Reset();
		Assert.Contains("[sound] FrontEnd_DC", Printed(() => Host.Start()));
		Assert.Contains("[sound] InGame_DC", Printed(() => Run("click Play", "click Random", "click Next")));
		Run("wait 4.5");
		string ending = "";
		for (int i = 0; i < 3; i++)
		{
			KnockOut(EAllegiance.ENEMY);
			ending += Printed(() => Run("wait 4"));
		}
		Assert.Contains("[sound] Battle_Win", ending + Printed(() => Run("wait 4")));
	}

	[Fact]
	public void FighterSoundsPlayInTheFight()
	{
		StartFight();
		ActorFighter player = Player(), enemy = Active(EAllegiance.ENEMY);
		enemy._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		enemy.Teleport(new Vector3(2f, 0f, 0f), -Vector3.right);
		player.Teleport(new Vector3(1.2f, 0f, 0f), Vector3.right);
		string printed = Printed(() => Run("key Alpha3", "wait 0.5", "key Alpha2", "wait 0.5"));
		Assert.Contains("[sound] PUNCH_", printed);
		Assert.Contains("[sound] IMPACT_", printed);
		Assert.Contains("[sound] JUMP_", printed);
	}

	[Fact]
	public void AFighterSoundPlaysAgainOnceItHasEndedInTheKnockOutsSlowMotion()
	{
		StartFight();
		ManagerSoundFighter sounds = Player()._pSoundManager;
		Time.timeScale = 0.1f;	// as a knock-out slows the game
		string printed = Printed(() =>
		{
			sounds.PlaySfx(GameDefines.ESfxInstance.PUNCH);
			Run("wait 1.5");	// longer than the sound
			sounds.PlaySfx(GameDefines.ESfxInstance.PUNCH);
		});
		Time.timeScale = 1f;
		Assert.Equal(2, printed.Split("[sound] PUNCH_").Length - 1);
	}

	[Fact]
	public void AFighterSoundIsNotHeldBackByAnotherSoundPlayingAfterIt()
	{
		StartFight();
		ManagerSoundFighter sounds = Player()._pSoundManager;
		string printed = Printed(() =>
		{
			sounds.PlaySfx(GameDefines.ESfxInstance.JUMP);
			Run("wait 1.5");	// the jump's sound is over
			SFXTriggerManager.Instance.Fire("GUIPress");
			sounds.PlaySfx(GameDefines.ESfxInstance.JUMP);
		});
		Assert.Equal(2, printed.Split("[sound] JUMP_").Length - 1);
	}

	[Fact]
	public void OnAPhoneTheStickMovesThePlayerAndTheTouchButtonsJumpAttackAndSwap()
	{
		try
		{
			StartFight(true);
			ActorFighter player = Player();
			float x = player._pPosition.x;
			Run("drag Stick 20 0", "wait 1", "release Stick", "wait 0.5");
			Assert.True(player._pPosition.x > x + 1f);
			x = player._pPosition.x;
			Run("wait 1");
			Assert.Equal(x, player._pPosition.x, 2);
			Run("press Jump", "release Jump", "wait 0.3");
			Assert.True(player._pPosition.y > 1f);
			Run("wait 2", "press Attack", "release Attack", "wait 0.1");
			Assert.True(player._pIsAttacking);
			Run("wait 1", "press Swap", "release Swap", "wait 2");
			Assert.NotEqual(player, Player());

			// once the fight is over, touch drives nobody, as the keys don't
			player = Player();
			for (int i = 0; i < 3; i++)
			{
				KnockOut(EAllegiance.ENEMY);
				Run(i < 2 ? "wait 4" : "wait 0.5");
			}
			Vector3 at = player._pPosition;
			Run("press Jump", "release Jump", "drag Stick 20 0", "wait 1", "release Stick");
			Assert.Equal(at, player._pPosition);
		}
		finally
		{
			GameDefines.GlobalDefines.IS_MOBILE = false;
		}
	}
}
