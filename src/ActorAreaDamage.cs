/*
 * Runs pooled area-damage effects through a short state machine on each Update. WAITING lasts
 * until SetUpForUse moves one to an origin and switches it to START, where it gathers its fx and
 * sets a spawn time. SPAWNING registers one damage point source with the Referee and plays its
 * sound, and after the longest fx duration FINISHED notifies the _onFinish listeners, shuts the fx
 * down and returns the actor to PoolAreaDamage. Tuning values come from a shared JSON resource
 * keyed by the type name, loaded lazily, with code defaults for anything missing. A static list
 * tracks every instance from Awake to OnDestroy for lookups and bulk returns.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Debug = UnityEngine.Debug;
using GameDefines;

public class ActorAreaDamage : ActorMapLimited
{
    /// <summary>
    /// Listeners are called once, when FINISHED is entered, and then all removed, so each use needs
    /// fresh subscriptions.
    /// </summary>
    public delegate void DOnFinish();
    public event DOnFinish _onFinish;

    /// <summary>
    /// Incremented in Awake, so ids follow creation order across all instances and aren't reused
    /// when an instance is destroyed.
    /// </summary>
    private static int NEXT_ID_ACTOR_AREA_DAMAGE = 0;
    public static List<ActorAreaDamage> _pListActorAreaDamage { get { return _areaDamages; } }
    /// <summary>
    /// Holds every awake instance, whether in use or pooled; an instance is removed in OnDestroy.
    /// </summary>
    private static List<ActorAreaDamage> _areaDamages = new List<ActorAreaDamage>();

    private const float RADIUS_EFFECT_MAX_DEFAULT = 0.5f;
    private const float RADIUS_EFFECT_MIN_DEFAULT = 4f;

    private const float DEBUG_SPHERE_RADIUS = 0.2f;
    private const float IMPULSE_DEFAULT = 2f;
    private const float DAMAGE_DEFAULT = 2f;
    private const string JSON_FILENAME_AREA_DAMAGE = "DataAreaDamages";
    /// <summary>
    /// Parsed JSON shared by all instances; loaded by the first lookup that finds the resource and
    /// reused by later ones.
    /// </summary>
    private static JsonData _dataAreaDamageAll = null;

    private const string JSNNODE_RADIUS_EFFECTMAX = "RadiusEffectMax";
    private const string JSNNODE_RADIUS_EFFECTMIN = "RadiusEffectMin";
    
    // debug!
    public bool _renderDebugInfoAreaDamage = false;
    /// <summary>
    /// Inspector toggle: setting it while in WAITING runs one full cycle outside the pool, and the
    /// toggle clears itself once the cycle starts.
    /// </summary>
    public bool _test = false;
    public bool _faceCamera = false;
    public GameDefines.EAreaDamageType _type;
    public GameDefines.EAreaDamageType _pAreaDamageType { get { return _type; } }

    // effects
    public GameDefines.EFxType[] _fxTypes;
    /// <summary>
    /// Fx instances borrowed from PoolFx for the current use; the list object is kept between uses
    /// and emptied in UpdateFinished.
    /// </summary>
    private List<FxInstance> _fxs;

    // spawning avatar state machine.
    private enum EState
    {
        WAITING,
        START,
        SPAWNING,
        FINISHED,
    }

    // ids
    private int _idAreaDamage;
    public int _pIdActorAreaDamage { get { return _idAreaDamage; } }
    /// <summary>
    /// Passed to the Referee as the source of the damage, and reset to -1 when the effect finishes.
    /// </summary>
    private int _idActorFirer;

    // damage
    private int _damageType;
    private float _impulse = IMPULSE_DEFAULT;
    private float _damage = DAMAGE_DEFAULT;
    private float _radiusEffectMax = RADIUS_EFFECT_MAX_DEFAULT;
    private float _radiusEffectMin = RADIUS_EFFECT_MIN_DEFAULT;
    private int _numPickUpDrop = 0;

    // map & physics
    private Vector3 _posAtStart = Vector3.zero;

    // sounds
    private string _soundGroup = GameDefines.GlobalDefines._cEmptyString;

    // intenals
    private bool _firstUpdateAfterInitialise = false;
    private bool _hasLookedUpData = false;
    /// <summary>
    /// True while a test cycle started by _test is running; it makes ReturnActor skip the pool.
    /// </summary>
    private bool _testing = false;
    private float _timeInState = 0.0f;
    private float _timeSpawn = 0f;
    private EState _state = EState.WAITING;
    private EAllegiance _allegiance = EAllegiance.NEUTRAL;
    private FxInstance _dummyFxInstance = null;

    // static funcs

    public static bool FindActorAreaDamage(int idActorAreaDamage, ref ActorAreaDamage foundAreaDamage)
    {
        foreach (ActorAreaDamage areaDamage in _pListActorAreaDamage)
        {
            if (areaDamage == null)
            {
                continue;
            }
            if (areaDamage._pIdActor == idActorAreaDamage)
            {
                foundAreaDamage = areaDamage;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same search as FindActorAreaDamage, without handing back the instance.
    /// </summary>
    public static bool DoesActorIdBelongToActorAreaDamage(int idActor)
    {
        foreach (ActorAreaDamage areaDamage in _pListActorAreaDamage)
        {
            if (areaDamage == null)
            {
                continue;
            }
            if (areaDamage._pIdActor == idActor)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only instances marked as in use are returned; pooled ones are skipped.
    /// </summary>
    public static void ReturnAllAreaDamages()
    {
        if (_pListActorAreaDamage == null)
        {
            return;
        }
        for (int i = 0; i < _pListActorAreaDamage.Count; i++)
        {
            if (_pListActorAreaDamage[i] == null)
            {
                continue;
            }
            if(_pListActorAreaDamage[i]._inUse)
                _pListActorAreaDamage[i].ReturnActor();
        }
    }

    /// <summary>
    /// The Contains check stops an instance from being listed or numbered twice if Awake runs
    /// again.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (_areaDamages.Contains(this) == false)
        {
            _areaDamages.Add(this);
            _idAreaDamage = NEXT_ID_ACTOR_AREA_DAMAGE;
            NEXT_ID_ACTOR_AREA_DAMAGE++;
        }
    }

    /// <summary>
    /// A null origin makes the call do nothing. Otherwise the instance is teleported to the origin,
    /// activated and put in START, so the next Update sets up its fx.
    /// </summary>
    public void SetUpForUse(Transform origin, Vector3 forward, EAllegiance allegiance, int idActorFirer)
    {
        if (origin == null)
        {
            return;
        }

        Teleport(origin.position, forward);
        _allegiance = allegiance;
        _idActorFirer = idActorFirer;

        gameObject.SetActive(true);
        SwitchToState(EState.START);
    }

    public override void Initialise()
    {
        base.Initialise();
        _firstUpdateAfterInitialise = true;
    }

    /// <summary>
    /// A test cycle ends here without going to any pool. When a pool exists, it frees this instance
    /// by its type and area-damage id.
    /// </summary>
    public override void ReturnActor()
    {
        SwitchToState(EState.WAITING); // so that any OnGUI dbg info states I'm in the right state.
        _inUse = false; // if I call PoolAreaDamage::FreeInstance, it'll call here back thru ActorSpawnable::ReturnActor.
        if (_testing)
        {
            _testing = false;
            return;
        }
        if (PoolAreaDamage._pInstance == null)
        {
            // dev has probably ended play and OnDisable may call this when we're sweeping up.
            base.ReturnActor();
            return;
        }
        PoolAreaDamage._pInstance.FreeInstance(_type, _idAreaDamage);
    }
    
    protected override void Update()
    {
        base.Update();

        if (_firstUpdateAfterInitialise)
        {
            _firstUpdateAfterInitialise = false;
        }

        // Counts time spent in the current state; SwitchToState zeroes it.
        _timeInState += Time.deltaTime;
        switch (_state)
        {
            case EState.WAITING:
                UpdateWaiting();
                break;
            case EState.START:
                UpdateStarting();
                break;
            case EState.SPAWNING:
                UpdateSpawning();
                break;
            case EState.FINISHED:
                UpdateFinished();
                break;
            default:
                Debug.LogError("ActorAreaDamage::Update - areaDamage has an invalid state, returning it for saftey.");
                ReturnActor();
                break;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _areaDamages.Remove(this);
    }

    /// <summary>
    /// Visibility is judged from the transform position alone, so the partial and full view flags
    /// always agree.
    /// </summary>
    protected override void UpdateInCameraView()
    {
        if (GameDefines.GlobalDefines._pActiveCamera == null)
        {
            return;
        }

        _dummyVec1 = transform.position;
        _isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVec1);
        _isInCameraViewFull = _isInCameraViewPart; // not interested in anything other than the actual position in space, e.g. centre of actor.
    }

    /// <summary>
    /// _hasLookedUpData is set before the resource is loaded, so a missing file, a null parse or an
    /// absent type node isn't retried for this instance, and the defaults stay. The JSON node is
    /// found by the enum name of _type, and each field inside it is optional.
    /// </summary>
    protected override void LookUpDataForActorTypeClass()
    {
        if (_hasLookedUpData)
        {
            return;
        }

        if (_type >= GameDefines.EAreaDamageType.NUM)
        {
            return;
        }

        _hasLookedUpData = true;
        if (_dataAreaDamageAll == null)
        {
            TextAsset txt = Resources.Load(JSON_FILENAME_AREA_DAMAGE, typeof(TextAsset)) as TextAsset;
            if (txt == null)
            {
                return;
            }

            _dataAreaDamageAll = txt.text.LoadJson();
            if (_dataAreaDamageAll == null)
            {
                return;
            }
        }

        _dataActor = _dataAreaDamageAll.TryGet(_type.ToString());
        if (_dataActor == null)
        {
            Debug.LogWarning("ActorAreaDamage::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: " + _type.ToString());
            return;
        }

        // fields discovered from json (doesn't need to be complete):
        _dummyData = _dataActor.TryGet("DamageAmount");
        if (_dummyData != null)
        {
            _damage = (float)_dummyData;
        }

        _dummyData = _dataActor.TryGet("ImpulseAmount");
        if (_dummyData != null)
        {
            _impulse = (float)_dummyData;
        }

        _dummyData = _dataActor.TryGet("DamageType");
        if (_dummyData != null)
        {
            _damageType = (int)_dummyData;
        }

        _dummyData = _dataActor.TryGet(JSNNODE_RADIUS_EFFECTMAX);
        if (_dummyData != null)
        {
            _radiusEffectMax = (float)_dummyData;
        }

        _dummyData = _dataActor.TryGet(JSNNODE_RADIUS_EFFECTMIN);
        if (_dummyData != null)
        {
            _radiusEffectMin = (float)_dummyData;
        }
        _dummyData = _dataActor.TryGet("DropPickUp");
        if (_dummyData != null)
        {
            _numPickUpDrop = (int)_dummyData;
        }
        _dummyData = _dataActor.TryGet("SoundGroup");
        if (_dummyData != null)
        {
            _soundGroup = (string)_dummyData;
        }
    }

    /// <summary>
    /// Without map position data the transform moves at once; otherwise only _desiredPosition is
    /// recorded here.
    /// </summary>
    protected override void LimitAndSetPosition(Vector3 pos)
    {
        if (_mapDataCurrent == null ||
            _mapDataCurrent._mapPosData == null)
        {
            transform.position = pos;
            return;
        }

        _desiredPosition = pos;
    }

    /// <summary>
    /// The exit switch has no actions; the entry actions run after the state and timer are reset.
    /// </summary>
    private void SwitchToState(EState state)
    {
        switch (_state)
        {
            case EState.WAITING:
                break;
            case EState.START:
                break;
            case EState.SPAWNING:
                break;
            case EState.FINISHED:
                break;
        }
        _state = state;
        _timeInState = 0f;
        switch (_state)
        {
            case EState.SPAWNING:
                // activate any fx spawn points.
                if (_fxs != null)
                {
                    for (int i = 0; i < _fxs.Count; i++)
                    {
                        if (_fxs[i] == null)
                        {
                            continue;
                        }
                        _fxs[i].gameObject.SetActive(true);
                        _fxs[i].FireRandomFx();
                    }
                }

                // apply the damage field immedately.
                if (Referee._pInstance != null)
                {
                    Referee._pInstance.RegisterPointSource(_pPosition, _radiusEffectMax, _radiusEffectMin, _damage, _impulse, _numPickUpDrop, _damageType, _idActorFirer, _allegiance);
                }

                // audio
                if (_soundGroup != GameDefines.GlobalDefines._cEmptyString &&
                    SFXTriggerManager.Instance != null)
                {
                    SFXTriggerManager.Instance.Fire(_soundGroup);
                }
                break;
            // The event is cleared right after it is invoked, so a reused instance doesn't call
            // the previous user's listeners.
            case EState.FINISHED:
                if (_onFinish != null)
                {
                    _onFinish();
                    _onFinish = null;
                }
                break;
            case EState.START:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only test cycles leave WAITING from here; normal uses leave it through SetUpForUse.
    /// </summary>
    private void UpdateWaiting()
    {
        if (!_pIsAlive)
        {
            return;
        }

        if (_test && !_testing)
        {
            Initialise();
            _test = false;
            _testing = true;
            SwitchToState(EState.START);
        }
    }

    /// <summary>
    /// Lasts one frame and always ends in SPAWNING while the actor is alive. Fx are placed at this
    /// position and face the camera. With _faceCamera, the actor and its fx also turn to the
    /// horizontal camera direction: a camera offset of (0,3,-4) gives a forward of (0,0,-1).
    /// </summary>
    private void UpdateStarting()
    {
        if (!_pIsAlive)
        {
            return;
        }

        if (_fxTypes.Length > 0)
        {
            if (_fxs == null)
            {
                _fxs = new List<FxInstance>(_fxTypes.Length);
            }
            for (int i = 0; i < _fxTypes.Length; i++)
            {
                PoolFx._pInstance.GetInstance(_fxTypes[i], out _dummyFxInstance);
                if (_dummyFxInstance != null)
                {
                    _dummyFxInstance.transform.position = transform.position;
                    _dummyFxInstance.FaceTowards(GlobalDefines._pActiveCameraPos);
                    _fxs.Add(_dummyFxInstance);
                    _dummyFxInstance = null;
                }
            }
        }

        if (_faceCamera)
        {
            _dummyVec1 = GlobalDefines._pActiveCameraPos - gameObject.transform.position;
            _dummyVec1.y = 0f;
            _dummyVec1.Normalize();
            transform.forward = _dummyVec1;
            if (_fxs != null)
            {
                for (int i = 0; i < _fxs.Count; i++)
                {
                    if (_fxs[i] == null)
                    {
                        continue;
                    }
                    _fxs[i].gameObject.transform.forward = _dummyVec1;
                }
            }
        }

        // time spawn from longest potential fx at destination
        _timeSpawn = 0;
        if (_fxs != null)
        {
            for (int i = 0; i < _fxs.Count; i++)
            {
                if (_fxs[i] == null)
                {
                    continue;
                }
                if (_fxs[i]._pDuration > _timeSpawn)
                {
                    _timeSpawn = _fxs[i]._pDuration;
                }
            }
        }

        SwitchToState(EState.SPAWNING);
    }

    /// <summary>
    /// Ends SPAWNING once the longest fx has had time to play; the damage itself was already
    /// applied on entry.
    /// </summary>
    private void UpdateSpawning()
    {
        if (_timeInState >= _timeSpawn)
        {
            SwitchToState(EState.FINISHED);
        }
    }

    /// <summary>
    /// Clears the firer context and shuts the fx down from back to front, so RemoveAt doesn't skip
    /// entries. It then returns the actor, which puts it back in WAITING.
    /// </summary>
    private void UpdateFinished()
    {
        if (!_pIsAlive)
        {
            return;
        }

        _allegiance = EAllegiance.NEUTRAL;
        _idActorFirer = -1;

        if (_fxs != null &&
            _fxs.Count > 0)
        {
            for (int i = _fxs.Count - 1; i >= 0; i--)
            {
                _dummyFxInstance = _fxs[i];
                if (_dummyFxInstance != null)
                {
                    _fxs.RemoveAt(i);
                    _dummyFxInstance.ShutdownFx();
                    _dummyFxInstance = null;
                }
            }
            _fxs.Clear();
        }

        ReturnActor();
    }

    // debug

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (!_renderDebugInfoAreaDamage)
        {
            return;
        }

        // draw the area that will be effected.
        if (_state == EState.SPAWNING)
        {
            Color col = Color.red;
            col.a = 0.5f;
            Gizmos.color = col;
            Gizmos.DrawSphere(_pPosition, _radiusEffectMax);

            col = Color.yellow;
            col.a = 0.25f;
            Gizmos.color = col;
            Gizmos.DrawSphere(_pPosition, _radiusEffectMin);
        }
    }
}
