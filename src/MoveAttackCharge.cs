/*
 * Runs a fighter's ground charge attack. InitialiseData reads damage, impulse and pickup count
 * from the first entry of the actor's "AttackData"/"Charge" JSON. Start sets the charge animator
 * flag, picks a facing direction (toward a valid target, or the current forward), and opens a
 * melee hit window with those values. While playing, the fighter turns during the orient state at
 * a rate that spreads the remaining angle over that state's length. The move completes once one of
 * four follow-up charge states has played to its end. Finishing or aborting clears the flag, stops
 * the hit window and drops buffered charge inputs.
 */
using UnityEngine;
using GameDefines;
using LitJson;
using System.Collections.Generic;

public class MoveAttackCharge : MoveFighter {
	public const int MOVE_PRIORITY 			= 2;

	public const uint MOVE_STATIC_HASH		= 3105832251u;

	/// <summary>
	/// Pickup count passed to StartAttacking. It stays 0 unless the JSON supplies DropPickUp.
	/// </summary>
	private int _attackPickUps					= 0;
	
	private float _attackDamage					= 1.0f;
	private float _attackImpulse				= 1.0f;
	/// <summary>
	/// Sentinel meaning the turn rate has not been worked out yet. Start re-arms it, and the first
	/// orient-state frame in UpdatePlaying replaces it.
	/// </summary>
	private float _angVelRadPerSec				= 98989896.0f;
	/// <summary>
	/// Radians between the forward at Start and _dirToRotateTo. It is 0 when there is no valid
	/// target.
	/// </summary>
	private float _angleToRotateRad				= 0.0f;
	
	private bool _hasCompleted					= false;

	private Vector3 _dirToRotateTo				= Vector3.forward;

	public MoveAttackCharge( MovementSystemFighter movementSystem ) : base(movementSystem) {}

	public override int _pPriority { 
		get { return MOVE_PRIORITY; }
	}

	public override uint _pHashId {
		get { return MOVE_STATIC_HASH; }
	}

	/// <summary>
	/// Input, abort, movement and orientation are all refused, so nothing can steer or interrupt
	/// the charge once it starts.
	/// </summary>
	public override bool _pAllowsInput { 
		get { return false; }
	}

	public override bool _pCanAbort { 
		get { return false; } 
	}

	public override bool _pAllowsMovement { 
		get { return false; }
	}

	public override bool _pAllowsOrientation { 
		get { return false; }
	}
	
	public override bool _pHasCompleted { 
		get { return _hasCompleted; }
	}

