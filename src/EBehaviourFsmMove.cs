// Behaviour ids: one numbering shared by every behaviour enum. 0 is no behaviour; the project's behaviours run from 12
// to 22 in the order BrainFighter names them (BehaveMoveToPickUp is 14, BehaveMoveToOrigin 22).
public enum EBehaviourFsmMove
{
	FOLLOW_PLAYER = 12,
	ROOT_ENEMY = 13,
	MOVE_TO_PICKUP = 14,
	MOVE_FIGHT_FINETUNE = 15,
	MOVE_TO_WEAPON = 18,
	MOVE_AVOID_PLAYER = 19,
	MOVE_STAND_STILL = 21,
	MOVE_TO_ORIGIN = 22,
}
