//Attack from the jump loop: a smash straight down onto the floor
using UnityEngine;
using GameDefines;


public class MoveSmashDown : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 449265624;	//Crc.CreateHash("MoveSmashDown");
	
	private const float				DIST_FROMGROUND_TO_FINISH = 0.1f;
	private const float				SPEED_SMASH = 20.0f;
	
	private bool 	_complete 			= false;					//If completed
	
	//Attack damage of jump attack
	private float	_attackDamage		= 3.0f;
	private	float	_attackImpulse		= 3.0f;
	private int		_attackPickUpDrop	= 0;
	
	private	Vector3	_dummyVector		= Vector3.zero;
	
	public MoveSmashDown(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	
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
		
		return ((MoveJumpLoop)_pMoveSys._pCurrentMove)._pWaitingForAttackToStart == (int)EAttackTypeAir.SMASH_DOWN;
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		if (!_pSystemsCheckFull)							return false;
		
		_complete 	= false;
		
		if (base.Start())
		{
			_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, (int)EAttackTypeAir.SMASH_DOWN);
			_pHitManager.StartAttacking((int)ENMHITTYPE.Type_Melee, _attackDamage, _attackImpulse, _attackPickUpDrop);
			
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
		
		_dummyVector = _actorFighterOwner._pPosition;
		_dummyVector.y = Mathf.Max(_dummyVector.y - (SPEED_SMASH * Time.fixedDeltaTime), _actorFighterOwner._pMapFloorHeight);
		_actorFighterOwner._pPosition = _dummyVector;
		_dummyVector = Vector3.zero;
	}
	
	#endregion MoveMethods
	
}
