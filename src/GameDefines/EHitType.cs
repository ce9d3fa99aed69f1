namespace GameDefines
{
	// A hit that only pushes (counts towards a crumple) and does no damage
	public enum EHitType
	{
		NORMAL = 0,
		IMPULSE_ONLY,
	}
}
