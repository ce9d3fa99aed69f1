public enum EBehaveBase_Type
{
	ATTACK_FIGHTER_BASIC = EBehaviourFsmAttack.ATTACK_BASE,
}
