/*
 * Drives an AI fighter toward a weapon pickup, or toward a destructible object when no weapon is
 * set, using a small state machine on top of the base path-traversal movement. The root behaviour
 * passes targets in through SetWeapon and SetDestructible. OnUpdate ends the behaviour once the
 * owner stops fighting or already holds a weapon, and otherwise ticks the current state. WAITING
 * picks a target, the two moving states watch for path completion and rebuild failed paths a
 * limited number of times, and FINISHED stops movement and calls Finish.
 */
using UnityEngine;
using GameDefines;
using KnowledgeSystem;

public class BehaveMoveToWeapon : BehaveMoveToDestTraversePath {
	/// <summary>
	/// Path builds allowed per target. The count is raised in CreateMovementTowards and reset
	/// whenever a new target is set.
	/// </summary>
	private const int ATTEMPTS_BEFORE_QUIT = 5;
	/// <summary>
	/// Seconds spent in WAITING with neither target usable before the behaviour finishes itself.
	/// </summary>
	private const float TIME_TO_WAIT_BEFORE_QUIT = 2f;
	/// <summary>
	/// Minimum seconds in WAITING before any target is chosen, so every entry to WAITING delays
	/// movement by at least this long.
	/// </summary>
	private const float TIME_WEAPON_WAIT = 0.5f;

	enum STATE {
		MTW_WAITING,
		MTW_MOVING_TO_DESTRUCTIBLE,
		MTW_MOVING_TO_WEAPON,
		MTW_FINISHED,

		NUM_STATES
	};

	private int _attemptsAtThisObject;
	private bool _waitingForWeapon;

	private STATE _stateCurrent;
	private float _timerBehaviour;
	private float _timerState;
	/// <summary>
	/// Owner health recorded when a move starts. A drop below it while heading to a destructible
	/// ends the behaviour.
	/// </summary>
	private float _lifeAtMoveStart;

	private ActorPickUp _weapon;
	private ActorDestructible _destructible;


	public BehaveMoveToWeapon() {}

	#region setup / helper functions

	public override int _pBehaviourType		{ get { return (int)EBehaviourCore.MOVE_TOWARDS_WEAPON; } }

	/// <summary>
	/// A target counts only while it is non-null and still in use, so a consumed object is treated
	/// as gone.
	/// </summary>
	private bool _pHasDestructible			{ get { return ((_destructible != null) && ( _destructible._pIsInUse));		} }
	private bool _pHasWeapon				{ get { return ((_weapon != null) && ( _weapon._pIsInUse));						} }
	/// <summary>
	/// Attempts are counted before each build, so failed paths are rebuilt after builds one to
	/// four, and a failure on the fifth build finishes instead.
	/// </summary>
	private bool _pShouldAttemptReplan		{ get { return _attemptsAtThisObject < ATTEMPTS_BEFORE_QUIT;					} }
	private ActorFighter _pOwnerActorFighter{ get { return (ActorFighter)_pOwnerActor;										} }


	public override void InitialiseData () {
		// The state is set before base initialisation runs. Entering WAITING stops any movement.
		SwitchToState(STATE.MTW_WAITING);
		base.InitialiseData();
	}
		
	/// <summary>
	/// Ignores null, stores the target and resets the attempt count. A move toward a weapon or an
	/// existing wait is left untouched, so a weapon keeps priority. Any other state drops back to
	/// WAITING, which chooses the target again after the wait.
	/// </summary>
	public void SetDestructible(ref ActorDestructible destructible) {
		if(destructible == null) {
			return;
		}

		_attemptsAtThisObject = 0;
		_destructible = destructible;

		if( (_stateCurrent != STATE.MTW_MOVING_TO_WEAPON) && (_stateCurrent != STATE.MTW_WAITING)) {
			SwitchToState(STATE.MTW_WAITING);
		}
	}

	/// <summary>
	/// Ignores null, stores the target and resets the attempt count. Unlike SetDestructible, this
	/// restarts WAITING from every other state, including an ongoing move toward a weapon, so the
	/// path is rebuilt toward the new weapon.
	/// </summary>
	public void SetWeapon(ref ActorPickUp weapon) {
		if(weapon == null) {
			return;
		}

		_attemptsAtThisObject = 0;
		_weapon = weapon;

		if(_stateCurrent != STATE.MTW_WAITING) {
			SwitchToState(STATE.MTW_WAITING);
		}
	}
	#endregion

