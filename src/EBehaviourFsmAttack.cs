public enum EBehaviourFsmAttack
{
	ATTACK_BASE = 16,
	ATTACK_RANGED = 20,
}
