using UnityEngine;
using Xunit;

// The fight's fighters as the tests reach them, and the special move run from a full super bar.
static class Fighters
{
	public static ActorFighter Active(EAllegiance side)
	{
		ActorFighter fighter;
		ManagerFight._pInstance.GetFighterCurrentlyActive(side, out fighter);
		return fighter;
	}

	// Knocks out the side's active fighter with a blow of all its health.
	public static void KnockOut(EAllegiance side)
	{
		ActorFighter fighter = Active(side);
		fighter.TakeDamage(fighter._pHealth, fighter._pPosition, Vector3.up);
	}

	// Fills the player's super bar and tags in: the team's special move runs to its end. The damage it did the enemy.
	public static float SpecialMoveDamage()
	{
		ActorFighter enemy = Active(EAllegiance.ENEMY);
		float health = enemy._pHealth;
		ManagerFight._pInstance.RegisterSuperCollected(Active(EAllegiance.PLAYER)._pIdActor, EAllegiance.PLAYER, 100f);
		Host.Run("key Alpha1");
		Host.Run("wait 1");
		Assert.True(GameDefines.GlobalDefines._pSpecialMoveActive);
		Host.Run("wait 20");
		Assert.False(GameDefines.GlobalDefines._pSpecialMoveActive);
		return health - enemy._pHealth;
	}
}
