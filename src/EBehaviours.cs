// The behaviours' own names for their ids (as EBehaviourFsmMove).
public enum EBehaviours
{
	MOVE_FOLLOW_PLAYER = EBehaviourFsmMove.FOLLOW_PLAYER,
	MOVE_FIGHT_FINE_TUNE = EBehaviourFsmMove.MOVE_FIGHT_FINETUNE,
	MISC_FIGHTER_SWAP = EBehaviourFsmMisc.FIGHTER_SWAP,
	MOVE_AVOID_PLAYER = EBehaviourFsmMove.MOVE_AVOID_PLAYER,
	ATTACK_RANGED = EBehaviourFsmAttack.ATTACK_RANGED,
	MOVE_STANDSTILL = EBehaviourFsmMove.MOVE_STAND_STILL,
}
