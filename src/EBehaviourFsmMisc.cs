public enum EBehaviourFsmMisc
{
	FIGHTER_SWAP = 17,
}
