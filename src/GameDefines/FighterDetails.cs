namespace GameDefines
{
	// One row of GlobalDefines._fighters: what the game needs to know about a fighter type.
	public class FighterDetails
	{
		public EFighters _type;
		public EFighters _swapType;						// the costume the select panel toggles to (NUM_FIGHTERS: none)
		public bool _hero;								// hero (player's side) or villain
		public bool _marvel;							// Marvel game, else DC game
		public bool _isBigFig;
		public bool _hasOwnSelectPanel;					// false for costumes, which share their base fighter's panel
		public int _releaseId;							// the release that added the fighter (see GlobalDefines._pReleaseId)
		public string _data;							// Resources path of the fighter's JSON data
		public string _prefabFighter;					// Resources path of the fighter prefab
		public string _prefabJumper;					// Resources path of the special move's jumper prefab
		public string _sfxSubTypeSuffix;				// appended to the sound cue names (e.g. "PUNCH_" + suffix)
		public ESpecialAttackType _specialAttackType;
		public string _localisationIdSpecialMove;		// key under "SpecialMove." in the strings
		public int _statStrength;
		public int _statSpeed;
		public int _statLife;
	}
}
