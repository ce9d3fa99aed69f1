public enum EAttackBoxSubType
{
	HAND = 0,
	FOOT,
	WEAPON,
}
