namespace GameDefines
{
	public enum EAreaDamageType
	{
		// Areas of effect, like explosions


		DEV_DAMSRCE,


		LIGHTNING_BLUE,
		LIGHTNING_RED,
		GROUND_SMASH,
		GROUND_SMASH_SPECIAL,
		NUM_AREA_DAMAGES,
		INVALID_AREA_DAMAGE = NUM_AREA_DAMAGES, //default case to allow for quick override exclusion when used
		/// <summary>
		/// NUM and NUM_DAMS are aliases of NUM_AREA_DAMAGES, all with value 5.
		/// </summary>
		NUM = NUM_AREA_DAMAGES,
		NUM_DAMS = NUM_AREA_DAMAGES,
	}
}
