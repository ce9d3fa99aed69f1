// The core names of the behaviours (ids as EBehaviourFsmMove).
public enum EBehaviourCore
{
	NONE = 0,
	MOVE_TOWARDS_ENEMY = EBehaviourFsmMove.FOLLOW_PLAYER,
	MOVE_TOWARDS_PICKUP = EBehaviourFsmMove.MOVE_TO_PICKUP,
	MOVE_TOWARDS_ENEMY_FINETUNE = EBehaviourFsmMove.MOVE_FIGHT_FINETUNE,
	MOVE_TOWARDS_WEAPON = EBehaviourFsmMove.MOVE_TO_WEAPON,
	MOVE_TOWARDS_ENEMY_RANGED = EBehaviourFsmMove.MOVE_AVOID_PLAYER,
	ATTACK_BEHIND_RANGED = EBehaviourFsmAttack.ATTACK_RANGED,
}
