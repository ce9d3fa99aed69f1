/*
 * Plays an airborne knock-up when a fighter in a jump or flying attack is hit. Start captures the
 * starting height, the last crumple impulse and the flattened damage direction. Fixed updates then
 * follow a sine arc of height _displacementVertical over _timeInAirTotal seconds while drifting
 * along the damage direction, and turn the fighter against that direction. After the arc, the
 * fighter drops until it reaches the map floor. The move completes once the arc time is over and
 * the fighter is near the ground.
 */
using UnityEngine;
using GameDefines;
using LitJson;

public class MoveJumpCrumple : MoveFighter {
	public const int MOVE_PRIORITY			= 7;

	public const uint MOVE_STATIC_HASH		= 3747752895u;

	const float DIST_FROMGROUND_TO_FINISH	= 0.05f;
	const float ANG_VEL_TURN_RAD_BASE		= 2.0f * Mathf.PI;

	private float _displacementVertical 	= 1.5f;
	private float _timeInAirTotal 			= 0.75f;
	/// <summary>
	/// Cached reciprocal, so normalised time is a single multiply.
	/// </summary>
	private float _timeInAirTotalInv 		= 1.0f;
	private float _angVelTurnRad 			= ANG_VEL_TURN_RAD_BASE;

	private float _impulseSpeed					= 0.0f;
	private float _heightInitial				= 0.0f;
	private float _heightCurrent				= 0.0f;
	private float _speedMaxHoriz				= 2.5f;

	private Vector3 _dummyVector		= Vector3.zero;
	private Vector3 _dirOfDamage		= Vector2.zero;

	public bool _complete				= false;

	// Use this for initialization
	public MoveJumpCrumple( MovementSystemFighter movementSystem ) : base(movementSystem) {}

	public float _pHeightInitial {
		get { return _heightInitial; }
	}

	public override int _pPriority { 
		get { return MOVE_PRIORITY; }
	}

	public override uint _pHashId {
		get { return MOVE_STATIC_HASH; }
	}


	public override bool _pHasCompleted { 
		get { 
			if( !_pHasOwnerValid ){
				return true;
			}
			return _complete;
		}
	}

	private float _pTimeNormalised { 
		// Example: 0.375 s into a 0.75 s arc gives 0.5.
		get { return _timeSinceStart * _timeInAirTotalInv;	}
	}

	public override void InitialiseData ()
	{
		base.InitialiseData ();

		if( _pHasOwnerValid && _actorFighterOwner._pDataActor != null ){
			JsonData data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Jump_DisplacementVert_Crumple" );
			if( data != null ){
				_displacementVertical = (float)data;
			}
			data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Jump_TimeInAir_Crumple" );
			if( data != null ){
				_timeInAirTotal = (float)data;
			}
			data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Jump_SpeedMaxHoriz_Crumple" );
			if( data != null ){
				_speedMaxHoriz = (float)data;
			}
		}

		_timeInAirTotalInv = 1.0f / _timeInAirTotal;
	}

	public override bool Start ()
	{
		if( !_pHasOwnerValid ){
			return false;
		}

		_heightInitial 	= _actorFighterOwner._pPosition.y;
		_heightCurrent	= _heightInitial;
		_complete 		= false;
		_impulseSpeed 	= _pHitManager._pImpulseOfLastCrumple;
		_dirOfDamage	= _pHitManager._pDirOfDamage;
		// Flattened and renormalised so the drift and facing stay horizontal.
		_dirOfDamage.y 	= 0.0f;
		_dirOfDamage.Normalize();

		// Turn speed scales with impulse but never falls below one full turn per second.
		_angVelTurnRad 	= ANG_VEL_TURN_RAD_BASE * Mathf.Max( 1.0f, _impulseSpeed );

		if( base.Start() ){
			if( _pHasAnimatorValid ){
				_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_AIRHIT, true );
			}

			if( _actorFighterOwner._pIsPlayer ){
				ManagerAiEvents._pInstance.OnCrumplePlayer();
			}

			return true;
		}

		return false;
	}

	protected override void OnFinishAndAbort ()
	{
		if( _pHasAnimatorValid ){
			_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_AIRHIT, false );
		}

		base.OnFinishAndAbort ();
	}

	protected override bool ShouldStart ()
	{
		if( !_pSystemsCheckFull ) {
			return false;
		}

		if( !_pMoveSys._pIsPlayingAnyMove ){
			return false;
		}

		if(		_pMoveSys._pCurrentMoveHash == MoveJumpLoop.MOVE_STATIC_HASH
			||	_pMoveSys._pCurrentMoveHash == MoveFlyingPunch.MOVE_STATIC_HASH
			||	_pMoveSys._pCurrentMoveHash == MoveFlyingKick.MOVE_STATIC_HASH
		) {
			// True when the current move has run at least as long as the time since the last hit,
			// meaning the hit landed during this jump or flying move.
			if( _pMoveSys._pCurrentMove._pTimeSinceStart >= Time.time - _pHitManager._pTimeOfLastHitTaken ){
				return true;
			}
		}

		return false;
	}

	protected override void UpdatePlaying ()
	{
		base.UpdatePlaying ();

		if( !_pHasOwnerValid ){
			return;
		}

		// Without map data the ground condition counts as met, so only the arc time decides
		// completion.
		float distFromGround = DIST_FROMGROUND_TO_FINISH;
		if( _actorFighterOwner._pMapData != null ){
			distFromGround = _actorFighterOwner._pPosition.y - _actorFighterOwner._pMapData._yMin;
		}

		_complete 			= _pTimeNormalised >= 1.0f && distFromGround <= DIST_FROMGROUND_TO_FINISH;
	}
	
	protected override void FixedUpdatePlaying ()
	{
		base.FixedUpdatePlaying ();

		if( !_pHasOwnerValid ){
			return;
		}

		// Turns the fighter to face opposite the damage direction.
		_actorOwner._pForward = Vector3.RotateTowards( _actorOwner._pForward, -_dirOfDamage, _angVelTurnRad * Time.fixedDeltaTime, 0.0f );

		if( _pTimeNormalised < 1.0f ){
			// The sine arc starts and ends at the start height and peaks at _displacementVertical
			// when normalised time is 0.5.
			_heightCurrent 	= _heightInitial + Mathf.Sin( Mathf.PI * _pTimeNormalised ) * _displacementVertical;
			// Horizontal drift uses the fixed _speedMaxHoriz and is not scaled by impulse.
			_dummyVector 	= _actorOwner._pPosition + _dirOfDamage * (_speedMaxHoriz * Time.fixedDeltaTime);
			_dummyVector.y 	= _heightCurrent;
			_actorFighterOwner._pPosition = _dummyVector;
			_dummyVector = Vector3.zero;
		}else if( _pHasControllerValid && _pController._pMapData != null ){
			_dummyVector 	= _actorOwner._pPosition;
			if( _pController._pMapData._yMin < _actorFighterOwner._pPosition.y ){
				// Falls at 18 units per second until at or below _yMin, which satisfies the ground
				// check in UpdatePlaying.
				_dummyVector.y -= 18.0f * Time.fixedDeltaTime;
			}
			_actorFighterOwner._pPosition = _dummyVector;
			_dummyVector = Vector3.zero;
		}
	}
}
