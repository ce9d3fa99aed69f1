/*
 * Drives a pooled bomb projectile through a fixed sequence of states, advancing one step per
 * UpdateProjectileClassSpecific call. SetUpForUse resets it to START, and UpdateStarting places it
 * above the world origin at its current height, facing the camera, and gathers build-up fx.
 * SPAWNING waits out those fx, MOVING_TO drops the bomb to the map floor, PLAYING_ANIM waits for
 * the animator's jump state to finish, MOVING_AWAY flies back to the start point, and FINISHED
 * explodes, shuts the fx down and returns the actor. SwitchToState owns every enter and exit side
 * effect and resets _timeInState, so each UpdateX method only checks its own exit condition.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using GameDefines;

public class ActorAnimBomb : ActorProjectile
{
    /// <summary>
    /// Units per second for both legs of the flight; at 60 frames per second MoveTowards advances
    /// about 0.83 units per frame, and it never overshoots its target.
    /// </summary>
    private const float SPEED_MOVE = 50f;

    /// <summary>
    /// Spawn points for SpawnAreaDamage, indexed by its originIndex; empty slots are allowed and
    /// make that request do nothing.
    /// </summary>
    public Transform[] _effectMarkers;

    /// <summary>
    /// Bomb-specific state machine; the states are visited in the order listed, and FINISHED ends
    /// the use by returning the actor.
    /// </summary>
    private enum EStateB
    {
        START,
        SPAWNING,
        MOVING_TO,
        MOVING_AWAY,
        PLAYING_ANIM,
        FINISHED
    }
    private EStateB _stateB = EStateB.START;

    private Animator _animator = null;
    /// <summary>
    /// Hashed once so SwitchToState can set the animator's Bomb bool without hashing the string on
    /// every transition.
    /// </summary>
    public static readonly int ANIM_PARAM_BOOL_BOMB = Animator.StringToHash("Bomb");

    /// <summary>
    /// Filled in by UpdateStarting and used as the MOVING_AWAY target; the forward default only
    /// matters before START has run.
    /// </summary>
    private Vector3 _startPos = Vector3.forward;
    /// <summary>
    /// Floor point the bomb falls to, refreshed on every SPAWNING frame from the current position
    /// with y set to the map's minimum; it stays zero if there is no map data.
    /// </summary>
    private Vector3 _destPos = Vector3.zero;

    private GUIStyle _guiStyle = new GUIStyle();

    protected override void Awake()
    {
        base.Awake();
        _animator = GetComponentInChildren<Animator>();
    }

    public override void Initialise()
    {
        base.Initialise();
    }

    /// <summary>
    /// Re-entering START also runs the exit logic of whatever state the bomb was left in, so a
    /// reused bomb that was left in FINISHED hides _objectToMove here.
    /// </summary>
    public override void SetUpForUse(Transform origin, Vector3 forward, EAllegiance allegiance, int idActorFirer)
    {
        base.SetUpForUse(origin, forward, allegiance, idActorFirer);

        SwitchToState(EStateB.START);
    }

    /// <summary>
    /// Each guard drops the request silently: a type out of range, no marker array, an index past
    /// the array's end, an empty marker slot, or a pool that hands back no instance. For example,
    /// with three markers an originIndex of 3 fails the length check and nothing spawns. The
    /// spawned damage takes the marker as its origin, and this bomb's forward, allegiance and actor
    /// id as its firer.
    /// </summary>
    public override void SpawnAreaDamage(GameDefines.EAreaDamageType type, int originIndex)
    {
        if (type >= GameDefines.EAreaDamageType.NUM)
        {
            return;
        }
        if (_effectMarkers == null)
        {
            return;
        }
        if (_effectMarkers.Length <= originIndex)
        {
            return;
        }
        if (_effectMarkers[originIndex] == null)
        {
            return;
        }
        ActorAreaDamage instance = null;
        PoolAreaDamage._pInstance.GetInstance(type, out instance);
        if (instance == null)
        {
            return;
        }
        instance.SetUpForUse(_effectMarkers[originIndex], _pForward, _pAllegiance, _pIdActor);
    }

    protected override void UpdateProjectileClassSpecific()
    {
        if (_firstUpdateAfterInitialise)
        {
            _firstUpdateAfterInitialise = false;
        }

        // Accumulated before dispatch; SwitchToState zeroes it, so it counts from the start of the
        // current state.
        _timeInState += Time.deltaTime;
        switch (_stateB)
        {
            case EStateB.START:
                UpdateStarting();
                break;
            case EStateB.SPAWNING:
                UpdateSpawning();
                break;
            case EStateB.MOVING_TO:
                UpdateMovingTo();
                break;
            case EStateB.MOVING_AWAY:
                UpdateMovingAway();
                break;
            case EStateB.PLAYING_ANIM:
                UpdatePlayingAnim();
                break;
            case EStateB.FINISHED:
                UpdateFinished();
                break;
            // Catches a state value outside the enum by returning the actor instead of leaving it
            // stuck.
            default:
                Debug.LogError("ActorAnimBomb::Update - projectile has an invalid state, returning it for saftey.");
                ReturnActor();
                break;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void LookUpDataForActorTypeClass()
    {
        // Data is looked up only once per instance; later calls return before reaching the base
        // lookup.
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
    }

    /// <summary>
    /// Without map position data or a fighter home, the position is applied to the transform at
    /// once; otherwise only _desiredPosition is recorded, and the transform isn't moved here.
    /// </summary>
    protected override void LimitAndSetPosition(Vector3 pos)
    {
        if (_mapDataCurrent == null ||
            _mapDataCurrent._mapPosData == null ||
            _fighterHome == null)
        {
            _desiredPosition = pos;
            transform.position = pos;
            return;
        }

        _desiredPosition = pos;
    }

    /// <summary>
    /// Runs the exit actions of the old state, then sets the new state and zeroes _timeInState,
    /// then runs the entry actions. Switching to the same state still runs both halves.
    /// </summary>
    private void SwitchToState(EStateB state)
    {
        switch (_stateB)
        {
            case EStateB.START:
                break;
            // Leaving FINISHED, which happens when a returned bomb is set up again, hides the
            // moving object that MOVING_TO showed.
            case EStateB.FINISHED:
                if (_objectToMove != null)
                {
                    _objectToMove.SetActive(false);
                }
                break;
            case EStateB.MOVING_TO:
                break;
            // Clearing the bool on exit undoes the value set on entry to PLAYING_ANIM, so the
            // parameter starts false on the next use.
            case EStateB.PLAYING_ANIM:
                if (_animator != null)
                {
                    _animator.SetBool(ANIM_PARAM_BOOL_BOMB, false);
                }
                break;
            default:
                break;
        }
        _stateB = state;
        _timeInState = 0f;
        switch (_stateB)
        {
            // The build-up fx were pooled and positioned in UpdateStarting; they are only shown
            // and fired here.
            case EStateB.SPAWNING:
                if (_fxBuildUp != null)
                {
                    for (int i = 0; i < _fxBuildUp.Count; i++)
                    {
                        if (_fxBuildUp[i] == null)
                        {
                            continue;
                        }
                        _fxBuildUp[i].gameObject.SetActive(true);
                        _fxBuildUp[i].FireRandomFx();
                    }
                }
                break;
            // OnExplode runs on entry, one update before UpdateFinished shuts down the fx and
            // returns the actor.
            case EStateB.FINISHED:
                OnExplode();
                break;
            case EStateB.MOVING_TO:
                if (_objectToMove!= null) 
                {
                   _objectToMove.SetActive(true);
                }
                break;
            case EStateB.MOVING_AWAY:
                // The explode sound group plays when the bomb starts flying away, while the spawn
                // sound group plays on landing in PLAYING_ANIM. Each is skipped if its group is
                // the empty-string constant or if there is no trigger manager.
                if(_soundGroupExplode != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                {
                    SFXTriggerManager.Instance.Fire(_soundGroupExplode);
                }
                break;
            case EStateB.PLAYING_ANIM:
                // play the falling anim, once anim is complete jump up and retreat. e.g. fly up in a straight line to a high Y index.
                if (_animator != null)
                {
                    _animator.SetBool(ANIM_PARAM_BOOL_BOMB, true);
                }
                if(_soundGroupSpawn != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                {
                    SFXTriggerManager.Instance.Fire(_soundGroupSpawn);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Lasts a single frame and always ends by switching to SPAWNING, unless the actor isn't alive,
    /// in which case it tries again on the next update.
    /// </summary>
    private void UpdateStarting()
    {
        if (!_pIsAlive)
        {
            return;
        }

        // Only the current height is kept, and x and z become zero. The facing is the horizontal
        // direction to the camera: with the bomb at height 10 and the camera at (3,5,4), the
        // forward is (0.6,0,0.8).
        _dummyVec1 = Vector3.zero;
        _dummyVec1.y = transform.position.y;
        _dummyVec2 = GlobalDefines._pActiveCameraPos - _dummyVec1;
        _dummyVec2.y = 0f;
        _dummyVec2.Normalize();
        Teleport(_dummyVec1, _dummyVec2);
        _startPos = _dummyVec1;

        // set up any build up particle fx at this destination on the floor.
        if (_fxBuildUpTypes.Length > 0)
        {
            if (_fxBuildUp == null)
            {
                _fxBuildUp = new List<FxInstance>(_fxBuildUpTypes.Length);
            }
            for (int i = 0; i < _fxBuildUpTypes.Length; i++)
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

        // time spawn from longest potential fx at destination
        _timeSpawn = 0;
        if (_fxBuildUp != null)
        {
            for (int i = 0; i < _fxBuildUp.Count; i++)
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
        // The destination is recomputed on every SPAWNING frame, so it follows any change of
        // position during the build-up, and it is fixed once MOVING_TO begins.
        if (_pMapData != null)
        {
            _destPos = _pPosition;
            _destPos.y = _pMapData._yMin;
        }

        // When _waitForBuildUpBeforeMove is false, the bomb leaves SPAWNING on its first update
        // whatever the fx are doing.
        if (_waitForBuildUpBeforeMove && _timeInState < _timeSpawn)
        {
            return;
        }
        SwitchToState(EStateB.MOVING_TO);
    }

    private void UpdateMovingTo()
    {
        float maxDelta = SPEED_MOVE * Time.deltaTime;
        _pPosition = Vector3.MoveTowards(_pPosition, _destPos, maxDelta);
        // MoveTowards returns the target exactly once it is within one step of it, so the
        // tolerance only absorbs floating-point error.
        if (GlobalDefines.IsApproximately(_pPosition, _destPos, 0.01f))
        {
            SwitchToState(EStateB.PLAYING_ANIM);
        }
    }

    /// <summary>
    /// Mirrors UpdateMovingTo, but heads back to the point recorded in UpdateStarting.
    /// </summary>
    private void UpdateMovingAway()
    {
        float maxDelta = SPEED_MOVE * Time.deltaTime;
        _pPosition = Vector3.MoveTowards(_pPosition, _startPos, maxDelta);
        if (GlobalDefines.IsApproximately(_pPosition, _startPos, 0.01f))
        {
            SwitchToState(EStateB.FINISHED);
        }
    }

    /// <summary>
    /// Without an animator there is nothing to wait for, so the bomb goes straight to MOVING_AWAY.
    /// Otherwise it waits until layer 0 is in the jump state and that state has played through once
    /// (normalizedTime at least 1); frames spent in any other animator state keep it here.
    /// </summary>
    private void UpdatePlayingAnim()
    {
        if (_animator == null)
        {
            SwitchToState(EStateB.MOVING_AWAY);
            return;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).nameHash == GlobalDefines.ANIM_STATE_BASE_JUMP)
        {
            if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                SwitchToState(EStateB.MOVING_AWAY);
            }
        }
    }

    /// <summary>
    /// Fx are shut down from the end of the list, so RemoveAt doesn't shift entries that haven't
    /// been visited yet, and Clear then drops any null slots. The firing context is reset before
    /// ReturnActor, so a pooled bomb carries nothing into its next SetUpForUse.
    /// </summary>
    private void UpdateFinished()
    {
        if (!_pIsAlive)
        {
            return;
        }

        if (_fxBuildUp != null &&
            _fxBuildUp.Count > 0)
        {
            for (int i = _fxBuildUp.Count - 1; i >= 0; i--)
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
    /// Debug overlay that prints the bomb's state in grey 9-point text at the left edge, halfway
    /// down the screen.
    /// </summary>
    protected override void OnGUI()
    {
        base.OnGUI();

        if (!_renderDebugInfoPickUp)
        {
            return;
        }

        Vector2 pos = new Vector2(10f, Screen.height * 0.5f);
        int guiW = (int)(Screen.width * DEBUG_SPHERE_RADIUS);
        _guiStyle.fontSize = 9;
        _guiStyle.clipping = TextClipping.Clip;
        _guiStyle.normal.textColor = Color.gray;

        GUI.Box(new Rect((int)pos.x, (int)pos.y, guiW, 25), "STATE: " + _stateB, _guiStyle);
        pos.y += 25f;
    }
}
