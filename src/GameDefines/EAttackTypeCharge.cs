namespace GameDefines
{
	public enum EAttackTypeCharge
	{
		PROJECTILE,
		THROW,
		LASER_EYES,
		SMASH,
		NUM_CHARGE_ATTACK_TYPES,
	}
}
