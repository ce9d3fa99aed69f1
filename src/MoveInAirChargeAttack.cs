//Charge attack from the jump loop: hangs in the air facing the target while the animation fires (a projectile or eye
//laser, spawned by its animation events), then falls back to the floor
using System.Collections.Generic;
using UnityEngine;
using GameDefines;
using LitJson;


public class MoveInAirChargeAttack : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 3104363423;	//Crc.CreateHash("MoveInAirChargeAttack");
	
	private const float				DIST_FROMGROUND_TO_FINISH = 0.1f;
	private const float				TIME_HANG = 0.6f;
	private const float				ANG_VEL_TURN_RAD = 2.0f * Mathf.PI;
	
	private bool 	_complete 			= false;					//If completed
	private int		_attackType			= 0;						//EAttackTypeAir the jump loop waits for
	private float	_heightHang			= 0f;
	
	private float	_attackDamage		= 1.0f;
	private float	_attackImpulse		= 1.0f;
	private int		_attackPickUps		= 0;
	
	private Vector3	_dirToRotateTo		= Vector3.forward;
	private	Vector3	_dummyVector		= Vector3.zero;
	
	public MoveInAirChargeAttack(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pAllowsMovement	{ get { return _timeSinceStart >= TIME_HANG; } }		//Controller lets us fall after hanging
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
	public override void InitialiseData()
	{
		base.InitialiseData();
		
		if (_pHasOwnerValid && _actorFighterOwner._pDataActor != null)
		{
			JsonData data = _actorFighterOwner._pDataActor.TryGet("AttackData");
			if (data != null)				data = data.TryGet("Charge");				//Same attack data as the ground charge's
			if ((data != null) && (data.Count > 0) && (data[0] != null))
			{
				JsonData dataToUse = data[0].TryGet("Damage");
				if (dataToUse != null)			_attackDamage = (float)dataToUse;
				
				dataToUse = data[0].TryGet("Impulse");
				if (dataToUse != null)			_attackImpulse = (float)dataToUse;
				
				dataToUse = data[0].TryGet("DropPickUp");
				if (dataToUse != null)			_attackPickUps = (int)dataToUse;
			}
		}
	}
	
	//The jump loop has sped up its roll and waits for a projectile or eye laser
	protected override bool ShouldStart()
	{
		if (!_pSystemsCheckFull)							return false;
		
		if (_pMoveSys._pCurrentMoveHash != MoveJumpLoop.MOVE_STATIC_HASH)	return false;
		
		_attackType = ((MoveJumpLoop)_pMoveSys._pCurrentMove)._pWaitingForAttackToStart;
		return (_attackType == (int)EAttackTypeAir.PROJECTILE) || (_attackType == (int)EAttackTypeAir.EYE_LASER);
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		if (!_pSystemsCheckFull)							return false;
		
		_complete 		= false;
		_heightHang		= _actorFighterOwner._pPosition.y;
		_dirToRotateTo	= _actorFighterOwner._pHasTargetValid ? _actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat : _actorFighterOwner._pForward;
		
		if (base.Start())
		{
			_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, _attackType);
			_pHitManager.StartAttacking((int)ENMHITTYPE.Type_Melee, _attackDamage, _attackImpulse, _attackPickUps);
			
			//Analytics start input
			if (Facades<TrackingFacade>.Instance != null)
			{
				Facades<TrackingFacade>.Instance.LogEvent("ButtonChargeAttack", null);
				
				Facades<TrackingFacade>.Instance.LogParameterMetric("Moves: Charge Attack", new Dictionary<string, string>(){
					{"Attack","Air"}
				});
			}
			
			return true;
		}
		
		return false;
	}
	
	protected override void OnFinishAndAbort()
	{
		if (_pHasAnimatorValid)		_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, 0);
		
		if (_pHasHitManagerValid)	_pHitManager.StopAttacking();
		
		if (_pHasInputValid)		_pInput.ClearBuffedInputsOfType(EInput.ATTACK_CHARGE);
		
		base.OnFinishAndAbort();
	}
	
	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		_complete = _pAllowsMovement && ((_actorFighterOwner._pPosition.y - _actorFighterOwner._pMapFloorHeight) <= DIST_FROMGROUND_TO_FINISH);
	}
	
	protected override void FixedUpdatePlaying()
	{
		base.FixedUpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		if (_pAllowsMovement)								return;
		
		//Hang at the height we started at and turn to the target
		_actorOwner._pForward = Vector3.RotateTowards(_actorOwner._pForward, _dirToRotateTo, ANG_VEL_TURN_RAD * Time.fixedDeltaTime, 0.0f);
		
		_dummyVector = _actorFighterOwner._pPosition;
		_dummyVector.y = _heightHang;
		_actorFighterOwner._pPosition = _dummyVector;
		_dummyVector = Vector3.zero;
	}
	
	#endregion MoveMethods
	
}
