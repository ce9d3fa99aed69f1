using UnityEngine;
using Xunit;
using static Fighters;

// The fight, run from the start: AQUAMAN, BATMAN and BEASTBOY against three villains picked by the game.
[Collection("Engine")]
public class FightTests
{
	// Picks the heroes at these places of the select screen's list (AQUAMAN, BATMAN, BEASTBOY ... SUPERMAN is 6).
	static void StartFight(bool waitForCountdown = true, params int[] heroes)
	{
		Engine.Reset();
		Host.Start();
		Host.Run("click Play");
		int shown = 0;
		foreach (int hero in heroes.Length > 0 ? heroes : new[] { 0, 1, 2 })
		{
			for (; shown != hero; shown += hero > shown ? 1 : -1)
				Host.Run(hero > shown ? "click Right" : "click Left");
			Host.Run("click Add");
		}
		Host.Run("click Fight");
		Host.Run("click Next");
		if (waitForCountdown)
			Host.Run("wait 4.5");
	}

	// The enemy stands still (its brain has no behaviours) right in front of the player.
	static ActorFighter FaceStillEnemy(float distance)
	{
		ActorFighter player = Active(EAllegiance.PLAYER), enemy = Active(EAllegiance.ENEMY);
		enemy._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		enemy.Teleport(new Vector3(2f, 0f, 0f), -Vector3.right);
		player.Teleport(new Vector3(2f - distance, 0f, 0f), Vector3.right);
		Engine.Frame();
		return enemy;
	}

	[Fact]
	public void CountdownRunsAndThenTheFightBegins()
	{
		StartFight(false);
		Assert.Contains("Countdown: \"3\"", Host.Show());
		Host.Run("hold D 1");
		float x = Active(EAllegiance.PLAYER)._pPosition.x;
		Assert.Equal(-4f, x, 2);
		Host.Run("wait 2.5");
		Assert.Contains("CountdownFinal: sprite Fight", Host.Show());
		Host.Run("hold D 1.5");
		Assert.True(Active(EAllegiance.PLAYER)._pPosition.x > x + 1f);
	}

