/*
 * Abstract movement system that keeps a typed reference to its owning ActorBaseProject besides the
 * base owner.
 */
using UnityEngine;

public abstract class MovementSystemProject : MovementSystemBase
{
	protected ActorBaseProject _actorProjectOwner;
	
	public MovementSystemProject( ActorBaseProject owner ) : base( owner )
	{ _actorProjectOwner = owner; }
	
	public ActorBaseProject _pActorProjectOwner{ get{ return _actorProjectOwner; } }
}