	protected override void OnUpdate () {
		base.OnUpdate();

		// The return happens only on the transition. An already finished behaviour falls through
		// to the state switch, which does nothing for FINISHED.
		if( !_pShouldUpdate || !_pOwnerActorFighter._pIsFighting) {
			if(_stateCurrent != STATE.MTW_FINISHED) {
				SwitchToState(STATE.MTW_FINISHED);
				return;
			}
		}

		// Once the owner holds any weapon, there is nothing left to fetch.
		if( _pOwnerActorFighter._pHasWeapon) {
			if(_stateCurrent != STATE.MTW_FINISHED) {
				SwitchToState(STATE.MTW_FINISHED);
				return;
			}
		}

		_timerBehaviour += Time.deltaTime;
		_timerState += Time.deltaTime;
		
		switch(_stateCurrent) {
		case STATE.MTW_WAITING:					UpdateWaiting();									break;

		case STATE.MTW_MOVING_TO_DESTRUCTIBLE:	UpdateMovingToDestructible();						break;
		case STATE.MTW_MOVING_TO_WEAPON:		UpdateMovingToWeapon();								break;
		default:
			break;
		}

	}

	protected override void OnShutdown () {
		base.OnShutdown();

		_destructible = null;
		_weapon = null;
	}

	protected override void OnPause () {
		base.OnPause();

		SwitchToState(STATE.MTW_WAITING);
	}

	protected override void OnUnPause () {
		base.OnUnPause();
	}


	/// <summary>
	/// The first switch has no exit actions. The timer reset and state assignment must come before
	/// the entry actions, because CreateMovementTowards reads _stateCurrent to choose between
	/// weapon and destructible. Re-entering the same moving state rebuilds the path.
	/// </summary>
	private void SwitchToState(STATE stateNew) {
		switch(_stateCurrent) {
		case STATE.MTW_WAITING:					break;
		case STATE.MTW_MOVING_TO_DESTRUCTIBLE:	break;
		case STATE.MTW_MOVING_TO_WEAPON:		break;
		default:								break;
		}
		
		_timerState = 0f;
		_stateCurrent = stateNew;
		
		switch(_stateCurrent) {
		case STATE.MTW_WAITING:
			_waitingForWeapon = false;

			StopMovement();

			break;

		case STATE.MTW_MOVING_TO_DESTRUCTIBLE:
		case STATE.MTW_MOVING_TO_WEAPON:
			CreateMovementTowards();

			if(_pHasOwner) {
				// Baseline for the damage check in UpdateMovingToDestructible.
				_lifeAtMoveStart = _pOwnerActor._pHealth;
			}

			break;

		case STATE.MTW_FINISHED:
			StopMovement();
			
			Finish();
			break;
		default:
			break;
		}
	}

	private void UpdateWaiting() {
		// Example: entering WAITING with only a destructible set starts the move at 0.5 s. With
		// neither target set, the checks repeat each frame until 2 s and then finish. A usable
		// weapon always wins over a destructible.
		if(_timerState < TIME_WEAPON_WAIT) {
			return;
		}		

		if(_pHasWeapon) {
			SwitchToState(STATE.MTW_MOVING_TO_WEAPON);
			return;
		}
		else if(_pHasDestructible) {
			SwitchToState(STATE.MTW_MOVING_TO_DESTRUCTIBLE);
			return;
		}
		else if(_timerState >= TIME_TO_WAIT_BEFORE_QUIT) {

			SwitchToState(STATE.MTW_FINISHED);
			if(_pHasOwner) {
				Debug.Log("BehaveMoveToWeapon::UpdateWaiting - wait time is up, finishing behaviour. Owner: " + _pOwnerActor._pIdActor);
			}
		}
	}

