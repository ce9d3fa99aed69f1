public enum EHitBoxType
{
	ATTACK = 0,
	DEFEND,
	COLLISION,
}
