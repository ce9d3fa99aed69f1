/*
 * Abstract move whose constructor calls the overridable InitialiseData hook during base
 * construction.
 */
using UnityEngine;

public abstract class MoveProject : MoveBase
{
	public MoveProject( MovementSystemProject movementSystem )
		: base( movementSystem ){ InitialiseData(); }

	public virtual void InitialiseData(){}
}
