/*
 * Air attack kinds start at NONE = 0, so NUM_AIR_ATTACK_TYPES is 7 and counts NONE too.
 */
namespace GameDefines
{
	public enum EAttackTypeAir
	{
		NONE = 0,
		FREE_MOVE_KICK,
		FLYING_KICK,
		FLYING_FISTS,
		PROJECTILE,
		EYE_LASER,
		SMASH_DOWN,
		NUM_AIR_ATTACK_TYPES,
	}
}