	[Fact]
	public void TurningRightRoundKeepsTheFighterUpright()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER);	// facing +x
		Input.SetKey(KeyCode.A, true);
		for (int i = 0; i < 40; i++)
		{
			Engine.Frame();
			Assert.Equal(0f, player._pForward.y, 2);
		}
		Input.SetKey(KeyCode.A, false);
		Assert.True(player._pForward.x < -0.9f);
	}

	[Fact]
	public void AFighterSlidingAlongTheArenasEdgeGoesAtItsShareOfItsSpeed()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER);
		Active(EAllegiance.ENEMY)._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		player.Teleport(new Vector3(0f, 0f, 7.5f), Vector3.right);
		Input.SetKey(KeyCode.W, true);	// on a slant into the far edge: it slides along it
		Input.SetKey(KeyCode.D, true);
		Engine.Run(1f);
		Input.SetKey(KeyCode.W, false);
		Input.SetKey(KeyCode.D, false);
		float share = player._pVelocity.magnitude / player._pController._pSpeedCurrent;
		Assert.InRange(share, 0.5f, 0.9f);	// held back by the edge
		Assert.Equal(share, player._pBrain._pSpeedNormalised, 3);
	}

	[Fact]
	public void KeysJumpAndJumpAgainInTheAir()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER);
		Host.Run("key Alpha2");
		Host.Run("wait 0.3");
		float firstJump = player._pPosition.y;
		Host.Run("key Alpha2");
		Host.Run("wait 0.3");
		Assert.True(firstJump > 1f);
		Assert.True(player._pPosition.y > firstJump + 0.5f);
		Host.Run("wait 2");
		Assert.Equal(0f, player._pPosition.y, 2);
	}

	[Fact]
	public void FlyingFistsReachAnEnemyOutOfKickingRangeAfterAJumpOrADoubleJump()
	{
		StartFight(true, 6, 0, 1);	// SUPERMAN's air attack
		foreach (int jumps in new[] { 1, 2 })
		{
			ActorFighter enemy = FaceStillEnemy(6f);
			float health = enemy._pHealth;
			for (int i = 0; i < jumps; i++)
			{
				Host.Run("key Alpha2");
				Host.Run("wait 0.25");
			}
			Host.Run("key Alpha3");
			Host.Run("wait 2");
			Assert.True(enemy._pHealth < health);
			Assert.Equal(0f, Active(EAllegiance.PLAYER)._pPosition.y, 2);
		}
	}

	[Fact]
	public void TheFlyingKickDivesAtAnEnemyInKickingRange()
	{
		StartFight(true, 0, 1, 2);	// AQUAMAN's air attack
		foreach ((float distance, string wait) in new[] { (3f, "0.2"), (0.6f, "0.4") })	// further off, and close under a high jump
		{
			ActorFighter enemy = FaceStillEnemy(distance);
			float health = enemy._pHealth;
			Host.Run("key Alpha2");
			Host.Run("wait " + wait);
			Host.Run("key Alpha3");
			Host.Run("wait 1.5");
			Assert.True(enemy._pHealth < health);
		}
	}

	[Fact]
	public void DarkseidsChargedEyeLaserHitsAPlayerClose()
	{
		Engine.Reset();
		Host.Start();
		Random.Range(0f, 1f);	// the villains that the random team meets: DARKSEID first
		foreach (string command in new[] { "click Play", "click Random", "click Next", "wait 4.5" })
			Host.Run(command);
		ActorFighter player = Active(EAllegiance.PLAYER), enemy = Active(EAllegiance.ENEMY);
		Assert.Equal(GameDefines.EFighters.DARKSEID, enemy._pTypeFighter);
		enemy._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		player.Teleport(new Vector3(2f, 0f, 0f), -Vector3.right);
		enemy.Teleport(new Vector3(0.5f, 0f, 0f), Vector3.right);
		float health = player._pHealth;
		for (int i = 0; i < 90; i++)
		{
			enemy._pInput.SetInput(EInput.ATTACK_CHARGE, 1f);	// held, as the AI holds it
			Engine.Frame();
		}
		Host.Run("wait 2");
		Assert.True(player._pHealth < health);
	}

	[Fact]
	public void TheInAirEyeLaserAimsDownAtANearEnemy()
	{
		StartFight(true, 3, 0, 1);	// CYBORG's air charge
		ActorFighter enemy = FaceStillEnemy(2.5f);
		float health = enemy._pHealth;
		Host.Run("key Alpha2");
		Host.Run("hold Alpha3 0.9");
		Assert.True(Active(EAllegiance.PLAYER)._pPosition.y > 1f);
		Assert.True(enemy._pHealth < health);	// hit from the air, not by the flat sweep as the fighter lands
		Host.Run("wait 1");	// the held charge runs out before the next test
	}

	[Fact]
	public void TheSmashDownFromALowJumpHitsAndSpendsTheChargeHeldIntoIt()
	{
		StartFight(true, 7, 0, 2);	// WONDER WOMAN's air charge
		FaceStillEnemy(2f);
		ActorFighter player = Active(EAllegiance.PLAYER);
		Host.Run("key Alpha2");
		Host.Run("wait 0.45");	// falling again
		ActorFighter enemy = Active(EAllegiance.ENEMY);
		float health = enemy._pHealth;
		Host.Run("hold Alpha3 0.4");
		for (int i = 0; i < 120; i++)
		{
			Engine.Frame();
			Assert.IsNotType<MoveAttackCharge>(player._pMovementSystem._pCurrentMove);
		}
		Assert.True(enemy._pHealth < health);	// the smash's blow, from a low jump too
	}

	[Fact]
	public void AttacksChainCrumpleTheEnemyAndDropStudsForTheSuperBar()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(0.8f);
		float health = enemy._pHealth;
		for (int i = 0; i < 8; i++)
		{
			Host.Run("key Alpha3");
			Host.Run("wait 0.25");
		}
		Assert.True(enemy._pHealth < health - 10f);
		Assert.Contains("HealthEnemy: sprite HealthBar fill", Host.Show());
		Assert.IsType<MoveCrumple>(enemy._pMovementSystem._pCurrentMove);
		Host.Run("wait 1");
		ActorBaseProject stud = ActorBaseProject._pListActorsProject.Find(a => a is ActorPickUp && a._pIsInUse);
		Active(EAllegiance.PLAYER).Teleport(stud._pPosition - new Vector3(0f, stud._pPosition.y, 1f), Vector3.right);
		Host.Run("wait 1.5");
		Assert.True(ManagerFight._pInstance.GetSuperValueForTeam(EAllegiance.PLAYER) > 0f);
	}

	[Fact]
	public void HeldAttackChargesAndFiresAProjectileThatHits()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(4f);
		float health = enemy._pHealth;
		Host.Run("hold Alpha3 1.5");
		Host.Run("wait 1");
		Assert.True(enemy._pHealth < health);
	}

	[Fact]
	public void ChargeAttacksFireLasersAndAreaDamageThatHit()
	{
		StartFight(true, 6, 7, 0);
		ActorFighter enemy = FaceStillEnemy(4f);
		float health = enemy._pHealth;
		Host.Run("hold Alpha3 1.5");
		Host.Run("wait 1");
		Assert.True(enemy._pHealth < health);

		StartFight(true, 2, 3, 4);
		enemy = FaceStillEnemy(1.5f);
		health = enemy._pHealth;
		Host.Run("hold Alpha3 1.5");
		Host.Run("wait 1");
		Assert.True(enemy._pHealth < health);
	}

	[Fact]
	public void ALaserHurtsAnEnemyOnlyWhileItStandsInTheBeamAheadOfItsStart()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(4f);	// at x 2
		float health = enemy._pHealth;
		GameObject origin = new GameObject("LaserOrigin");
		origin.transform.position = new Vector3(5f, enemy._pTargetPos.y, 0f);
		ActorLaser laser;
		PoolLaser._pInstance.GetInstance(GameDefines.ELaserType.SINGLE_MASSIVE_COLUMN_RED, out laser);
		laser.SetUpForUse(origin.transform, Vector3.right, EAllegiance.PLAYER, -1);
		Host.Run("wait 0.5");
		Assert.Equal(health, enemy._pHealth);	// 3 m behind the start of the beam
		enemy.Teleport(new Vector3(8f, 0f, 0f), -Vector3.right);
		Host.Run("wait 0.5");
		Assert.True(enemy._pHealth < health);
		health = enemy._pHealth;
		enemy.Teleport(new Vector3(8f, 0f, 6f), -Vector3.right);	// out of the beam while it still shines
		Host.Run("wait 1");
		Assert.Equal(health, enemy._pHealth);
	}

	[Fact]
	public void AnAreaHitBetweenItsInnerAndOuterRadiusDoesPartOfItsDamage()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(4f);
		float health = enemy._pHealth;
		Vector3 box = enemy._pHitManager._boxDefend[0]._centre.position;
		Referee._pInstance.RegisterPointSource(box + new Vector3(2.5f, 0f, 0f), 2f, 3f, 10f, 0f, 0, 0, -1, EAllegiance.PLAYER);
		Assert.Equal(5.5f, health - enemy._pHealth, 2);	// 1 - (2.5² - 2²) / (3² - 2²) of it
	}

	[Fact]
	public void ProjectilesReturnedAllAtOnceShutTheirBuildUpFx()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER);
		int Shown() => FxInstance._pListFxs.FindAll(fx => fx._pInUse && fx._pFxType == GameDefines.EFxType.BUILDUP_GENERIC).Count;
		int shown = Shown();
		ActorProjectile projectile;
		PoolProjectile._pInstance.GetInstance(GameDefines.EProjectileType.GREEN_ENERGY, out projectile);
		projectile.SetUpForUse(player.transform, Vector3.right, EAllegiance.PLAYER, player._pIdActor);
		Engine.Frame();
		Assert.Equal(shown + 1, Shown());
		ActorProjectile.ReturnAllProjectiles();
		Assert.Equal(shown, Shown());
	}

	[Fact]
	public void ASpecialAttackReturnedWhileItsLaserShinesRunsToItsEndWhenUsedAgain()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(4f);
		ActorSpecialAttack attack = null;
		for (int use = 0; use < 2; use++)
		{
			PoolSpecialAttack._pInstance.GetInstance(GameDefines.ESpecialAttackType.LASER_MASSIVE_COLUMN_RED, out attack);
			attack.SetUpForUse(enemy.transform, EAllegiance.PLAYER);
			attack.StartAttack(enemy._pPosition);
			Host.Run(use == 0 ? "wait 0.5" : "wait 6");
			if (use == 0)
			{
				attack.ReturnActor();
				ActorLaser.ReturnAllLasers();
			}
		}
		Assert.True(attack._pIsFinished);
	}

	[Fact]
	public void ABoxBreaksAndItsWeaponIsPickedUpAndUsed()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER), enemy = Active(EAllegiance.ENEMY);
		enemy._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		enemy.Teleport(new Vector3(5f, 0f, 5f), Vector3.right);
		ActorDestructible box = (ActorDestructible)ActorBaseProject._pListActorsProject.Find(a => a is ActorDestructible && a._pIsInUse);
		player.Teleport(box._pPosition - new Vector3(0.8f, 0f, 0f), Vector3.right);
		for (int i = 0; i < 12 && box._pIsInUse; i++)
		{
			Host.Run("key Alpha3");
			Host.Run("wait 0.25");
		}
		Assert.False(box._pIsInUse);
		Host.Run("wait 2");
		Assert.True(player._pHasWeapon);
		Host.Run("key Alpha3");
		Host.Run("wait 0.1");
		MoveBase move = player._pMovementSystem._pCurrentMove;
		Assert.True(move is MoveAttackWeaponMelee || move is MoveAttackWeaponRanged);
	}

	[Fact]
	public void AWeaponPickUpOnTheFloorIsNotTakenForTheCapOnSpecialBars()
	{
		StartFight();
		ActorPickUp pickUp;
		for (int i = 0; i < 100; i++)	// the weapon pick-ups of many broken boxes, as many as the special bars' cap
		{
			PoolPickUp._pInstance.GetInstance(GameDefines.EPickupType.FISH, out pickUp);
			pickUp.ReturnActor();
		}
		PoolPickUp._pInstance.GetInstance(GameDefines.EPickupType.FISH, out pickUp);
		pickUp.Teleport(new Vector3(0f, 0f, 5f), Vector3.forward);
		pickUp.gameObject.SetActive(true);
		ActorPickUp bar;
		PoolPickUp._pInstance.GetInstance(GameDefines.EPickupType.SPECIAL_BAR_WHITE, out bar);
		Assert.True(pickUp._pIsInUse);
	}

	[Fact]
	public void SwapKeyTagsInTheNextTeamMate()
	{
		StartFight();
		Host.Run("key Alpha1");
		Host.Run("wait 2");
		Assert.Equal(GameDefines.EFighters.BATMAN, Active(EAllegiance.PLAYER)._pTypeFighter);
	}

	[Fact]
	public void AFighterTargetsTheOpponentInTheFightNotOneWaitingToBeTaggedIn()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER), enemy = FaceStillEnemy(2f);
		player.Teleport(new Vector3(7f, 0f, -7f), Vector3.right);
		enemy.Teleport(new Vector3(-7f, 0f, 7f), Vector3.right);	// farther than the enemy's benched team mates
		Engine.Frame();
		Assert.Equal((enemy._pTargetPos - player._pTargetPos).magnitude, player._pBrain._pTargetInfo._distToTarget, 2);
	}

	[Fact]
	public void TheAiApproachesAndAttacks()
	{
		StartFight();
		ActorFighter player = Active(EAllegiance.PLAYER);
		float health = player._pHealth;
		Host.Run("wait 10");
		Assert.True(player._pHealth < health);
		Assert.True(ManagerFight._pInstance.GetSuperValueForTeam(EAllegiance.ENEMY) > 0f);
	}

	// A pick-up of the type on the floor at (6, 0, 3), where no path leads.
	static ActorPickUp UnreachablePickUp(GameDefines.EPickupType type)
	{
		ActorPickUp pickUp;
		PoolPickUp._pInstance.GetInstance(type, out pickUp);
		pickUp.Teleport(new Vector3(6f, 0f, 3f), Vector3.forward);
		pickUp.gameObject.SetActive(true);
		LevelMap.PosData cell = null;
		LevelMap._pInstance.LookUpPosData(pickUp._pPosition, ref cell);
		cell._valid = false;
		return pickUp;
	}

	[Fact]
	public void AnAiThatFindsNoPathToAPickUpGivesItUp()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(3f);
		ActorPickUp pickUp = UnreachablePickUp(GameDefines.EPickupType.SPECIAL_BAR_BLUE);
		BehaveMoveToPickUp move = (BehaveMoveToPickUp)enemy._pBrain.PushBehaviour((int)EBehaviourCore.MOVE_TOWARDS_PICKUP, EBType.MOVE, false);
		move.SetPickUp(ref pickUp);
		Host.Run("wait 2");
		Assert.Null(enemy._pBrain.GetCurrentBehaviourFromType(EBType.MOVE));
	}

	[Fact]
	public void AnAiThatFindsNoPathToAWeaponGivesItUpAfterItsAttempts()
	{
		StartFight();
		ActorFighter enemy = FaceStillEnemy(3f);
		ActorPickUp weapon = UnreachablePickUp(GameDefines.EPickupType.FISH);
		BehaveMoveToWeapon move = (BehaveMoveToWeapon)enemy._pBrain.PushBehaviour((int)EBehaviourCore.MOVE_TOWARDS_WEAPON, EBType.MOVE, false);
		move.SetWeapon(ref weapon);
		Host.Run("wait 2");
		Assert.Null(enemy._pBrain.GetCurrentBehaviourFromType(EBType.MOVE));
	}

	// The AI's enemy with only this move behaviour, 2 m in front of the player at the centre line
	static ActorFighter EnemyMovingBy(EBehaviourCore behaviour)
	{
		ActorFighter enemy = FaceStillEnemy(2f);
		Active(EAllegiance.PLAYER).Teleport(new Vector3(0f, 0f, 1f), Vector3.right);
		enemy.Teleport(new Vector3(2f, 0f, 1f), -Vector3.right);
		enemy._pBrain.PushBehaviour((int)behaviour, EBType.MOVE, false);
		Host.Run("wait 2");
		return enemy;
	}

	[Fact]
	public void TheAiFineTunesItsPlaceAgainWhenThePlayerStepsBack()
	{
		StartFight();
		ActorFighter enemy = EnemyMovingBy(EBehaviourCore.MOVE_TOWARDS_ENEMY_FINETUNE);
		Vector3 settled = enemy._pPosition;
		Active(EAllegiance.PLAYER).Teleport(new Vector3(-1.2f, 0f, 1f), Vector3.right);
		Host.Run("wait 3");
		Assert.True((enemy._pPosition - settled).magnitude > 0.5f);
	}

	[Fact]
	public void TheAiWithARangedWeaponMovesAwayFromThePlayer()
	{
		StartFight();
		ActorFighter enemy = EnemyMovingBy(EBehaviourCore.MOVE_TOWARDS_ENEMY_RANGED);
		Assert.True((enemy._pPosition - new Vector3(2f, 0f, 1f)).magnitude > 1f);
		Assert.True(enemy._pPosition.x > 4f);	// straight on, away from the player on its -x side
	}

	[Fact]
	public void TheArenaCameraSwingsAcrossAsFarAsTheFightersStandToTheSide()
	{
		StartFight();
		ActorFighter enemy = Active(EAllegiance.ENEMY);
		enemy._pBrain.RemoveBehaviour(EBType.NUM_BTYPE);
		enemy.Teleport(new Vector3(5f, 0f, 0f), -Vector3.right);
		Active(EAllegiance.PLAYER).Teleport(new Vector3(3f, 0f, 0f), Vector3.right);
		Host.Run("wait 6");	// looked at half way from the middle rail (x 0) to the right one: the camera rides half way to the left one (x -8)
		Assert.True(GameDefines.GlobalDefines._pActiveCamera._pCameraPos.x < -3f);
	}

	[Fact]
	public void AnArenaCameraRailHoldsAPointFarBehindItsStartAtItsStart()
	{
		CameraControllerAreana.Rail rail = new CameraControllerAreana.Rail { _finish = new Vector3(0f, 0f, 10f), _displacement = new Vector3(0f, 0f, 10f), _lengthSqrd = 100f };
		rail.FindNearestPointOnRail(new Vector3(1f, 0f, -15f));
		Assert.Equal(Vector3.zero, rail._nearestPoint);
	}

	[Fact]
	public void TheAiSwapsWhenItsFighterIsHurt()
	{
		StartFight();
		ActorFighter enemy = Active(EAllegiance.ENEMY);
		enemy.TakeDamage(45f, enemy._pPosition, Vector3.up);
		Host.Run("wait 3");
		Assert.NotEqual(enemy, Active(EAllegiance.ENEMY));
	}

	[Fact]
	public void AFullSuperBarRunsTheTeamSpecialMove()
	{
		StartFight();
		Assert.True(SpecialMoveDamage() > 0f);
	}

	[Fact]
	public void TheArenasJavelinPlaysNowAndThenAndTheSpecialMovesBackgroundGrowsIn()
	{
		StartFight();
		Animator javelin = GameObject.Find("Javelin").GetComponent<Animator>();
		int playState = Animator.StringToHash("Base Layer.Play");
		bool played = false;
		for (int frame = 0; frame < 31 * 60 && !played; frame++)
		{
			Engine.Frame();
			played = javelin.GetCurrentAnimatorStateInfo(0).nameHash == playState;
		}
		Assert.True(played);

		Transform background = GameObject.Find("BackgroundDC").transform;
		Assert.Equal(0f, background.localScale.x);
		ManagerFight._pInstance.RegisterSuperCollected(Active(EAllegiance.PLAYER)._pIdActor, EAllegiance.PLAYER, 100f);
		Host.Run("key Alpha1");
		Host.Run("wait 2");
		Assert.Equal(1f, background.localScale.x);
	}

	[Fact]
	public void TheVillainsSpecialMoveSmashesWithItsOwnSmashAndLeavesThePlayersSuperBar()
	{
		StartFight();
		Assert.Equal(GameDefines.EFighters.GRODD, ManagerFight._pInstance._pTeamEnemy2);
		ManagerFight._pInstance.RegisterSuperCollected(Active(EAllegiance.PLAYER)._pIdActor, EAllegiance.PLAYER, 60f);
		ManagerSpecialMove._pInstance.StartSpecialMove(EAllegiance.ENEMY);
		bool specialSmash = false;
		for (int frame = 0; frame < 25 * 60 && (frame < 60 || GameDefines.GlobalDefines._pSpecialMoveActive); frame++)
		{
			Engine.Frame();
			specialSmash |= ActorBaseProject._pListActorsProject.Exists(actor => actor._pIsInUse && actor is ActorAreaDamage
				&& ((ActorAreaDamage)actor)._type == GameDefines.EAreaDamageType.GROUND_SMASH_SPECIAL);
		}
		Assert.False(GameDefines.GlobalDefines._pSpecialMoveActive);
		Assert.True(specialSmash);	// GRODD's bomb
		Assert.True(ManagerFight._pInstance.GetSuperValueForTeam(EAllegiance.PLAYER) >= 60f);
	}

	[Fact]
	public void AKnockOutAfterTheFightIsWonDoesNotTurnItIntoADefeat()
	{
		StartFight();
		for (int i = 0; i < 2; i++)
		{
			KnockOut(EAllegiance.PLAYER);
			Host.Run("wait 4");
		}
		ActorFighter last = Active(EAllegiance.PLAYER);
		for (int i = 0; i < 3; i++)
		{
			KnockOut(EAllegiance.ENEMY);
			Host.Run(i < 2 ? "wait 4" : "wait 1");
		}
		last.TakeDamage(last._pHealth, last._pPosition, Vector3.up);	// a blow that lands after the win
		Host.Run("wait 5");
		Assert.Contains("Victory: \"VICTORY!\"", Host.Show());
	}

	[Fact]
	public void AKnockOutBringsInTheNextFighterAndTheLastEndsTheFight()
	{
		StartFight();
		ActorFighter first = Active(EAllegiance.ENEMY);
		first.TakeDamage(first._pHealth, first._pPosition, Vector3.up);
		Host.Run("wait 4");
		Assert.NotEqual(first, Active(EAllegiance.ENEMY));
		for (int i = 0; i < 2; i++)
		{
			KnockOut(EAllegiance.ENEMY);
			Host.Run(i == 0 ? "wait 4" : "wait 1");
		}
		Assert.Contains("FinishMessage: \"YOU WIN!\"", Host.Show());
		Host.Run("wait 5");
		Assert.Equal("Results", Facades<FlowFacade>.Instance.CurrentLocation);
	}
}
