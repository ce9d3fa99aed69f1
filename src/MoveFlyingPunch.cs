//Attack from the jump loop: flying fists first at a target out of kicking range, landing short of it
using UnityEngine;
using GameDefines;


public class MoveFlyingPunch : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 309842015;	//Crc.CreateHash("MoveFlyingPunch");
	
	private const float				RANGE_ARRIVAL = 0.25f;
	private const float				RANGE_STOP_SHORT_OF_TARGET = 1.0f;
	private const float				DIST_FLIGHT_NO_TARGET = 4.0f;
	private const float				SPEED_FLIGHT = 15.0f;
	
	private bool 	_complete 			= false;					//If completed
	
	//Attack damage of jump attack
	private float	_attackDamage		= 3.0f;
	private	float	_attackImpulse		= 3.0f;
	private int		_attackPickUpDrop	= 0;
	
	private float	_heightLanding		= 0f;
	private Vector3	_destination		= Vector3.zero;
	
	public MoveFlyingPunch(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
	public override void InitialiseData()
	{
		base.InitialiseData();
		
		if (_pHasOwnerValid && _actorFighterOwner._pDataActor != null)
		{
			LitJson.JsonData data = _actorFighterOwner._pDataActor.TryGet("AttackData");
			if (data != null)				data = data.TryGet("InAir");				//Same attack data as the jump loop's
			if ((data != null) && (data.Count > 0) && (data[0] != null))
			{
				LitJson.JsonData damage = data[0].TryGet("Damage");
				if (damage != null)				_attackDamage = (float)damage;
				
				damage = data[0].TryGet("Impulse");
				if (damage != null)				_attackImpulse = (float)damage;
				
				damage = data[0].TryGet("DropPickUp");
				if (damage != null)				_attackPickUpDrop = (int)damage;
			}
		}
	}
	
	//The jump loop has sped up its roll and waits for this attack
	protected override bool ShouldStart()
	{
		if (!_pSystemsCheckFull)							return false;
		
		if (_pMoveSys._pCurrentMoveHash != MoveJumpLoop.MOVE_STATIC_HASH)	return false;
		
		return ((MoveJumpLoop)_pMoveSys._pCurrentMove)._pWaitingForAttackToStart == (int)EAttackTypeAir.FLYING_FISTS;
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		if (!_pSystemsCheckFull)							return false;
		
		_complete 	= false;
		
		//Fly at the target, or straight on without one, to land at the height the jump left from
		Vector3 dirFlight = _actorFighterOwner._pForward;
		float distFlight = DIST_FLIGHT_NO_TARGET;
		if (_actorFighterOwner._pHasTargetValid)
		{
			dirFlight = _actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat;
			distFlight = Mathf.Max(0f, _actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat - RANGE_STOP_SHORT_OF_TARGET);
		}
		_destination = _actorFighterOwner._pPosition + (dirFlight * distFlight);
		_destination.y = _heightLanding;
		
		if (base.Start())
		{
			_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, (int)EAttackTypeAir.FLYING_FISTS);
			_pHitManager.StartAttacking((int)ENMHITTYPE.Type_Melee, _attackDamage, _attackImpulse, _attackPickUpDrop);
			_actorFighterOwner._pForward = dirFlight;
			
			return true;
		}
		
		return false;
	}
	
	protected override void OnFinishAndAbort()
	{
		if (_pHasAnimatorValid)		_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, 0);
		
		if (_pHasHitManagerValid)	_pHitManager.StopAttacking();
		
		base.OnFinishAndAbort();
	}
	
	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		_complete = (_actorFighterOwner._pPosition - _destination).sqrMagnitude <= (RANGE_ARRIVAL * RANGE_ARRIVAL);
	}
	
	protected override void FixedUpdatePlaying()
	{
		base.FixedUpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		_actorFighterOwner._pPosition = Vector3.MoveTowards(_actorFighterOwner._pPosition, _destination, SPEED_FLIGHT * Time.fixedDeltaTime);
	}
	
	protected override void	UpdateWaitingToStart()
	{
		base.UpdateWaitingToStart();
		
		if (_movesPrevious.Count == 0)											return;
		if (_movesPrevious[0]._pHashId != MoveJumpLoop.MOVE_STATIC_HASH)		return;
		
		_heightLanding = ((MoveJumpLoop)_movesPrevious[0])._pHeightInitial;		//Height the jump left from
	}
	
	#endregion MoveMethods
	
}
