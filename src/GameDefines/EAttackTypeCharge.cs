/*
 * NONE is -1, so PROJECTILE is 0 and NUM_CHARGE_ATTACK_TYPES is 4, leaving NONE out of the count.
 */
namespace GameDefines
{
	public enum EAttackTypeCharge
	{
		NONE = -1,
		PROJECTILE,
		THROW,
		LASER_EYES,
		SMASH,
		NUM_CHARGE_ATTACK_TYPES,
	}
}
