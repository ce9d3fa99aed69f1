//Attack from the jump loop: a kick diving down towards the target. The other attacks that the jump loop hands on
//(MoveFlyingPunch, MoveInAirChargeAttack, MoveSmashDown) are this move with their own flight.
using UnityEngine;
using GameDefines;


public class MoveFlyingKick : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 3858891746;	//Crc.CreateHash("MoveFlyingKick");
	
	protected const float			DIST_FROMGROUND_TO_FINISH = 0.1f;
	private const float				SPEED_HORIZ = 7.5f;
	private const float				SPEED_DIVE = 9.0f;
	private const float				RANGE_KICK_MAX = 4.0f;		//Out to where the jump loop kicks rather than flying fists
	private const float				REACH_KICK = 0.3f;			//Feet ahead of the body
	private const float				HEIGHT_KICK = 0.4f;			//Feet at the target's hips
	
	protected bool 	_complete 			= false;					//If completed
	protected int	_attackType			= 0;						//EAttackTypeAir the jump loop waits for
	
	//Attack damage of jump attack
	private float	_attackDamage		= 3.0f;
	private	float	_attackImpulse		= 3.0f;
	private int		_attackPickUpDrop	= 0;
	
	protected Vector3	_dirAttack		= Vector3.forward;
	private float		_speedHoriz		= SPEED_HORIZ;
	protected Vector3	_dummyVector	= Vector3.zero;
	
	public MoveFlyingKick(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	protected virtual string	_pAttackDataNode	{ get { return "InAir"; } }		//Same attack data as the jump loop's
	protected virtual float		_pSpeedHoriz		{ get { return SPEED_HORIZ; } }
	protected virtual float		_pSpeedDive			{ get { return SPEED_DIVE; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
	public override void InitialiseData()
	{
		base.InitialiseData();
		
		if (_pHasOwnerValid && _actorFighterOwner._pDataActor != null)
		{
			LitJson.JsonData data = _actorFighterOwner._pDataActor.TryGet("AttackData");
			if (data != null)				data = data.TryGet(_pAttackDataNode);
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
	
	//Whether this move is the attack the jump loop waits for
	protected virtual bool IsAttackOfThisMove(int attackType)
	{
		return attackType == (int)EAttackTypeAir.FLYING_KICK;
	}
	
	//The jump loop has sped up its roll and waits for this attack
	protected override bool ShouldStart()
	{
		if (!_pSystemsCheckFull)							return false;
		
		if (_pMoveSys._pCurrentMoveHash != MoveJumpLoop.MOVE_STATIC_HASH)	return false;
		
		_attackType = ((MoveJumpLoop)_pMoveSys._pCurrentMove)._pWaitingForAttackToStart;
		return IsAttackOfThisMove(_attackType);
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		if (!_pSystemsCheckFull)							return false;
		
		_complete 	= false;
		_dirAttack	= _actorFighterOwner._pHasTargetValid ? _actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat : _actorFighterOwner._pForward;
		
		//A target in kicking range is dived at so that the feet meet it, else the dive goes straight on
		_speedHoriz = _pSpeedHoriz;
		float heightAboveKick = _actorFighterOwner._pPosition.y - _actorFighterOwner._pMapFloorHeight - HEIGHT_KICK;
		if ((_speedHoriz > 0f) && _actorFighterOwner._pHasTargetValid && (heightAboveKick > 0f)
			&& (_actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat <= RANGE_KICK_MAX))
		{
			_speedHoriz = Mathf.Max(0f, _actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat - REACH_KICK) * _pSpeedDive / heightAboveKick;
		}
		
		if (base.Start())
		{
			_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, _attackType);
			_pHitManager.StartAttacking((int)ENMHITTYPE.Type_Melee, _attackDamage, _attackImpulse, _attackPickUpDrop);
			_actorFighterOwner._pForward = _dirAttack;
			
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
		
		_complete = (_actorFighterOwner._pPosition.y - _actorFighterOwner._pMapFloorHeight) <= DIST_FROMGROUND_TO_FINISH;
	}
	
	protected override void FixedUpdatePlaying()
	{
		base.FixedUpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		//Dive forwards down to the floor
		_dummyVector = _actorFighterOwner._pPosition + (_dirAttack * (_speedHoriz * Time.fixedDeltaTime));
		_dummyVector.y = Mathf.Max(_dummyVector.y - (_pSpeedDive * Time.fixedDeltaTime), _actorFighterOwner._pMapFloorHeight);
		_actorFighterOwner._pPosition = _dummyVector;
		_dummyVector = Vector3.zero;
	}
	
	#endregion MoveMethods
	
}
