namespace GameDefines
{	
	public enum EEffectSpawnOccurrence
	{
		IN_CHAIN_ATTACK = 0,
		CHARGE_MOVE,
		IN_AIR,
		NUM_OCCURRENCES,
		INVALID_OCCURRENCE = NUM_OCCURRENCES, //engine defaults to nullptr 0, this overrides that to a safe value
		/// <summary>
		/// Alias of NUM_OCCURRENCES; all three trailing names equal 3.
		/// </summary>
		NUM_EFFECT_OCCURRENCE = NUM_OCCURRENCES,
	}
}
