public enum EAllegiance
{
	NEUTRAL = 0,
	PLAYER,
	ENEMY,

	// older names of the two sides, kept for the code that still uses them
	FRIENDLY = PLAYER,
	AUTOBOT = PLAYER,
	COMPUTER = ENEMY,
	DECEPTICON = ENEMY,
}
