using UnityEngine;

// The fight's fighters as the tests reach them.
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
}
