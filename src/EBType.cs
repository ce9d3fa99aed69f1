// The layers of a brain's behaviour stack
public enum EBType
{
	ROOT = 0,
	MOVE,
	ATTACK,
	MISC,
	NUM_BTYPE,
}
