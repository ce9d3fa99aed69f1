/*
 * Drives a homing boomerang projectile through a state machine from START through SPAWNING and
 * MOVING_TO, then loops MOVING_AWAY, TURN_AROUND and MOVING_TO until it reaches FINISHED. Each
 * frame UpdateProjectileClassSpecific first re-targets the active fighter of the opposing
 * allegiance, which refreshes _dirToTarget and _distToTargetSqrd for the state handlers. All
 * transitions go through SwitchToState, which runs exit work for the old state, then entry work
 * for the new one. A pass is counted whenever MOVING_TO is left, and _numPasses passes end the
 * flight. JSON actor data may override overshoot distance, pass count and the move sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDefines;
using LitJson;
using System;
using BrideFen;

public class ActorBoomerang : ActorProjectile
{
	/// <summary>
	/// The base class presumably limits how fast the actual position catches up to
	/// _desiredPosition. This boomerang raises that cap to 200.
	/// </summary>
	protected override float _pSpeedPositionCorrectionMax {
		get { return SPEED_POSITION_CORRECTION; }
	}
	
	/// <summary>
	/// Seconds spent moving away after the final pass before the boomerang finishes.
	/// </summary>
	private const float TIME_BEFORE_FINISH = 2.0f;
	private const float SPEED_POSITION_CORRECTION = 200.0f;
    private const string JSNNODE_DIST_OVERSHOOT = "DistOvershoot";
    private const string JSNNODE_NUM_PASSES = "NumPasses";
	private const string JSNNODE_SOUNDGROUP_MOVETO = "SoundGroup_MoveTo";
	private const string JSNNODE_SOUNDGROUP_MOVEAWAY = "SoundGroup_MoveAway";
	
	private enum EStateB
	{
		START,
		SPAWNING,
		MOVING_TO,
		MOVING_AWAY,
		TURN_AROUND,
		FINISHED
	};
	
	public bool _lockToMapHeight = false;
	
    private int _numPasses = 2;
    private int _numPassesDone = 0;
    /// <summary>
    /// Stored squared so it can be compared with sqrMagnitude. If no data node is found,
    /// LookUpDataForActorTypeClass still squares this default, so 9 becomes 81, an overshoot
    /// distance of 9.
    /// </summary>
    private float _distOverShootSqrd = 9.0f;
	private float _distToTargetSqrd = 0.0f;
	private string _soundGroupMoveTo = _cEmptyString;
	private string _soundGroupMoveAway = _cEmptyString;
	private EStateB _stateB = EStateB.START;
	private Vector3 _dirToTarget = Vector3.forward;
	private GUIStyle _guiStyle = new GUIStyle();
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void Initialise()
	{
		base.Initialise();
	}

	public override void SetUpForUse(Transform origin, Vector3 forward, EAllegiance allegiance, int idActorFirer)
	{
		base.SetUpForUse(origin, forward, allegiance, idActorFirer);
		
		// Restarting through SwitchToState runs the old state's exit work first. A reused
		// boomerang leaving FINISHED hides _objectToMove, and entering START resets _numPassesDone
		// to 0.
		SwitchToState(EStateB.START);
	}

	protected override void UpdateProjectileClassSpecific()
	{
		if (_firstUpdateAfterInitialise)
		{
			_firstUpdateAfterInitialise = false;
		}
		
		_timeInState += Time.deltaTime;
		
		// Losing the target at any point other than FINISHED ends the flight early. The return
		// waits for UpdateFinished on a later frame.
		if (_stateB != EStateB.FINISHED)
		{
			UpdateTargetFighter();
			
			if (_fighterHome == null)
			{
				SwitchToState(EStateB.FINISHED);
				return;
			}
		}
		
		switch (_stateB)
		{
			case EStateB.START:
			{
				UpdateStarting();
				break;
			}
			case EStateB.SPAWNING:
			{
				UpdateSpawning();	
				break;
			}
			case EStateB.MOVING_TO:
			{
				UpdateMovingTo();
				break;
			}
			case EStateB.MOVING_AWAY:
			{
				UpdateMovingAway();
				break;
			}
			case EStateB.TURN_AROUND:
			{
				UpdateTurnAround();
				break;
			}
			case EStateB.FINISHED:
			{
				UpdateFinished();
				break;
			}
			default:
			{
				Debug.LogError("ActorBoomerang::Update - projectile has an invalid state, returning it for saftey.");
				ReturnActor();
				return;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	protected override void LookUpDataForActorTypeClass()
	{
		if (_hasLookedUpData)
		{
			return;
		}
		
		base.LookUpDataForActorTypeClass();

		if (_type >= GameDefines.EProjectileType.NUM_PROJECTILES)
		{
			return;
		}
		
		if (_dataActor == null)
		{
			return;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_DIST_OVERSHOOT);
		if (_dummyData != null)
		{
			_distOverShootSqrd = (float)_dummyData;
		}
		// Squared unconditionally, whether the value came from data or from the field default.
		_distOverShootSqrd *= _distOverShootSqrd;
		
		_dummyData = _dataActor.TryGet(JSNNODE_NUM_PASSES);
		if (_dummyData != null)
		{
			_numPasses = (int)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_MOVETO);
		if (_dummyData != null)
		{
			_soundGroupMoveTo = (string)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_MOVEAWAY);
		if (_dummyData != null)
		{
			_soundGroupMoveAway = (string)_dummyData;
		}
	}

	/// <summary>
	/// Clamps height and flattens _forward to horizontal whenever it clamps. With _lockToMapHeight,
	/// y stays between the map floor and the target's y. Otherwise y is kept from dropping below
	/// the home fighter's y. Only the early-out branch writes transform.position directly; the
	/// others only set _desiredPosition.
	/// </summary>
	protected override void LimitAndSetPosition(Vector3 pos)
	{
		if (_mapDataCurrent == null || _mapDataCurrent._mapPosData == null || _fighterHome == null)
		{
			_desiredPosition = pos;
			transform.position = pos;
	
			return;
		}
		
		_desiredPosition = pos;
		
		if (_lockToMapHeight)
		{
			if (_desiredPosition.y < _mapDataCurrent._yMin)
			{
				_desiredPosition.y = _mapDataCurrent._yMin;
	
				_forward.y = 0.0f;
				_forward.Normalize();
			}
			else if (_desiredPosition.y > _fighterHome._pTargetPos.y)
			{
				_desiredPosition.y = _fighterHome._pTargetPos.y;
	
				_forward.y = 0.0f;
				_forward.Normalize();
			}
		}
		else if (_desiredPosition.y < _fighterHome._pPosition.y)
		{
			_desiredPosition.y = _fighterHome._pPosition.y;
			
			_forward.y = 0.0f;
			_forward.Normalize();
		}
	}

	private void SwitchToState(EStateB state)
	{
		// Exit actions for the state being left. Leaving MOVING_TO counts a completed pass, and
		// leaving FINISHED hides the moved object.
		switch (_stateB)
		{
			case (EStateB.FINISHED):
			{
				if (_objectToMove != null)
				{
					_objectToMove.SetActive(false);
				}
				break;
			}
			case (EStateB.MOVING_TO):
			{
				_numPassesDone += 1;
				break;
			}
			default:
			{
				break;
			}
		}
		
		_stateB = state;
		_timeInState = 0.0f;
		
		// Entry actions for the new state. _timeInState has already been reset, so timers in the
		// update handlers start from this switch.
		switch (_stateB)
		{
			case EStateB.SPAWNING:
			{
				if (_fxBuildUp != null)
				{
					for (int i = 0; i < _fxBuildUp.Count; ++i)
					{
						if (_fxBuildUp[i] == null)
						{
							continue;
						}
						
						_fxBuildUp[i].gameObject.SetActive(true);
						_fxBuildUp[i].FireRandomFx();
					}
				}
				
				if (_soundGroupSpawn != _cEmptyString)
				{
					if (SFXTriggerManager.Instance != null)
					{
						SFXTriggerManager.Instance.Fire(_soundGroupSpawn, null);
					}
				}
				
				if (_soundGroupMoving != _cEmptyString)
				{
					if (SFXTriggerManager.Instance != null)
					{
						_soundSourceLoop = SFXTriggerManager.Instance.Fire(_soundGroupMoving, null);
					}
				}
				break;
			}
			case EStateB.FINISHED:
			{
				OnExplode();
				
				if (_soundGroupExplode != _cEmptyString)
				{
					if (SFXTriggerManager.Instance != null)
					{
						SFXTriggerManager.Instance.Fire(_soundGroupExplode, null);
					}
				}
				
				if (_soundSourceLoop != null)
				{
					// The loop source is cleared only if it is still playing.
					if (_soundSourceLoop.isPlaying)
					{
						_soundSourceLoop.Stop();
						_soundSourceLoop = null;
					}
				}
				break;
			}
			case EStateB.MOVING_TO:
			{
				if (_objectToMove != null)
				{
					_objectToMove.SetActive(true);
				}
				
				if (_soundGroupMoveTo != _cEmptyString)
				{
					if (SFXTriggerManager.Instance != null)
					{
						SFXTriggerManager.Instance.Fire(_soundGroupMoveTo, null);
					}
				}
				break;
			}
			case EStateB.MOVING_AWAY:
			{
				if (_soundGroupMoveAway != _cEmptyString)
				{
					if (SFXTriggerManager.Instance != null)
					{
						SFXTriggerManager.Instance.Fire(_soundGroupMoveAway, null);
					}
				}
				
				// The overshoot distance in UpdateMovingAway is measured from this point, where
				// the target was hit.
				_posAtStart = _pPosition;
				break;
			}
			case (EStateB.START):
			{
				_numPassesDone = 0;
				break;
			}
			default:
			{
				break;
			}
		}
	}
	
	private void UpdateTargetFighter()
	{
		// Targets the currently active fighter of the other side. AUTOBOT aims at DECEPTICON, and
		// any other allegiance aims at AUTOBOT.
		ManagerFight._pInstance.GetFighterCurrentlyActive(
				(_allegiance == EAllegiance.AUTOBOT) ? EAllegiance.DECEPTICON : EAllegiance.AUTOBOT, out _fighterHome);
		
		if (_fighterHome != null)
		{
			// The direction is normalised only after its squared length is stored, so
			// _distToTargetSqrd is the real squared distance.
			_dirToTarget = _fighterHome._pTargetPos-_pPosition;
			_distToTargetSqrd = _dirToTarget.sqrMagnitude;
			_dirToTarget.Normalize();
		}
	}

	private void UpdateStarting()
	{
		if (!_pIsAlive)
		{
			return;
		}
		
		// Pulls one build-up effect per configured type from the pool and places it at the
		// projectile, facing the camera.
		if (_fxBuildUpTypes.Length > 0)
		{
			if (_fxBuildUp == null)
			{
				_fxBuildUp = new List<FxInstance>(_fxBuildUpTypes.Length);
			}
			
			for (int i = 0; i < _fxBuildUpTypes.Length; ++i)
			{
				PoolFx._pInstance.GetInstance(_fxBuildUpTypes[i], out _dummyFxInstance);
				
				if (_dummyFxInstance != null)
				{
					_dummyFxInstance.transform.position = transform.position;
					_dummyFxInstance.FaceTowards(GlobalDefines._pActiveCameraPos);
					_fxBuildUp.Add(_dummyFxInstance);
					_dummyFxInstance = null;
				}
			}
		}
		
		// The spawn wait becomes the longest build-up effect duration. With no effects it stays 0,
		// so SPAWNING ends on its first update.
		_timeSpawn = 0.0f;
		if (_fxBuildUp != null)
		{
			for (int i = 0; i < _fxBuildUp.Count; ++i)
			{
				if (_fxBuildUp[i] == null)
				{
					continue;
				}
				
				if (_fxBuildUp[i]._pDuration > _timeSpawn)
				{
					_timeSpawn = _fxBuildUp[i]._pDuration;
				}
			}
		}

		SwitchToState(EStateB.SPAWNING);
	}

	private void UpdateSpawning()
	{
		// Without _waitForBuildUpBeforeMove it moves on immediately. Otherwise it holds at the
		// origin until the longest effect has played.
		if (!_waitForBuildUpBeforeMove || _timeInState >= _timeSpawn)
		{
			SwitchToState(EStateB.MOVING_TO);
			return;
		}

		if (_origin == null)
		{
			return;
		}

		Teleport(_origin.position, _forward);
	}
	
	private void UpdateMovingTo()
	{
		// Homing only steers when the heading is already within the allowed cone, where the dot
		// product is at least _angleToAllowHoming. A target behind is not chased here; TURN_AROUND
		// handles that.
		if (Vector3.Dot(_forward, _dirToTarget) >= _angleToAllowHoming)
		{
			_forward = Vector3.RotateTowards(_forward, _dirToTarget, _angVelHoming*Time.deltaTime, 0);
		}

		_pPosition += _forward * (_speedMove * Time.deltaTime);
		_pForward = _forward;

		UpdateRotate();
		
		// A hit means the target centre is inside the projectile radius. It registers area damage
		// at the current position, fires the explosion effects and leaves MOVING_TO, which counts
		// the pass.
		if (_distToTargetSqrd <= _radius*_radius)
		{
			Referee._pInstance.RegisterPointSource(_pPosition, 0.0f, _radius,
			                                       _damage, _impulse, _numPickUpDrop, _damageType,
			                                       _idActorFirer, _allegiance);
			
			if (_fxExplodeTypes != null)
			{
				for (int i = 0; i < _fxExplodeTypes.Length; ++i)
				{
					PoolFx._pInstance.FireInstance(_fxExplodeTypes[i], transform.position);
				}
			}
			
			SwitchToState(EStateB.MOVING_AWAY);
		}
	}
	
	private void UpdateMovingAway()
	{
		_pPosition += _forward * (_speedMove * Time.deltaTime);
		_pForward = _forward;

		UpdateRotate();
		
		// With _numPasses 2, the first hit makes passes 1, so the boomerang overshoots and turns.
		// The second hit makes passes 2, so it then flies on for 2 seconds and finishes.
		if (_numPassesDone >= _numPasses)
		{
	        if (_timeInState >= TIME_BEFORE_FINISH)
	        {
	            SwitchToState(EStateB.FINISHED);
	        }
		}
		else
		{
	        if ((_pPosition-_posAtStart).sqrMagnitude >= _distOverShootSqrd)
	        {
	            SwitchToState(EStateB.TURN_AROUND);
	        }
		}
	}
	
	private void UpdateTurnAround()
	{
		// Turns at a fixed rate toward the target's side until the heading falls inside the homing
		// cone. Then it hands back to MOVING_TO, which does not count a pass because only leaving
		// MOVING_TO does.
		if (Vector3.Dot(_forward, _dirToTarget) < _angleToAllowHoming)
		{
			bool clockwise = (Vector3.Dot(transform.right, _dirToTarget) >= 0.0f);
			// _angVelHoming is treated as radians per second here and converted to degrees for
			// Transform.Rotate.
			float angleToAdd = _angVelHoming*Mathf.Rad2Deg*Time.deltaTime;
			
			if (!clockwise)
			{
				angleToAdd *= -1.0f;
			}

			transform.Rotate(Vector3.up, angleToAdd);
			_forward = transform.forward;
			
			UpdateRotate();
			
			_pPosition += _forward*(_speedMove * Time.deltaTime);
			_pForward = _forward;
		}
		else
		{
			SwitchToState(EStateB.MOVING_TO);
		}
	}
	
	/// <summary>
	/// Runs on the frame after FINISHED was entered. It shuts down the build-up effects, clears
	/// targeting and ownership fields, then returns the actor.
	/// </summary>
	private void UpdateFinished()
	{
		if (!_pIsAlive)
		{
			return;
		}
		
		if (_fxBuildUp != null)
		{
			if (_fxBuildUp.Count > 0)
			{
				for (int i = _fxBuildUp.Count - 1; i >= 0; --i)
				{
					_dummyFxInstance = _fxBuildUp[i];
					
					if (_dummyFxInstance != null)
					{
						_fxBuildUp.RemoveAt(i);
						_dummyFxInstance.ShutdownFx();
						_dummyFxInstance = null;
					}
				}
				_fxBuildUp.Clear();
			}
		}
		
		_origin = null;
		_allegiance = EAllegiance.NEUTRAL;
		_fighterHome = null;
		_idActorFirer = -1;
		_forward = Vector3.forward;
		
		ReturnActor();
	}
	
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		
		if (!_renderDebugInfoPickUp)
		{
			return;
		}
	}
	
	/// <summary>
	/// Debug overlay showing the current state and the passes completed, when
	/// _renderDebugInfoPickUp is set.
	/// </summary>
	protected override void OnGUI()
	{
		base.OnGUI();
		
		if (!_renderDebugInfoPickUp)
		{
			return;
		}
		
		Vector2 guiPos = new Vector2(10.0f, Screen.height * 0.5f);
		
		int w = (int)(Screen.width * DEBUG_SPHERE_RADIUS);
		_guiStyle.fontSize = 9;
		_guiStyle.clipping = TextClipping.Clip;
		_guiStyle.normal.textColor = Color.gray;
		
		GUI.Box(new Rect((int)(guiPos.x), (int)(guiPos.y), w, 25), "STATE: "+_stateB.ToString(), _guiStyle);
		guiPos.y += 25f;
		
		GUI.Box(new Rect((int)(guiPos.x), (int)(guiPos.y), w, 25), "PASSES DONE: "+_numPassesDone.ToString(), _guiStyle);
		guiPos.y += 25f;
	}
}