	private void UpdateMovingToDestructible() {
		
		if(!_pHasOwner) {
			return;
		}

		//if we're done, wait a sec (unless we've traversed cleanly)
		if(_pIsFinishedPathTraversal) {
			// A failed path with attempts left re-enters a moving state, which rebuilds the path
			// and prefers a weapon if one has appeared. A clean arrival goes to WAITING, where
			// targets are checked again after the wait. A failure with no attempts left finishes.
			// If a rebuild is due but neither target is usable, the checks below run instead.
			if(_pIsFinishedInError && _pShouldAttemptReplan) {

				if(_pHasWeapon) {
			 		SwitchToState(STATE.MTW_MOVING_TO_WEAPON);
					return;
				}
				else if(_pHasDestructible) {
					SwitchToState(STATE.MTW_MOVING_TO_DESTRUCTIBLE);
					return;
				}
			}
			else {
				SwitchToState(_pIsFinishedInError ? STATE.MTW_FINISHED : STATE.MTW_WAITING);
				return;
			}
		}
		
		//We've been hit since getting here, we're bailing
		if(_lifeAtMoveStart > _pOwnerActor._pHealth) {
			SwitchToState(STATE.MTW_FINISHED);
			return;
		}
		
		//If the box has been lost, switch to waiting state to look for another one
		if(!_pHasDestructible) {
			SwitchToState(STATE.MTW_WAITING);
			return;
		}
	}

	/// <summary>
	/// Same completion handling as UpdateMovingToDestructible, but there is no damage check, and
	/// losing the weapon finishes the behaviour instead of returning to WAITING.
	/// </summary>
	private void UpdateMovingToWeapon() {

		if(!_pHasOwner) {
			return;
		}

		//If we're done, wait a sec (unless we've traversed cleanly)
		if(_pIsFinishedPathTraversal) {
			if(_pIsFinishedInError && _pShouldAttemptReplan) {

				if(_pHasWeapon) {
			 		SwitchToState(STATE.MTW_MOVING_TO_WEAPON);
					return;
				}
				else if(_pHasDestructible) {
					SwitchToState(STATE.MTW_MOVING_TO_DESTRUCTIBLE);
					return;
				}
			}
			else {
				SwitchToState(_pIsFinishedInError ? STATE.MTW_FINISHED : STATE.MTW_WAITING);
				return;
			}
		}

		//If the weapon has been lost, finish the behaviour
		if(!_pHasWeapon) {
			SwitchToState(STATE.MTW_FINISHED);
			return;
		}

	}

	/// <summary>
	/// Builds a directional path toward the current state's target and hands it to the base mover.
	/// When neither target is usable, it returns without counting an attempt.
	/// </summary>
	private void CreateMovementTowards() {
		PathFinder dummyPF = null;

		if( !_pHasDestructible && !_pHasWeapon) {
			return;
		}
	
		// Counted before the pathfinder is requested, so a failed request still uses up an
		// attempt.
		++_attemptsAtThisObject;

		if(PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref dummyPF)) {
			// Falls back to the owner's own position if the current state has no matching usable
			// target.
			Vector3 posTarget = _pOwnerActor._pPosition;
			if( (_stateCurrent == STATE.MTW_MOVING_TO_DESTRUCTIBLE) && _pHasDestructible) {
				posTarget = _destructible._pPosition;
				// Height comes from the target's _yMin map bound, not from its position.
				posTarget.y = _destructible._pMapData._yMin;
			}
			else if( (_stateCurrent == STATE.MTW_MOVING_TO_WEAPON) && _pHasWeapon) {
				posTarget = _weapon._pPosition;
				posTarget.y = _weapon._pMapData._yMin;
			}
			
			if(dummyPF != null) {
				dummyPF.SetUp(ref _path, _ourPosCurrent, posTarget, _heightDiffMax, 300);
				((PathFinderInDir)(dummyPF))._pDirection = (posTarget - _ourPosCurrent).normalized;
				MoveToDestUsingPathFinder(dummyPF);
				return;
			}
		}
		
		// Reached when the pool returns no pathfinder. The behaviour finishes instead of waiting.
		Debug.LogWarning("BehaveMoveToPickUp::CreateMovementTowards - Creation of pathfinder failed.");
		SwitchToState(STATE.MTW_FINISHED);
	}

	#region debug functions
	public override void OnDrawGizmos() {
		base.OnDrawGizmos();
	}
	
	/// <summary>
	/// Adds one 25-pixel row showing the state name under the base output and moves textPos down
	/// for the next caller.
	/// </summary>
	public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) {
		base.OnGUI(width, ref textPos, ref style);
		
		GUI.Box(	new Rect((int)textPos.x, (int)textPos.y, width, 25f),
		            _stateCurrent.ToString(),
		            style);
		textPos.y += 25f;
	}
	#endregion

}
