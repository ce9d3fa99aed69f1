//Charge attack from the jump loop: hangs in the air facing the target while the animation fires (a projectile or eye
//laser, spawned by its animation events), then falls back to the floor
using System.Collections.Generic;
using UnityEngine;
using GameDefines;


public class MoveInAirChargeAttack : MoveFlyingKick
{
	public new const int			MOVE_PRIORITY = 5;
	public new const uint			MOVE_STATIC_HASH = 3104363423;	//Crc.CreateHash("MoveInAirChargeAttack");
	
	private const float				TIME_HANG = 0.6f;
	private const float				ANG_VEL_TURN_RAD = 2.0f * Mathf.PI;
	
	private float	_heightHang			= 0f;
	
	public MoveInAirChargeAttack(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pAllowsMovement	{ get { return _timeSinceStart >= TIME_HANG; } }		//Controller lets us fall after hanging
	
	protected override string	_pAttackDataNode	{ get { return "Charge"; } }		//Same attack data as the ground charge's
	
	protected override bool IsAttackOfThisMove(int attackType)
	{
		return (attackType == (int)EAttackTypeAir.PROJECTILE) || (attackType == (int)EAttackTypeAir.EYE_LASER);
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		
		Vector3 dirAttack = _actorFighterOwner._pForward;
		if (!base.Start())									return false;
		
		//Turn to the target while hanging, rather than at once
		_actorFighterOwner._pForward = dirAttack;
		_heightHang = _actorFighterOwner._pPosition.y;
		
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
	
	protected override void OnFinishAndAbort()
	{
		if (_pHasInputValid)		_pInput.ClearBuffedInputsOfType(EInput.ATTACK_CHARGE);
		
		base.OnFinishAndAbort();
	}
	
	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		_complete = _complete && _pAllowsMovement;
	}
	
	protected override void FixedUpdatePlaying()
	{
		if (!_pHasOwnerValid)								return;
		if (_pAllowsMovement)								return;
		
		//Hang at the height we started at and turn to the target
		_actorOwner._pForward = Vector3.RotateTowards(_actorOwner._pForward, _dirAttack, ANG_VEL_TURN_RAD * Time.fixedDeltaTime, 0.0f);
		
		_dummyVector = _actorFighterOwner._pPosition;
		_dummyVector.y = _heightHang;
		_actorFighterOwner._pPosition = _dummyVector;
		_dummyVector = Vector3.zero;
	}
}