	public override void InitialiseData ()
	{
		base.InitialiseData ();

		if( _pHasOwnerValid && _actorFighterOwner._pDataActor != null ){
			JsonData data = Extensions.TryGet(_actorFighterOwner._pDataActor, "AttackData" );
			if( data != null ){
				data = Extensions.TryGet(data, "Charge" );
				if( data != null ){
					// Only element 0 of the Charge array is read. An empty array logs a warning
					// and keeps the defaults above.
					if( data.Count > 0 ){
						if( data[0] != null ){
							JsonData dataToUse = Extensions.TryGet(data[0], "Damage" );
							if( dataToUse != null ){
								_attackDamage = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(data[0], "Impulse" );
							if( dataToUse != null ){
								_attackImpulse = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(data[0], "DropPickUp" );
							if( dataToUse != null ){
								_attackPickUps = (int)dataToUse;
							}
						}
					}else{
						Debug.LogWarning("MoveAttackCharge::InitialiseData - no charge move data found: "+ _actorFighterOwner._pTypeFighter );
					}
				}
			} 
		}
	}

	public override bool Start ()
	{
		if( !_pHasOwnerValid ){
			return false;
		}

		if( !_pSystemsCheckFull ) {
			return false;
		}

		// This is a ground-only attack, so it is refused mid-jump.
		if( _pMoveSysFighter._pIsJumping ){
			return false;
		}

		// Cleared before base.Start so a restarted move does not report completion left over from
		// its last run.
		_hasCompleted = false;

		if( base.Start() ){
			if( _pHasAnimatorValid ){
				_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_ATTACKCHARGE, true );
			}

			if( _actorFighterOwner._pHasTargetValid ){
				TargetInfo info = _actorFighterOwner._pBrain._pTargetInfo;
				_dirToRotateTo = info._dirToTargetFlat;
				// Vector3.Angle gives degrees from 0 to 180; the value is turned into radians for
				// the per-second rate below. For example, 90° becomes about 1.571 rad.
				_angleToRotateRad = Vector3.Angle( _dirToRotateTo, _actorFighterOwner._pForward );
				_angleToRotateRad *= Mathf.Deg2Rad;
			}else{
				_dirToRotateTo = _actorFighterOwner._pForward;
				_angleToRotateRad = 0.0f;
			}

			_pHitManager.StartAttacking( (int)ENMHITTYPE.Type_Melee, _attackDamage, _attackImpulse, _attackPickUps );
			// Re-arms the sentinel so this run's orient state computes its own rate.
			_angVelRadPerSec = 98989896.0f;

			//Analytics start input
			if(Facades<TrackingFacade>.Instance != null)
			{
				// Analytics are sent only when a tracking facade instance exists.
				Facades<TrackingFacade>.Instance.LogEvent("ButtonChargeAttack", null);

				Facades<TrackingFacade>.Instance.LogParameterMetric("Moves: Charge Attack",new Dictionary<string, string>(){
					{"Attack","Ground"}
				});
			}

			return true;
		}

		return false;
	}

	protected override void OnFinishAndAbort ()
	{
		if( _pHasAnimatorValid ){
			_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_ATTACKCHARGE, false );
		}
		if( _pHasHitManagerValid ){
			_pHitManager.StopAttacking();
		}
		if( _pHasInputValid ){
			_pInput.ClearBuffedInputsOfType(EInput.ATTACK_CHARGE);
		}

		base.OnFinishAndAbort ();
	}

	protected override void UpdatePlaying ()
	{
		base.UpdatePlaying ();

		if( !_pSystemsCheckFull ){
			return;
		}

		// detect when any of our main attacks are finished and finish
		if(		_pMoveSysFighter.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_ATTACKCHARGE_PROJECTILE,-1)
			||	_pMoveSysFighter.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_ATTACKCHARGE_THROW,-1)
			||	_pMoveSysFighter.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_ATTACKCHARGE_LASER_EYES,-1)
			||	_pMoveSysFighter.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_ATTACKCHARGE_SMASH,-1)
		) {
			// Completion needs the base layer to be out of any transition and normalizedTime to be
			// at least 1, meaning one full pass of the current state's clip.
			if( !_pAnimator.IsInTransition( GlobalDefines.ANIM_LAYERINDEX_BASE ) ){
				if( _pAnimator.GetCurrentAnimatorStateInfo(GlobalDefines.ANIM_LAYERINDEX_BASE).normalizedTime >= 1.0f ){
					_hasCompleted = true;
				}
			}
		}else if( _pMoveSysFighter.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_ATTACKCHARGE_ORIENT,-1 ) ){
			// The rate is computed once, on the first orient frame, as angle / state length. For
			// example, 1.571 rad over a 0.5 s clip gives about 3.14 rad/s, so the turn ends with
			// the state. A zero angle gives a rate of 0, so no turning happens.
			if( _angVelRadPerSec == 98989896.0f ){
				if( _angleToRotateRad == 0.0f ){
					_angVelRadPerSec = 0.0f;
				}else{
					_angVelRadPerSec = _angleToRotateRad / _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).length;
				}
			}
			// maxMagnitudeDelta of 0 keeps the forward vector's length unchanged while it rotates.
			_actorOwner._pForward = Vector3.RotateTowards( _actorOwner._pForward, _dirToRotateTo, _angVelRadPerSec * Time.deltaTime, 0.0f );
		}
	}
}
