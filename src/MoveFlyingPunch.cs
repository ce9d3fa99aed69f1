//Attack from the jump loop: flying fists first at a target out of kicking range, landing short of it
using UnityEngine;
using GameDefines;


public class MoveFlyingPunch : MoveFlyingKick
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 309842015;	//Crc.CreateHash("MoveFlyingPunch");
	
	private const float				RANGE_ARRIVAL = 0.05f;
	private const float				RANGE_STOP_SHORT_OF_TARGET = 0.3f;	//Within reach of the fists
	private const float				DIST_FLIGHT_NO_TARGET = 4.0f;
	private const float				SPEED_FLIGHT = 15.0f;
	
	private Vector3	_destination		= Vector3.zero;
	
	public MoveFlyingPunch(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	protected override bool IsAttackOfThisMove(int attackType)
	{
		return attackType == (int)EAttackTypeAir.FLYING_FISTS;
	}
	
	//Fly at the target, or straight on without one, down to the floor
	public override bool	Start()
	{
		if (!base.Start())									return false;
		
		float distFlight = _actorFighterOwner._pHasTargetValid ? Mathf.Max(0f, _actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat - RANGE_STOP_SHORT_OF_TARGET) : DIST_FLIGHT_NO_TARGET;
		_destination = _actorFighterOwner._pPosition + (_dirAttack * distFlight);
		_destination.y = _actorFighterOwner._pMapFloorHeight;
		return true;
	}
	
	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		_complete = (_actorFighterOwner._pPosition - _destination).sqrMagnitude <= (RANGE_ARRIVAL * RANGE_ARRIVAL);
	}
	
	protected override void FixedUpdatePlaying()
	{
		if (!_pHasOwnerValid)								return;
		
		_actorFighterOwner._pPosition = Vector3.MoveTowards(_actorFighterOwner._pPosition, _destination, SPEED_FLIGHT * Time.fixedDeltaTime);
	}
}
