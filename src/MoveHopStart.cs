/*
 * Makes a standing fighter hop and turn when its desired orientation differs a lot from its
 * forward. While waiting, it tracks the angle between the fighter's forward and the controller's
 * desired direction. ShouldStart fires once that angle reaches _angleToHop, the fighter is in the
 * movement state at low speed, and the hop cooldown has passed. After starting, the move waits for
 * animation events to report the fighter in the air, then works out the time left before landing.
 * FixedUpdatePlaying rotates the fighter over that time. The move completes when forward is close
 * to the desired direction or the hop state is blending out.
 */
using UnityEngine;
using GameDefines;
using LitJson;

public class MoveHopStart : MoveFighter {
	public const int MOVE_PRIORITY 			= 1;
	public const uint MOVE_STATIC_HASH		= 4020782776u;

	const float TIME_NERF_MULTIPLIER		= 0.8f; // make sure we complete turn before landing, not just start animation

	const float TIME_BETWEEN_HOPS_MIN		= 1.5f;
	/// <summary>
	/// Normalised controller speed at or below which a hop may begin.
	/// </summary>
	const float SPEED_THRESHOLD_TO_ALLOW_START_NORM = 0.5f;
	const float TIME_TO_ALLOW_MOVEMENT_NORM = 0.5f;

	private float _angleToHop				= 35.0f;
	private float _angleCurrent				= 0.0f;
	private float _angVelTurnRad			= 0.0f;
	private float _timeLeftToTurn			= 0.0f;

	/// <summary>
	/// Also gates _pAllowsMovement. It becomes true only when the fighter is airborne and the turn
	/// time has been worked out.
	/// </summary>
	private bool _hasLeftGround				= false;
	private float _timeOfLastHopStart		= 0.0f;

	private Vector3 _dirOurForward			= Vector3.forward;
	private Vector3 _dirOurDesired			= Vector3.forward;

	private AnimatorStateInfo _dummyStateInfo;

	// Use this for initialization
	public MoveHopStart( MovementSystemFighter movementSystem ) : base(movementSystem) {}

	public override int _pPriority { 
		get { return MOVE_PRIORITY; }
	}

	public override uint _pHashId {
		get { return MOVE_STATIC_HASH; }
	}

	public override bool _pAllowsInput { 
		get { return true; }
	}

	public override bool _pCanAbort { 
		get { return true; } 
	}

	public override bool _pAllowsMovement { 
		get { return _hasLeftGround; }
	}
	
	public override bool _pHasCompleted { 
		get { 
			if( !_pHasOwnerValid ){
				return true;
			}

			// Completes early once forward is within a 0.1 tolerance of the desired direction.
			if( GlobalDefines.IsApproximately( _dirOurForward, _dirOurDesired, 0.1f ) ){
				return true;
			}

			if(		_pHasMoveSysValid
				&&	_pMoveSysFighter.IsBlendingOutOfState(GlobalDefines.ANIM_STATE_BASE_HOPSTART,-1) 
			){
				return true;
			}

			return false;
		} 
	}

	public override void InitialiseData ()
	{
		base.InitialiseData ();


		if( _pHasOwnerValid && _actorFighterOwner._pDataActor != null ){
			JsonData data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Hop_AngleToInitiate" );
			if( data != null ){
				_angleToHop = (float)data;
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

		if( _angleCurrent < _angleToHop ){
			return false;
		}

		if( _pMoveSysFighter._pAnimEvents == null ){
			return false;
		}

		_hasLeftGround 			= false;
		// realtimeSinceStartup is unaffected by timeScale, so the 1.5 s cooldown runs in real
		// time.
		_timeOfLastHopStart		= Time.realtimeSinceStartup;

		if( base.Start() ){
			if( _pHasAnimatorValid ){
				_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_HOPSTAND, true );
			}
			return true;
		}

		return false;
	}

	protected override void OnFinishAndAbort ()
	{
		if( _pHasAnimatorValid ){
			_pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_HOPSTAND, false );
		}
		base.OnFinishAndAbort ();
	}

	protected override void UpdatePlaying ()
	{
		base.UpdatePlaying ();

		if( !_pSystemsCheckFull ){
			return;
		}

		if( !_hasLeftGround ){
			// Polled each frame until the fighter is in the air. If WorkOutTimeToTurn fails, the
			// flag drops back to false and the attempt repeats next frame.
			_hasLeftGround = _pMoveSysFighter._pAnimEvents._pIsInAir;
			
			if( _hasLeftGround ){
				_hasLeftGround = WorkOutTimeToTurn();
			}else{
				return;
			}
		}
	}

