/*
 * Core damage types run 0 to 4, and project types begin at 5, so LAZER is 5 and FORCE_WAVE 6,
 * never overlapping the core values.
 */
namespace GameDefines
{
	enum EDamageTypeCore
	{
		DEFAULT		= 0,
		FIRE,
		BULLET,
		IMPACT,
		PROJECTILE,
		NUM_DAMAGE_TYPES_CORE,
	}

	public enum EDamageTypeProject
	{
		LAZER = (int)EDamageTypeCore.NUM_DAMAGE_TYPES_CORE,
		FORCE_WAVE,
		NUM_DAMAGE_TYPES_PROJECT,
	}
}
