/*
 * Defines a pooled projectile actor that a firer sets up, which then runs a per-frame state
 * machine (START, SPAWNING, MOVING, EXPLODING, FINISHED) and finally returns itself to the
 * projectile pool. SetUpForUse places it at an origin and may pick an opposing fighter to aim at
 * and home towards. Update drives the state steps and FixedUpdate does the flight collision test
 * through the Referee. Tuning values come from a JSON resource that is parsed once and shared by
 * every projectile. A static registry lists every live projectile for lookup by actor id and for
 * bulk return.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class ActorProjectile : ActorMapLimited
{
    #region static_fiels_and_functions
    //STATIC FIELDS AND FUNCTIONS
    protected static int NEXT_ID_ACTOR_PROJECTILE = 0;
    /// <summary>
    /// Parsed contents of the projectile JSON resource, loaded by the first projectile that looks
    /// up data and then reused by all later ones.
    /// </summary>
    protected static JsonData _dataProjectileAll = null;
    /// <summary>
    /// Every projectile that has run Awake; entries are added in Awake and removed in OnDestroy, so
    /// pooled but inactive projectiles stay listed.
    /// </summary>
    protected static List<ActorProjectile> _projectiles = new List<ActorProjectile>();
    public static List<ActorProjectile> _pListActorProjectile { get { return _projectiles; } }
    /// <summary>
    /// Returns the first listed projectile whose actor id matches, writing it into foundProjectile;
    /// on no match the ref argument is left as it was and false is returned.
    /// </summary>
    public static bool FindActorProjectile(int idActorProjectile, ref ActorProjectile foundProjectile)
    {
        foreach (ActorProjectile projectile in _pListActorProjectile)
        {
            // Destroyed Unity objects compare equal to null, so such entries are skipped rather
            // than read.
            if (projectile == null)
                continue;

            if (projectile._pIdActor == idActorProjectile)
            {
                foundProjectile = projectile;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// checks all projectiles for a match
    /// </summary>
    public static bool DoesActorIdBelongToActorProjectile(int idActor)
    {
        foreach (ActorProjectile projectile in _pListActorProjectile)
        {
            if (projectile == null)
                continue;
            if (projectile._pIdActor == idActor)
                return true;
        }
        return false;
    }
    public static void ReturnAllProjectiles()
    {
        if (_pListActorProjectile == null)
            return;

        // Only projectiles flagged in use are returned, so idle pooled ones are not freed twice.
        for (int i = 0; i < _pListActorProjectile.Count; ++i)
        {
            if (_pListActorProjectile[i] == null)
                continue;

            if (_pListActorProjectile[i]._inUse)
                _pListActorProjectile[i].ReturnActor();
        }
    }
    #endregion

    public delegate void DOnExplode();
    /// <summary>
    /// Subscribers run once when the projectile explodes; OnExplode clears the list afterwards, so
    /// each projectile use needs fresh subscriptions.
    /// </summary>
    public event DOnExplode _onExplode;

    private enum EState
    {
        START = 0,
        SPAWNING,
        MOVING,
        EXPLODING,
        FINISHED
    }
    protected const float ANGLE_TOHOME_DEFAULT = 15f;
    protected const float ANGVEL_HOMING_DEFAULT = 2f;
    protected const float SPEED_MOVE_DEFAULT = 20f;
    protected const float IMPULSE_DEFAULT = 2f;
    /// <summary>
    /// Squared arrival distance for the trigger position: 0.09 means the projectile counts as
    /// arrived within 0.3 units.
    /// </summary>
    protected const float RANGE_ARRIVAL_TRIGGER_SQRD = 0.09f;
    protected const float DAMAGE_DEFAULT = 2f;
    protected const float RADIUS_DEFAULT = 0.5f;
    protected const float RANGE_MAX_DEFAULT = 40f;
    /// <summary>
    /// Cosine of 45 degrees; SetUpForUse aims straight at a found target only when the flat angle
    /// to it is at most 45 degrees.
    /// </summary>
    protected const float COS_45 = 0.7071f;
    protected const float DEBUG_SPHERE_RADIUS = 0.2f;

    private const string JSON_FILENAME_PROJECTILE = "DataProjectiles";
    private const string JSNNODE_DAMAGE = "DamageAmount";
    private const string JSNNODE_IMPULSE = "ImpulseAmount";
    private const string JSNNODE_ANGLE_TOALLOW_HOMING = "AngleToHome";
    private const string JSNNODE_ANGVEL_HOMING = "AngVelHoming";
    private const string JSNNODE_SOUNDGROUP_START = "SoundGroup_Start";
    private const string JSNNODE_SOUNDGROUP_MID = "SoundGroup_Mid";
    private const string JSNNODE_SOUNDGROUP_END = "SoundGroup_End";
    private const string JSNNODE_SOUNDGROUP_ARRIVE = "SoundGroup_Arrive";

    public bool _renderDebugInfoPickUp = false;
    /// <summary>
    /// enum that represents the actors specifc family enum type
    /// </summary>
    public GameDefines.EProjectileType _type;

    /// <summary> has the projectile delay its moving motion until the spawn buildup is complete </summary>
    public bool _waitForBuildUpBeforeMove = true;
    protected int _idProjectile;
    protected int _idActorFirer;
    protected int _damageType;
    /// <summary> number of pickups to drop</summary>
    protected int _numPickUpDrop;
    protected float _speedMove = SPEED_MOVE_DEFAULT;
    protected float _impulse = IMPULSE_DEFAULT;
    protected float _damage = DAMAGE_DEFAULT;
    protected float _radius = RADIUS_DEFAULT;

    public float _rotationSpeedDegPerSec;
    public Vector3 _rotation;
    public GameObject _objectToMove;
    /// <summary>
    /// Kept squared so the range check can compare against sqrMagnitude; the default 40 gives 1600.
    /// </summary>
    protected float _rangeMaxSqrd = RANGE_MAX_DEFAULT * RANGE_MAX_DEFAULT;

    public GameDefines.EFxType[] _fxBuildUpTypes;
    public GameDefines.EFxType[] _fxExplodeTypes;

    /// <summary>
    /// Stored as a cosine, not an angle: the default 15 degrees gives about 0.966, and homing needs
    /// a dot product at or above it.
    /// </summary>
    protected float _angleToAllowHoming = Mathf.Cos(ANGLE_TOHOME_DEFAULT * Mathf.Deg2Rad);
    /// <summary>
    /// Radians per second of turn while homing; the default 2 degrees is about 0.0349 rad/s.
    /// </summary>
    protected float _angVelHoming = ANGVEL_HOMING_DEFAULT * Mathf.Deg2Rad;
    /// <summary>
    /// Seconds since the last SwitchToState, which resets it to zero.
    /// </summary>
    protected float _timeInState;
    /// <summary>
    /// Build-up time, set in UpdateStarting to the longest build-up effect duration, that SPAWNING
    /// may wait out before moving.
    /// </summary>
    protected float _timeSpawn;
    protected float _delayTrigger;
    protected float _timerDelayTrigger;

    protected string _soundGroupSpawn = GameDefines.GlobalDefines._cEmptyString;
    protected string _soundGroupMoving = GameDefines.GlobalDefines._cEmptyString;
    protected string _soundGroupArrive = GameDefines.GlobalDefines._cEmptyString;
    protected string _soundGroupExplode = GameDefines.GlobalDefines._cEmptyString;
    protected bool _firstUpdateAfterInitialise;
    protected bool _hasLookedUpData;
    protected bool _playedArriveSound;
    protected bool _isHoming;
    private EState _state;
    protected Vector3 _posAtStart = Vector3.zero;
    protected Vector3 _forward = Vector3.forward;
    protected Vector3 _triggerPos = Vector3.zero;
    protected Vector3 _dummyVector = Vector3.zero;
    protected Transform _origin;
    protected FxInstance _dummyFxInstance;
    protected AudioSource _soundSourceLoop;
    protected EAllegiance _allegiance = EAllegiance.NEUTRAL;
    /// <summary> the fighter that this was it's target</summary>
    protected ActorFighter _fighterHome;
    protected List<FxInstance> _fxBuildUp;
    protected AnimationEventManagerProjectile _animEvents;

    // --------------------------------
    // ACCESSORS AND AUTPOERTIES
    public int _pIdActorProjectile { get { return _idProjectile; } }
    public int _pNumPickUpsDropped { set { _numPickUpDrop = value; } }
    public int _pDamageType { set { _damageType = value; } }
    public float _pDamage { set { _damage = value; } }
    public float _pImpulse { set { _impulse = value; } }
    public float _pDelayTrigger { set { _delayTrigger = value; } }
    public Vector3 _pTriggerPos { set { _triggerPos = value; } }

    /// <summary>
    /// enum specifying a class type in it's own familiy - used by the gameui to display the correct face.
    /// it also makes pool look ups easier.
    /// </summary>
    public GameDefines.EProjectileType _pProjectileType { get { return _type; } }
    protected bool _pShouldRotate { get { return _rotation != Vector3.zero; } }
    /// <summary>
    /// A zero vector means no trigger position, so the projectile flies freely; a trigger placed
    /// exactly at the world origin is therefore treated as none.
    /// </summary>
    protected bool _pHasTriggerPos { get { return _triggerPos != Vector3.zero; } }

    /// <summary>
    /// sets up the actor ready for use. sub classes shou call thsi first them set their own specific fields.
    /// </summary>
    public virtual void SetUpForUse(Transform origin, Vector3 forward, EAllegiance allegiance, int idActorFirer)
    {
        // A null origin leaves the projectile inactive and unconfigured.
        if (origin == null)
            return;

        Teleport(origin.position, forward);
        _forward = forward;
        _origin = origin;
        _allegiance = allegiance;
        _idActorFirer = idActorFirer;

        ////
        //// CHECK FOR THE CLOSEST ENEMY - if there is one and it's within a half angular direction of the fired forward, then have it as the target home.
        ////
        _dummyVector = _origin.position;
        // Looks for the nearest fighter on the opposing side: enemies target the player side,
        // while player and neutral projectiles target the enemy side.
        float dot = ManagerFight._pInstance.GetNearestFighterToDir(ref _dummyVector, ref forward, out _fighterHome, _allegiance == EAllegiance.ENEMY ? EAllegiance.PLAYER : EAllegiance.ENEMY);
        if (_fighterHome != null)
        {
            // The ref forward argument may have been altered by the search, so it is flattened and
            // renormalised before the angle test.
            forward.y = 0f;
            forward.Normalize();
            // Both vectors lose their height so the 45 degree test only compares horizontal
            // headings.
            _dummyVector = _fighterHome._pPosition - _pPosition;
            _dummyVector.y = 0f;
            _dummyVector.Normalize();
            dot = Vector3.Dot(forward, _dummyVector);
        }
        // Only a target within 45 degrees of the fired heading is aimed at directly; otherwise
        // _forward keeps the given direction but _fighterHome stays set and may still be homed on
        // in flight.
        if (_fighterHome != null && dot >= COS_45)
        {
            // Aims at the target's full 3D target position, so the shot can climb or dive towards
            // it.
            _forward = (_fighterHome._pTargetPos - _origin.position).normalized;
        }

        gameObject.SetActive(true);
        if (_objectToMove != null)
            _objectToMove.SetActive(false);
        _playedArriveSound = false;
        // The state machine begins on the next Update, when START builds the spawn effects.
        SwitchToState(EState.START);
    }

    public override void Initialise()
    {
        base.Initialise();
        _firstUpdateAfterInitialise = true;
    }
    public override void ReturnActor()
    {
        // Cleared first so the static ReturnAllProjectiles skips this projectile even if freeing
        // it below takes more steps.
        _inUse = false;
        if (_soundSourceLoop != null && _soundSourceLoop.isPlaying)
            _soundSourceLoop.Stop();
        _soundSourceLoop = null;
        if (_fxBuildUp != null)
        {
            for (int i = 0; i < _fxBuildUp.Count; ++i)
            {
                if (_fxBuildUp[i] != null)
                    _fxBuildUp[i].ShutdownFx();
            }
            // The effects are shut down and the list emptied so the next use builds a fresh set in
            // UpdateStarting.
            _fxBuildUp.Clear();
        }
        // Without a pool instance the base return path is used instead of handing the projectile
        // back by type and id.
        if (PoolProjectile._pInstance == null)
        {
            base.ReturnActor();
            return;
        }
        PoolProjectile._pInstance.FreeInstance(_type, _idProjectile);
    }

    protected override void Awake()
    {
        base.Awake();
        // Guarding with Contains keeps one registry entry and one id per projectile even if Awake
        // runs again.
        if (!_projectiles.Contains(this))
        {
            _projectiles.Add(this);
            _idProjectile = NEXT_ID_ACTOR_PROJECTILE++;
        }
        // Turns the inspector axis weights into degrees per second; for example a rotation of
        // (0,1,0) with speed 90 spins 90 degrees per second around the up axis.
        _rotation *= _rotationSpeedDegPerSec;
        // The child animation event manager is linked back to this projectile so animation events
        // can reach it.
        if (_animEvents == null)
        {
            _animEvents = GetComponentInChildren<AnimationEventManagerProjectile>();
            if (_animEvents != null)
                _animEvents._pOwnerActorProjectile = this;
        }
    }
    protected override void Update()
    {
        base.Update();
        UpdateProjectileClassSpecific();
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        FixedUpdateProjectileClassSpecific();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        _projectiles.Remove(this);
    }

    public virtual void SpawnAreaDamage(GameDefines.EAreaDamageType type, int originIndex)
    {
        // Values at or beyond the count marker are not real area damage types, so nothing is
        // spawned.
        if ((int)type >= (int)GameDefines.EAreaDamageType.NUM_AREA_DAMAGES)
            return;
        ActorAreaDamage actor = null;
        PoolAreaDamage._pInstance.GetInstance(type, out actor);
        if (actor == null)
            return;
        // The area damage takes this projectile's transform, heading, side and actor id, so it is
        // placed where the projectile is and attributed to it.
        actor.SetUpForUse(transform, _pForward, _pAllegiance, _pIdActor);
    }

    protected override void UpdateInCameraView()
    {
        if (GameDefines.GlobalDefines._pActiveCamera == null)
            return;
        _dummyVector = transform.position;
        // Only the centre point is tested, so partial and full visibility are always equal.
        _isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVector);
        _isInCameraViewFull = _isInCameraViewPart;
    }
    protected override void LookUpDataForActorTypeClass()
    {
        // Data is read once per projectile; the flag is set before the file load, so a failed load
        // is not retried for this projectile.
        if (_hasLookedUpData)
            return;
        if ((int)_type >= (int)GameDefines.EProjectileType.NUM_PROJECTILES)
            return;
        _hasLookedUpData = true;
        if (_dataProjectileAll == null)
        {
            TextAsset textAsset = Resources.Load(JSON_FILENAME_PROJECTILE, typeof(TextAsset)) as TextAsset;
            if (textAsset == null)
                return;
            _dataProjectileAll = Extensions.LoadJson(textAsset.text);
            if (_dataProjectileAll == null)
                return;
        }

        // The node is found by the enum name of the projectile type; each value below replaces its
        // default only when its key is present.
        _dataActor = _dataProjectileAll.TryGet(_type.ToString());
        if (_dataActor == null)
        {
            Debug.LogWarning("ActorPickUp::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: " + _type.ToString());
            return;
        }

        // ----------- CLASS SPECIFIC
        _dummyData = _dataActor.TryGet(JSNNODE_DAMAGE);
        if (_dummyData != null)
            _damage = (float)_dummyData;
        _dummyData = _dataActor.TryGet(JSNNODE_IMPULSE);
        if (_dummyData != null)
            _impulse = (float)_dummyData;
        _dummyData = _dataActor.TryGet("SpeedMove");
        if (_dummyData != null)
            _speedMove = (float)_dummyData;
        _dummyData = _dataActor.TryGet("DamageType");
        if (_dummyData != null)
            _damageType = (int)_dummyData;
        _dummyData = _dataActor.TryGet(JSNNODE_ANGLE_TOALLOW_HOMING);
        // The angle in degrees is converted to its cosine to match the dot product test in
        // UpdateMoving.
        if (_dummyData != null)
            _angleToAllowHoming = Mathf.Cos((float)_dummyData * Mathf.Deg2Rad);
        _dummyData = _dataActor.TryGet(JSNNODE_ANGVEL_HOMING);
        if (_dummyData != null)
            _angVelHoming = (float)_dummyData * Mathf.Deg2Rad;
        _dummyData = _dataActor.TryGet("Radius");
        if (_dummyData != null)
            _radius = (float)_dummyData;
        _dummyData = _dataActor.TryGet("DropPickUp");
        if (_dummyData != null)
            _numPickUpDrop = (int)_dummyData;

        _dummyData = _dataActor.TryGet("RangeMax");
        if (_dummyData != null)
        {
            // RangeMax is squared in place; for example 25 becomes 625.
            _rangeMaxSqrd = (float)_dummyData;
            _rangeMaxSqrd *= _rangeMaxSqrd;
        }

        _dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_START);
        if (_dummyData != null)
            _soundGroupSpawn = (string)_dummyData;
        _dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_MID);
        if (_dummyData != null)
            _soundGroupMoving = (string)_dummyData;
        _dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_END);
        if (_dummyData != null)
            _soundGroupExplode = (string)_dummyData;
        _dummyData = _dataActor.TryGet(JSNNODE_SOUNDGROUP_ARRIVE);
        if (_dummyData != null)
            _soundGroupArrive = (string)_dummyData;
        // ----------
    }
    protected override void LimitAndSetPosition(Vector3 pos)
    {
        // With no map position data the transform is moved at once; otherwise only the desired
        // position is stored and the transform is left unchanged here.
        if (_mapDataCurrent == null || _mapDataCurrent._mapPosData == null)
        {
            _desiredPosition = pos;
            transform.position = pos;
            return;
        }
        _desiredPosition = pos;
    }
    protected void OnExplode()
    {
        if (_onExplode != null)
        {
            _onExplode();
            // Clearing after the call stops later explosions from re-running handlers bound for an
            // earlier use.
            _onExplode = null;
        }
    }

    protected virtual void UpdateProjectileClassSpecific()
    {
        // ------------------- check first update
        if (_firstUpdateAfterInitialise)
        {
            _firstUpdateAfterInitialise = false;
        }
        _timeInState += Time.deltaTime;
        // The FINISHED state is excluded because it resets the target fields.
        if (_state != EState.FINISHED)
            UpdateTargetFighter();

        // Each state step runs at most one transition per frame, so a projectile spends at least
        // one frame in each state, and EXPLODING lasts exactly one.
        switch (_state)
        {
            case EState.START:
                UpdateStarting();
                break;
            case EState.SPAWNING:
                UpdateSpawning();
                break;
            case EState.MOVING:
                UpdateMoving();
                break;
            case EState.EXPLODING:
                UpdateExploding();
                break;
            case EState.FINISHED:
                UpdateFinished();
                break;
            default:
                Debug.LogError("ActorProjectile::Update - projectile has an invalid state, returning it for saftey.");
                ReturnActor();
                return;
        }
    }

    protected virtual void FixedUpdateProjectileClassSpecific()
    {
        // Only the MOVING state has physics-step work, the collision test.
        switch (_state)
        {
            case EState.MOVING:
                FixedUpdateMoving();
                break;
            default:
                break;
        }
    }

    protected void UpdateRotate()
    {
        if (!_pShouldRotate)
            return;
        if (_objectToMove == null)
            return;

        // Each axis spins about this projectile's own right, up or forward axis in world space, so
        // the visual spin follows the flight heading.
        if (_rotation.x != 0f)
            _objectToMove.transform.Rotate(transform.right, _rotation.x * Time.deltaTime, Space.World);
        if (_rotation.y != 0f)
            _objectToMove.transform.Rotate(transform.up, _rotation.y * Time.deltaTime, Space.World);
        if (_rotation.z != 0f)
            _objectToMove.transform.Rotate(transform.forward, _rotation.z * Time.deltaTime, Space.World);
    }

    private void SwitchToState(EState state)
    {
        // Exit step: leaving MOVING hides the moving object and stops homing, so the gizmo no
        // longer shows homing.
        switch (_state)
        {
            case EState.MOVING:
                if (_objectToMove != null)
                    _objectToMove.SetActive(false);
                _isHoming = false;
                break;
        }
        _state = state;
        _timeInState = 0f;

        switch (_state)
        {
            case EState.SPAWNING:
                if (_fxBuildUp != null)
                {
                    for (int i = 0; i < _fxBuildUp.Count; ++i)
                    {
                        if (_fxBuildUp[i] == null)
                            continue;
                        // Build-up effects are activated and started only on entering SPAWNING,
                        // after UpdateStarting has fetched and placed them.
                        _fxBuildUp[i].gameObject.SetActive(true);
                        _fxBuildUp[i].FireRandomFx();
                    }
                }
                if (_soundGroupSpawn != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                    SFXTriggerManager.Instance.Fire(_soundGroupSpawn, null);
                break;
            case EState.EXPLODING:
                if (_fxExplodeTypes != null)
                {
                    for (int i = 0; i < _fxExplodeTypes.Length; ++i)
                        PoolFx._pInstance.FireInstance(_fxExplodeTypes[i], transform.position);
                }
                if (_soundGroupExplode != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                    SFXTriggerManager.Instance.Fire(_soundGroupExplode, null);

                // The moving loop sound is stopped here, and ReturnActor also stops it if the
                // projectile is returned mid flight.
                if (_soundSourceLoop != null && _soundSourceLoop.isPlaying)
                {
                    _soundSourceLoop.Stop();
                    _soundSourceLoop = null;
                }

                // Listeners hear the explosion after its effects and sound have been fired.
                OnExplode();
                break;
            case EState.MOVING:
                if (_objectToMove != null)
                    _objectToMove.SetActive(true);

                if (_soundGroupMoving != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                    _soundSourceLoop = SFXTriggerManager.Instance.Fire(_soundGroupMoving, null);
                // Range is measured from where the projectile is when it starts moving, not from
                // where it was set up.
                _posAtStart = _pPosition;
                break;
        }
    }

    private void UpdateTargetFighter()
    {
    }

    private void UpdateStarting()
    {
        if (!_pIsAlive)
            return;

        // Effects are fetched from the effect pool, placed at the projectile and faced towards the
        // active camera; ones the pool cannot supply are skipped.
        if (_fxBuildUpTypes.Length > 0)
        {
            if (_fxBuildUp == null)
                _fxBuildUp = new List<FxInstance>(_fxBuildUpTypes.Length);

            for (int i = 0; i < _fxBuildUpTypes.Length; ++i)
            {
                PoolFx._pInstance.GetInstance(_fxBuildUpTypes[i], out _dummyFxInstance);
                if (_dummyFxInstance != null)
                {
                    _dummyFxInstance.transform.position = transform.position;
                    _dummyFxInstance.FaceTowards(GameDefines.GlobalDefines._pActiveCameraPos);
                    _fxBuildUp.Add(_dummyFxInstance);
                    _dummyFxInstance = null;
                }
            }
        }
        // The spawn wait is the longest build-up effect duration; with no effects it stays 0 and
        // moving begins on the next frame.
        _timeSpawn = 0f;
        if (_fxBuildUp != null)
        {
            for (int i = 0; i < _fxBuildUp.Count; ++i)
            {
                if (_fxBuildUp[i] == null)
                    continue;
                if (_fxBuildUp[i]._pDuration > _timeSpawn)
                    _timeSpawn = _fxBuildUp[i]._pDuration;
            }
        }
        SwitchToState(EState.SPAWNING);
    }

    private void UpdateSpawning()
    {
        // Moving starts at once when waiting is off, or once the build-up time has passed.
        if (!_waitForBuildUpBeforeMove || _timeInState >= _timeSpawn)
            SwitchToState(EState.MOVING);
        else
        {
            if (_origin == null)
                return;
            // While building up, the projectile is re-placed on the origin each frame, so it
            // follows a moving origin.
            Teleport(_origin.position, _forward);
        }
    }

    private void UpdateMoving()
    {
        // A set trigger position switches to the fly-to-point mode, which skips homing, range and
        // physics-step collision.
        if (_pHasTriggerPos)
        {
            UpdateMovingToPos();
            return;
        }

        // Reset each frame so homing shows only while the target stays inside the cone this frame.
        _isHoming = false;
        // find the homing angle
        if (_fighterHome != null && _fighterHome._pIsFighting && _fighterHome._pIsAlive)
        {
            _dummyVector = _fighterHome._pTargetPos - _pPosition;
            _dummyVector.Normalize();
            // Homing only continues while the target stays within the cone; for example with the
            // 15 degree default a dot of 0.97 homes but 0.95 does not, and the projectile then
            // flies straight.
            if (Vector3.Dot(_forward, _dummyVector) >= _angleToAllowHoming)
            {
                _isHoming = true;
                // The heading turns by at most the homing rate times the frame time; with zero max
                // magnitude change the vector length stays 1.
                _forward = Vector3.RotateTowards(_forward, _dummyVector, _angVelHoming * Time.deltaTime, 0f);
            }
        }

        _pPosition += _forward * (_speedMove * Time.deltaTime);
        _pForward = _forward;
        UpdateRotate();
        // For example with the default range of 40 the projectile explodes once it is 40 or more
        // units from its start.
        if ((_posAtStart - _pPosition).sqrMagnitude >= _rangeMaxSqrd)
        {
            SwitchToState(EState.EXPLODING);
            return;
        }
    }

    private void UpdateMovingToPos()
    {
        // -------- IN TRIGGER POS
        // move to trigger pos 
        _forward = _triggerPos - transform.position;
        float mag = _forward.sqrMagnitude;
        // For example a trigger 0.5 units away gives 0.25, above 0.09, so it keeps moving;
        // MoveTowards stops exactly on the point without overshoot.
        if (mag > RANGE_ARRIVAL_TRIGGER_SQRD)
        {
            _forward.Normalize();
            _pPosition = Vector3.MoveTowards(_pPosition, _triggerPos, _speedMove * Time.deltaTime);
            _pForward = _forward;
            UpdateRotate();
        }
        else
        {
            UpdateRotate();
            // The arrive sound is played once per use; the flag is reset in SetUpForUse.
            if (!_playedArriveSound)
            {
                _playedArriveSound = true;
                if (_soundGroupArrive != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
                    SFXTriggerManager.Instance.Fire(_soundGroupArrive, null);
            }
            // The delay timer starts only once the projectile has arrived; a delay of 0 triggers
            // on the first arrived frame.
            _timerDelayTrigger += Time.deltaTime;
            if (_timerDelayTrigger >= _delayTrigger)
            {
                // Damage is registered at the point with an inner radius of 0 and the outer radius
                // _radius, and the explosion follows whatever the call returns.
                Referee._pInstance.RegisterPointSource(_pPosition, 0f, _radius, _damage, _impulse, _numPickUpDrop, _damageType, _idActorFirer, _allegiance);
                SwitchToState(EState.EXPLODING);
                return;
            }
        } // --------------------
    }
    private void FixedUpdateMoving()
    {
        if (_pHasTriggerPos)
            return;

        if (Referee._pInstance == null)
            return;

        // trigger an explode if there's a collision at this point
        if (Referee._pInstance.RegisterPointSource(_pPosition, _radius, _radius, _damage, _impulse, _numPickUpDrop,
            _damageType, _idActorFirer, _allegiance))
        {
            SwitchToState(EState.EXPLODING);
            return;
        }
    }

    private void UpdateExploding()
    {
        // The explosion work is done on entering EXPLODING, so this only moves on to FINISHED on
        // the next frame.
        SwitchToState(EState.FINISHED);
    }

    private void UpdateFinished()
    {
        if (!_pIsAlive)
            return;

        if (_fxBuildUp != null && _fxBuildUp.Count > 0)
        {
            // Walking backwards lets entries be removed by index without skipping any.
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
        // Per-use fields go back to their defaults so the next SetUpForUse starts from a clean
        // state.
        _origin = null;
        _allegiance = EAllegiance.NEUTRAL;
        _fighterHome = null;
        _idActorFirer = -1;
        _forward = Vector3.forward;
        _triggerPos = Vector3.zero;
        _delayTrigger = 0f;
        _timerDelayTrigger = 0f;

        ReturnActor();
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (!_renderDebugInfoPickUp)
            return;

        // ------ FORWARD
        Gizmos.color = Color.cyan;
        // Cyan line shows the current heading over 5 units.
        Gizmos.DrawLine(_pPosition, _pPosition + _forward * 5f);

        if (_fighterHome != null && _fighterHome._pIsFighting && _fighterHome._pIsAlive)
        {
            // Green means the projectile is homing this frame; yellow means a target exists but
            // lies outside the homing cone.
            Gizmos.color = _isHoming ? Color.green : Color.yellow;
            Gizmos.DrawLine(_pPosition, _fighterHome._pTargetPos);
            Gizmos.DrawSphere(_fighterHome._pTargetPos, DEBUG_SPHERE_RADIUS);
        }

    }
}