	protected override void FixedUpdatePlaying ()
	{
		base.FixedUpdatePlaying ();

		if( !_hasLeftGround ){
			return;
		}

		if( !_pSystemsCheckFull ){
			return;
		}

		// handle turning
		_dirOurForward = _actorFighterOwner._pForward;
		_dirOurDesired = _pController._pDirectionOriDesired;
		_angleCurrent = Vector3.Angle( _dirOurForward, _dirOurDesired );

		// With no time left, the fighter snaps straight to the desired direction.
		if( _timeLeftToTurn <= 0.0f ){
			_dirOurForward = _dirOurDesired;
		}else{
			// Remaining angle ÷ remaining time, recomputed every step so a changing desired
			// direction is still reached on time. For example, 90° with 0.5 s left gives π rad/s.
			_angVelTurnRad = (_angleCurrent * Mathf.Deg2Rad) / _timeLeftToTurn;
			_dirOurForward = Vector3.RotateTowards( _dirOurForward, _dirOurDesired, _angVelTurnRad * Time.fixedDeltaTime, 0.0f );
			_timeLeftToTurn -= Time.fixedDeltaTime;
		}
		_actorFighterOwner._pForward = _dirOurForward;
	}

	protected override void UpdateWaitingToStart ()
	{
		base.UpdateWaitingToStart ();

		if( !_pHasOwnerValid ){
			return;
		}

		if( !_pHasControllerValid ){
			return;
		}

		if( _pController._pDirectionOriDesired == Vector3.zero	){
			_angleCurrent = 0.0f;
		}
		_dirOurForward = _actorFighterOwner._pForward;
		_dirOurDesired = _pController._pDirectionOriDesired;
		_angleCurrent = Vector3.Angle( _dirOurForward, _dirOurDesired );
	}

	protected override bool ShouldStart ()
	{
		if( !_pSystemsCheckFull ) {
			return false;
		}

		if( GlobalDefines._pSpecialMoveActive ){
			return false;
		}

		if(		_pMoveSys.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_MOVEMENT,-1) 
			&& 	_pController._pSpeedCurrentNormalised <= SPEED_THRESHOLD_TO_ALLOW_START_NORM
			&&	( Time.realtimeSinceStartup - _timeOfLastHopStart ) >= TIME_BETWEEN_HOPS_MIN
			&&	_angleCurrent >= _angleToHop
		){
			return true;
		}

		return false;
	}

	/// <summary>
	/// Finds the hop state's info, using the next state if the layer is still transitioning into
	/// it. It converts the normalised gap to landing into seconds, then shortens it. Example:
	/// landing at norm 0.6, now at 0.2, length 1 s, speed 1 gives 0.4 s × 0.8 = 0.32 s. It returns
	/// false, leaving the turn unscheduled, if the hop state cannot be found.
	/// </summary>
	private bool WorkOutTimeToTurn() {
		if( !_pHasAnimEventsValid ){
			return false;
		}

		if( !_pHasAnimatorValid ){
			return false;
		}

		_dummyStateInfo = _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE );
		if( _dummyStateInfo.nameHash != GlobalDefines.ANIM_STATE_BASE_HOPSTART ){
			if( _pAnimator.IsInTransition( GlobalDefines.ANIM_LAYERINDEX_BASE ) ){
				_dummyStateInfo = _pAnimator.GetNextAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE );
				if( _dummyStateInfo.nameHash != GlobalDefines.ANIM_STATE_BASE_HOPSTART ){
					Debug.LogError("MoveHopStart::WorkOurTimeToTurn - cant find our desired state, move will break 1");
					return false;
				}
			}else{
				return false;
			}
		} 
		float timeToHitNormalised = _pMoveSysFighter._pAnimEvents._pInAirLandTimeNorm - _dummyStateInfo.normalizedTime;

		// Dividing by animator speed gives real seconds for one pass of the clip.
		float timeToHit = _dummyStateInfo.length / _pAnimator.speed;
		_timeLeftToTurn = timeToHit * timeToHitNormalised;
		_timeLeftToTurn *= TIME_NERF_MULTIPLIER;

		return true;
	}
}
