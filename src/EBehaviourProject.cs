// The project names of the behaviours (ids as EBehaviourFsmMove).
public enum EBehaviourProject
{
	ROOT = EBehaviourFsmMove.ROOT_ENEMY,
	MOVE_IDLE = EBehaviourFsmMove.MOVE_STAND_STILL,
}
