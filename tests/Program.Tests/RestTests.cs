using System;
using System.IO;
using UnityEngine;
using Xunit;

// The parts no screen reaches: the build's info, the encryption of saved text and the development harnesses, set up
// as the host's example (RestExample) sets them up.
[Collection("Engine")]
public class RestTests
{
	// What the example's command lines print.
	static string Output(params string[] lines)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			foreach (string line in lines)
				Assert.True(RestExample.Run(line.Split(' ')));
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	// AQUAMAN, BATMAN and BEASTBOY in the arena, the countdown over.
	static void StartFight()
	{
		Engine.Reset();
		Host.Start();
		foreach (string line in new[] { "click Play", "click Add", "click Right", "click Add", "click Right", "click Add", "click Fight", "click Next", "wait 4.5" })
			Host.Run(line);
	}

	static ActorFighter Player()
	{
		ActorBase player = null;
		ActorBase.FindActor(GameDefines.GlobalDefines._pPlayerIdActor, ref player);
		return (ActorFighter)player;
	}

	[Fact]
	public void BambooReadsTheBuildInfoAndItsDefaultsForWhatTheBuildDidNotSet()
	{
		Assert.Equal("Program (local build)", Bamboo.JOB);
		Assert.Equal(768, Bamboo.HEIGHT);
		Assert.False(Bamboo.SPLIT_APK);
		Assert.Equal("Plan info not found.", Bamboo.BAMBOO_PLAN);
		Assert.Equal("", Bamboo.CERTIFICATE);
	}

	[Fact]
	public void EncryptedTextHidesTheTextAndDecryptsBackToIt()
	{
		MirevexEncryption encryption = new MirevexEncryption("Save");
		string saved = encryption.Encrypt("{\"studs\":150}");

		Assert.DoesNotContain("studs", saved);
		Assert.Equal("{\"studs\":150}", encryption.Decrypt(saved));
	}

	[Fact]
	public void FastDragTestLogsTheTouchMessagesOfNgui()
	{
		Engine.Reset();
		Assert.Equal("ON PRESS - True\nON DRAG -START-\nON DRAG - (3.0, 4.0)\nON DRAG -END-\nON PRESS - False\n", Output("dragtest 3 4"));
		Assert.Equal("ON PRESS - True\nON PRESS - False\nON CLICK\n", Output("dragtest 0 0"));
	}

	[Fact]
	public void ASabreHolstersAndIsDrawnAgainOverItsHolsterTime()
	{
		Engine.Reset();
		Assert.Equal("[sabre] holster: 1.00 0.75 0.50 0.25 0.00 0.00\n[sabre] unholster: 0.00 0.25 0.50 0.75 1.00 1.00\n", Output("sabre"));
	}

	[Fact]
	public void PathFindTesterRunsAPathFindStepByStepToItsEnd()
	{
		Engine.Reset();
		GameObject go = new GameObject("LevelMap");
		go.SetActive(false);
		LevelMap map = go.AddComponent<LevelMap>();
		map._numCellsX = 5;
		map._numCellsZ = 4;
		go.SetActive(true);

		Assert.Equal("path find: 8 iterations, 8 frames\n", Output("pathtest 0 0 4 3"));
	}

	// CharacterSwapperCombatArena.Start initialises the fighter it takes from the pool, as ManagerFight does: without
	// that the held fighter never runs, so the swap undoes itself on the next frame.
	[Fact]
	public void CharacterSwapperHandsItsFighterToThePlayerWhoWalksIntoIt()
	{
		StartFight();
		ActorFighter first = Player();
		Output("swapper SUPERMAN -2 0");
		Host.Run("hold D 1");	// AQUAMAN walks into it from (-4, 0, 0); SUPERMAN walks on from (-2, 0, 3.5)

		ActorFighter held = Player();
		Assert.Equal(GameDefines.EFighters.SUPERMAN, held._pTypeFighter);
		Assert.Equal(3.5f, held._pPosition.z, 1);
		Assert.True(held._pPosition.x > -1f);
		Assert.False(first._pIsPlayer);
		Assert.Equal(new Vector3(-2f, 0f, 0f), first._pPosition);
	}

	[Fact]
	public void CombatArenaCameraFollowsThePlayerForTheAi()
	{
		StartFight();
		Output("debugcamera");
		Host.Run("hold D 1");

		Camera camera = GameDefines.GlobalDefines._pActiveCameraDebug;
		Assert.Equal("CameraCombatArena", camera.name);
		Assert.Equal(10f, (Player()._pPosition - camera.transform.position).magnitude, 3);
		Assert.True(camera.transform.forward == (Player()._pPosition - camera.transform.position).normalized);	// as the engine compares
	}
}
