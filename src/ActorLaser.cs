/*
 * A pooled laser beam actor: SetUpForUse places it at a firer's origin, then Update steps it
 * through START, EXTENDING, ACTIVE, RETRACTING and FINISHED, and it ends by handing itself back
 * through ReturnActor. Each start/end object pair is one visible beam. Extending moves the starts
 * outward, retracting pulls the ends back onto the starts, and the first pair's length sets how
 * long the damage segment is. While the laser is extending or active, UpdateDamageDishing tests
 * every fighter against a capsule around that segment. Hit fighters take damage and impulse every
 * frame, plus pick-ups, effects and a sound about once per second of contact. Tuning values come
 * from one JSON resource shared by all lasers and keyed by laser type, and every instance is kept
 * in a static list for lookup.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections.Generic;
using Ionic.Zlib;

public class ActorLaser : ActorBaseProject
{
	/// <summary>
	/// Signature for _onFinish handlers, which SwitchToState calls once on entering FINISHED and
	/// then clears.
	/// </summary>
	public delegate void DOnFinish ();

	/// <summary>
	/// Lifecycle order; Update runs exactly one per-state method each frame based on this value.
	/// </summary>
	private enum EState
	{
		START = 0,
		EXTENDING = 1,
		ACTIVE = 2,
		RETRACTING = 3,
		FINISHED = 4
	}

	/// <summary>
	/// Pair of scene objects set in the inspector; Awake copies only pairs with both objects set
	/// into LaserData.
	/// </summary>
	[Serializable]
	public class PointPair
	{
		public GameObject _start;

		public GameObject _end;
	}

	/// <summary>
	/// Runtime copy of a pair. _posStartLocal is captured in Awake to reset the objects on each
	/// use, and _posEndWorld is the far point the start travels to while extending.
	/// </summary>
	public class LaserData
	{
		public Vector3 _posStartLocal;

		public Vector3 _posStartWorld;

		public Vector3 _posEndWorld;

		public GameObject _start;

		public GameObject _end;
	}

	/// <summary>
	/// Contact record for one fighter, kept only while that fighter stays within the beam radius.
	/// _timeInDamage sums frame times in contact, and _nextWholeSecond is the contact time at which
	/// the next once-per-second event is due.
	/// </summary>
	public class DamageData
	{
		public float _nextWholeSecond;

		public float _timeInDamage;

		public ActorFighter _fighter;

		public Vector3 _nearestPointOnLaser = Vector3.zero;
	}

	private const float SPEED_MOVE_DEFAULT = 50f;

	private const float IMPULSE_DEFAULT = 2f;

	private const float DAMAGE_DEFAULT = 2f;

	private const float RADIUS_DEFAULT = 0.75f;

	private const float RANGE_MAX_DEFAULT = 40f;

	private const float DURATION_DEFAULT = 1.5f;

	private const float DEBUG_SPHERE_RADIUS = 0.2f;

	/// <summary>
	/// Distance under which a moving beam object counts as having arrived.
	/// </summary>
	private const float TOLLERANCE_ARRIVAL = 0.05f;

	/// <summary>
	/// Tracking aims this far past the target so the beam passes through it rather than stopping on
	/// it.
	/// </summary>
	private const float DIST_THROUGH_TARGET = 10f;

	private const string JSON_FILENAME_LASER = "DataLazers";

	private const string JSNNODE_DAMAGE_RATE = "DamageRate";

	private const string JSNNODE_IMPULSE_RATE = "ImpulseRate";

	private const string JSNNODE_PICKUPS_RATE = "PickUpDropRate";

	private const string JSNNODE_DURATION = "Duration";

	private const string JSNNODE_SPEED_TRACK = "SpeedTrack";

	private const string JSNNODE_AIM_ANGLE = "AngleAim";

	public static List<ActorLaser> _pListActorLaser
	{
		get
		{
			return _lasers;
		}
	}

	public int _pIdActorLaser
	{
		get
		{
			return _idLaser;
		}
	}

	public bool _pAutoTrackTargetDest
	{
		set
		{
			_autoTrackDest = value;
		}
	}

	public bool _pAutoTrackTargetOrig
	{
		set
		{
			_autoTrackOrigin = value;
		}
	}

	public GameDefines.ELaserType _pLaserType
	{
		get
		{
			return _type;
		}
	}

	/// <summary>
	/// Source of _idLaser; Awake hands out 0, 1, 2... and the pool frees instances by that id.
	/// </summary>
	private static int NEXT_ID_ACTOR_LASER = 0;

	/// <summary>
	/// Parsed laser JSON, loaded by the first successful lookup and then reused by every instance.
	/// </summary>
	private static JsonData _dataLaserAll = null;

	private static List<ActorLaser> _lasers = new List<ActorLaser>();

	public event DOnFinish _onFinish;

	public bool _renderDebugInfoPickUp;

	public GameDefines.ELaserType _type;

	public PointPair[] _pointPairs;

	public GameDefines.EFxType[] _fxTypes;

	private int _damageType = 5;

	private float _speedMove = SPEED_MOVE_DEFAULT;

	private float _rateImpulse = IMPULSE_DEFAULT;

	private float _rateDamage = DAMAGE_DEFAULT;

	private float _radius = RADIUS_DEFAULT;

	private float _rangeMax = RANGE_MAX_DEFAULT;

	private float _duration = DURATION_DEFAULT;

	/// <summary>
	/// Read in degrees from JSON, then replaced in LookUpDataForActorTypeClass by its cosine, the
	/// minimum dot product SetUpForUse needs before it re-aims at a target.
	/// </summary>
	private float _angleCosAim = 1f;

	private string _soundGroup = GameDefines.GlobalDefines._cEmptyString;

	private int _idLaser;

	private int _idActorFirer;

	private bool _firstUpdateAfterInitialise;

	private bool _hasLookedUpData;

	private Vector3 _posAtStart = Vector3.zero;

	private Vector3 _forward = Vector3.forward;

	private Vector3 _dummyVector = Vector3.zero;

	private Vector3 _posStartLocalAverage = Vector3.zero;

	private bool _autoTrackDest;

	private bool _autoTrackOrigin;

	private float _timeInState;

	private float _ratePickUpDrop;

	/// <summary>
	/// Current beam length, taken from the first pair while extending or retracting;
	/// UpdateDamageDishing uses it as the damage segment length.
	/// </summary>
	private float _currentExtension;

	private float _damageLengthSqrd;

	private Vector3 _damageStart = Vector3.zero;

	private Vector3 _damageEnd = Vector3.zero;

	private Vector3 _damageDisplacement = Vector3.zero;

	private LaserData _damageLine = new LaserData();

	private EAllegiance _allegiance = EAllegiance.NEUTRAL;

	private float _speedTrack;

	private EState _state;

	private Transform _origin;

	private ActorFighter _fighterTarget;

	/// <summary>
	/// Fighters currently inside the beam, keyed by fighter id.
	/// </summary>
	private Dictionary<int, DamageData> _damagingFighters = new Dictionary<int, DamageData>(4);

	private List<LaserData> _laserData;

	/// <summary>
	/// Matches on the base actor id (_pIdActor), not _idLaser; foundLaser is left untouched when
	/// nothing matches.
	/// </summary>
	public static bool FindActorLaser(int idActorLaser, ref ActorLaser foundLaser)
	{
		foreach (ActorLaser laser in _pListActorLaser)
		{
			if (laser == null)
			{
				continue;
			}
			if (laser._pIdActor == idActorLaser)
			{
				foundLaser = laser;
				return true;
			}
		}
		return false;
	}

	public static bool DoesActorIdBelongToActorLaser(int idActor)
	{
		foreach (ActorLaser laser in _pListActorLaser)
		{
			if (laser == null)
			{
				continue;
			}
			if (laser._pIdActor == idActor)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns only lasers still marked in use, skipping destroyed entries.
	/// </summary>
	public static void ReturnAllLasers()
	{
		if (_pListActorLaser == null)
		{
			return;
		}
		for (int i = 0; i < _pListActorLaser.Count; i++)
		{
			if (!(_pListActorLaser[i] == null) && _pListActorLaser[i]._inUse)
			{
				_pListActorLaser[i].ReturnActor();
			}
		}
	}

	/// <summary>
	/// Registers this instance once and builds _laserData, averaging the local start positions of
	/// valid pairs; starts at (-1,0,0) and (1,0,0) average to (0,0,0).
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (!_lasers.Contains(this))
		{
			_lasers.Add(this);
			_idLaser = NEXT_ID_ACTOR_LASER++;
		}
		if (_pointPairs == null)
		{
			return;
		}
		if (_pointPairs.Length == 0)
		{
			return;
		}
		_laserData = new List<LaserData>(_pointPairs.Length);
		float numPairs = 0f;
		_posStartLocalAverage = Vector3.zero;
		for (int i = 0; i < _pointPairs.Length; i++)
		{
			if (_pointPairs[i] != null)
			{
				if (!(_pointPairs[i]._end == null))
				{
					if (!(_pointPairs[i]._start == null))
					{
						LaserData laserData = new LaserData();
						laserData._end = _pointPairs[i]._end;
						laserData._start = _pointPairs[i]._start;
						laserData._posStartLocal = laserData._start.transform.localPosition;
						_posStartLocalAverage += laserData._posStartLocal;
						numPairs += 1f;
						_laserData.Add(laserData);
					}
				}
			}
		}
		// Guard against dividing by zero when no pair had both objects.
		if (numPairs > 0f)
		{
			_posStartLocalAverage /= numPairs;
		}
	}

	/// <summary>
	/// Must run before the laser is used. A null origin aborts with no state changed. Otherwise it
	/// stores the firer, aims the beam, collapses every pair onto its start and enters START.
	/// </summary>
	public void SetUpForUse(Transform origin, Vector3 forward, EAllegiance allegiance, int idActorFirer)
	{
		if (origin == null)
		{
			return;
		}
		Teleport(origin.position, forward);
		_forward = forward;
		_origin = origin;
		_allegiance = allegiance;
		_idActorFirer = idActorFirer;
		_dummyVector = _origin.position;
		// Looks for a target on the opposing side: ENEMY for a friendly or neutral laser, FRIENDLY
		// for an enemy one; dot is compared with the cosine of the aim angle.
		float dot = ManagerFight._pInstance.GetNearestFighterToDir(ref _dummyVector, ref forward, out _fighterTarget, (_allegiance != EAllegiance.ENEMY) ? EAllegiance.ENEMY : EAllegiance.FRIENDLY);
		if (_fighterTarget != null && dot >= _angleCosAim)
		{
			// Re-aims the beam at the target only when the target lies inside the aim cone; the
			// transform below still faces the forward that was passed in.
			_forward = (_fighterTarget._pTargetPos - _origin.position).normalized;
		}
		base.transform.position = origin.position;
		base.transform.forward = forward;
		// Both objects start at the same local point, so the beam begins with zero length. The far
		// point is start + _forward * _rangeMax, so range 40 from (0,1,0) facing +z gives
		// (0,1,40).
		for (int i = 0; i < _laserData.Count; i++)
		{
			if (_laserData[i] == null)
			{
				continue;
			}
			if (_laserData[i]._start != null)
			{
				_laserData[i]._start.transform.localPosition = _laserData[i]._posStartLocal;
				_laserData[i]._start.transform.forward = _forward;
				_laserData[i]._posStartWorld = _laserData[i]._start.transform.position;
				_laserData[i]._posEndWorld = _laserData[i]._posStartWorld + _forward * _rangeMax;
			}
			if (_laserData[i]._end != null)
			{
				_laserData[i]._end.transform.localPosition = _laserData[i]._posStartLocal;
				_laserData[i]._end.transform.forward = _forward;
			}
		}
		base.gameObject.SetActive(true);
		SwitchToState(EState.START);
	}

	public override void Initialise()
	{
		base.Initialise();
		_firstUpdateAfterInitialise = true;
	}

	/// <summary>
	/// Clears _inUse before handing the instance back, to the laser pool by type and id when one
	/// exists, otherwise through the base actor path.
	/// </summary>
	public override void ReturnActor()
	{
		_inUse = false;
		if (PoolLaser._pInstance == null)
		{
			base.ReturnActor();
		}
		else
		{
			PoolLaser._pInstance.FreeInstance(_type, _idLaser);
		}
	}

	/// <summary>
	/// Like the reset in SetUpForUse, but uses the transform's own forward and leaves the stored
	/// world points unchanged.
	/// </summary>
	public void ResetStartAndEndPositions()
	{
		if (_laserData == null)
		{
			return;
		}
		for (int i = 0; i < _laserData.Count; i++)
		{
			if (_laserData[i] == null)
			{
				continue;
			}
			if (_laserData[i]._start != null)
			{
				_laserData[i]._start.transform.localPosition = _laserData[i]._posStartLocal;
				_laserData[i]._start.transform.forward = base.transform.forward;
			}
			if (_laserData[i]._end != null)
			{
				_laserData[i]._end.transform.localPosition = _laserData[i]._posStartLocal;
				_laserData[i]._end.transform.forward = base.transform.forward;
			}
		}
	}

	protected override void Update()
	{
		base.Update();
		if (_firstUpdateAfterInitialise)
		{
			_firstUpdateAfterInitialise = false;
		}
		// Reset to zero by SwitchToState, so it measures time in the current state.
		_timeInState += Time.deltaTime;
		// The laser follows its origin every frame until FINISHED, before damage is tested, so the
		// hit test uses this frame's origin.
		if (_state != EState.FINISHED && _origin != null)
		{
			base.transform.position = _origin.position;
		}
		// Damage runs before the state update, so it uses the beam length from the previous frame;
		// a retracting beam does no damage.
		if (_state == EState.ACTIVE || _state == EState.EXTENDING)
		{
			UpdateDamageDishing();
		}
		switch (_state)
		{
		case EState.START:
			UpdateStarting();
			break;
		case EState.EXTENDING:
			UpdateExtending();
			break;
		case EState.ACTIVE:
			UpdateActive();
			break;
		case EState.RETRACTING:
			UpdateRetracting();
			break;
		case EState.FINISHED:
			UpdateFinished();
			break;
		default:
			Debug.LogError("ActorLaser::Update - laser has an invalid state, returning it for saftey.");
			ReturnActor();
			break;
		}
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		_lasers.Remove(this);
	}

	/// <summary>
	/// Tests only the pivot point, so partial and full visibility are always the same value.
	/// </summary>
	protected override void UpdateInCameraView()
	{
		if (GameDefines.GlobalDefines._pActiveCamera == null)
		{
			return;
		}
		_dummyVector = base.transform.position;
		_isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVector);
		_isInCameraViewFull = _isInCameraViewPart;
	}

	/// <summary>
	/// Runs at most once per instance and only for valid types. The flag is set before loading, so
	/// a failed load is not retried by this instance, and any missing node keeps its default.
	/// </summary>
	protected override void LookUpDataForActorTypeClass()
	{
		if (_hasLookedUpData)
		{
			return;
		}
		if (_type >= GameDefines.ELaserType.NUM_LASERS)
		{
			return;
		}
		_hasLookedUpData = true;
		if (_dataLaserAll == null)
		{
			TextAsset textAsset = Resources.Load(JSON_FILENAME_LASER, typeof(TextAsset)) as TextAsset;
			if (textAsset == null)
			{
				return;
			}
			_dataLaserAll = textAsset.text.LoadJson();
			if (_dataLaserAll == null)
			{
				return;
			}
		}
		// Entries in the file are keyed by the laser type's enum name.
		_dataActor = _dataLaserAll.TryGet(_type.ToString());
		if (_dataActor == null)
		{
			Debug.LogWarning("ActorPickUp::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: " + _type);
			return;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_DAMAGE_RATE);
		if (_dummyData != null)
		{
			_rateDamage = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_IMPULSE_RATE);
		if (_dummyData != null)
		{
			_rateImpulse = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_PICKUPS_RATE);
		if (_dummyData != null)
		{
			_ratePickUpDrop = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_DURATION);
		if (_dummyData != null)
		{
			_duration = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet("SpeedMove");
		if (_dummyData != null)
		{
			_speedMove = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet("Radius");
		if (_dummyData != null)
		{
			_radius = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet("RangeMax");
		if (_dummyData != null)
		{
			_rangeMax = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_SPEED_TRACK);
		if (_dummyData != null)
		{
			_speedTrack = (float)_dummyData;
		}
		_dummyData = _dataActor.TryGet(JSNNODE_AIM_ANGLE);
		if (_dummyData != null)
		{
			_angleCosAim = (float)_dummyData;
		}
		// Converts degrees to a cosine: AngleAim 60 gives cos 60° = 0.5, so SetUpForUse accepts
		// targets within 60° of forward.
		_angleCosAim = Mathf.Cos(Mathf.Deg2Rad * _angleCosAim);
		_dummyData = _dataActor.TryGet("SoundGroup");
		if (_dummyData != null)
		{
			_soundGroup = (string)_dummyData;
		}
	}

	/// <summary>
	/// Runs exit work for the old state, sets the new state and clears its timer, then runs entry
	/// work. Leaving ACTIVE drops all contact records, so a later contact starts its per-second
	/// timing from zero.
	/// </summary>
	private void SwitchToState(EState state)
	{
		switch (_state)
		{
		case EState.ACTIVE:
			_damagingFighters.Clear();
			break;
		case EState.FINISHED:
			break;
		}
		_state = state;
		_timeInState = 0f;
		switch (_state)
		{
		case EState.EXTENDING:
			// The sound fires only when a sound group was configured and the SFX manager exists.
			if (_soundGroup != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
			{
				SFXTriggerManager.Instance.Fire(_soundGroup, null);
			}
			_currentExtension = 0f;
			break;
		case EState.RETRACTING:
			break;
		case EState.ACTIVE:
			break;
		case EState.FINISHED:
			// Handlers are cleared after one call so a reused pooled laser does not notify earlier
			// subscribers.
			if (this._onFinish != null)
			{
				this._onFinish();
				this._onFinish = null;
			}
			break;
		}
	}

	/// <summary>
	/// Damage segment runs from the origin along _forward for _currentExtension. It ignores the
	/// beam objects' positions, so tracking moves in ACTIVE do not change where damage lands.
	/// </summary>
	private void UpdateDamageDishing()
	{
		if (_origin == null)
		{
			return;
		}
		_damageStart = _origin.transform.position;
		_damageEnd = _damageStart + _forward * _currentExtension;
		_damageDisplacement = _damageEnd - _damageStart;
		_damageLengthSqrd = _damageDisplacement.sqrMagnitude;
		Vector3 posTarget = Vector3.zero;
		Vector3 startToTarget = Vector3.zero;
		Vector3 perpendicular = Vector3.zero;
		Vector3 nearestPoint = Vector3.zero;
		float distSqrd = 0f;
		ActorFighter actorFighter = null;
		DamageData damageData = null;
		for (int i = 0; i < ActorFighter._pListActorsFighter.Count; i++)
		{
			actorFighter = ActorFighter._pListActorsFighter[i];
			// Dead, idle or swapping fighters, fighters on the laser's side and the firer are
			// dropped from the contact records so their timing restarts later.
			if (actorFighter == null || !actorFighter._pIsAlive || !actorFighter._pIsFighting || actorFighter._pIsSwapping || actorFighter._pAllegiance == _pAllegiance || actorFighter._pIdActor == _idActorFirer)
			{
				if (actorFighter != null && _damagingFighters.ContainsKey(actorFighter._pIdActorFighter))
				{
					_damagingFighters.Remove(actorFighter._pIdActorFighter);
				}
				continue;
			}
			posTarget = actorFighter._pTargetPos;
			startToTarget = posTarget - _damageStart;
			// Projects the target onto the beam line. With start (0,0,0), segment (0,0,10) and
			// target (0.5,0,4), the dot product is 40 and the squared length 100, so the
			// projection is (0,0,4) and the perpendicular offset is (0.5,0,0).
			perpendicular = startToTarget - _damageDisplacement * (Vector3.Dot(startToTarget, _damageDisplacement) / _damageDisplacement.sqrMagnitude);
			nearestPoint = posTarget - perpendicular;
			// Clamps to the segment. Behind the start snaps to the start, past the length snaps to
			// the end, so a target at (0,0,12) is measured from (0,0,10).
			if (Vector3.Dot(startToTarget, _damageDisplacement) < 0f)
			{
				nearestPoint = _damageStart;
			}
			else if ((nearestPoint - _damageStart).sqrMagnitude > _damageLengthSqrd)
			{
				nearestPoint = _damageEnd;
			}
			distSqrd = (nearestPoint - posTarget).sqrMagnitude;
			// Compares squared values: 0.25 <= 0.75² = 0.5625 is a hit, while the clamped 12 case
			// has 4 > 0.5625 and its record is removed.
			if (distSqrd <= _radius * _radius)
			{
				if (!_damagingFighters.ContainsKey(actorFighter._pIdActorFighter))
				{
					damageData = new DamageData();
					_damagingFighters.Add(actorFighter._pIdActorFighter, damageData);
				}
				else
				{
					damageData = _damagingFighters[actorFighter._pIdActorFighter];
				}
				damageData._fighter = actorFighter;
				damageData._nearestPointOnLaser = nearestPoint;
				damageData._timeInDamage += Time.deltaTime;
			}
			else
			{
				_damagingFighters.Remove(actorFighter._pIdActorFighter);
			}
			actorFighter = null;
			damageData = null;
		}
		foreach (DamageData value in _damagingFighters.Values)
		{
			if (value == null)
			{
				continue;
			}
			if (!(value._fighter == null))
			{
				if (value._fighter._pHitManager == null)
				{
					continue;
				}
				Vector3 impactNormal = value._fighter._pTargetPos - value._nearestPointOnLaser;
				impactNormal.y = 0f;
				impactNormal.Normalize();
				// Rates are per second: damage and impulse are scaled by frame time, and the
				// impact normal is flattened to horizontal, pointing from the beam toward the
				// target.
				value._fighter._pHitManager.OnDefensiveBoxHit(_idActorFirer, _damageType, _rateDamage * Time.deltaTime, _rateImpulse * Time.deltaTime, value._nearestPointOnLaser, impactNormal);
				// The first frame of contact fires at once. Then it fires each time contact time
				// passes the next whole second: at 0.016 it fires and moves to 1, at 1.01 it fires
				// and moves to 2. The pick-up count is the rate truncated to an int.
				if (value._nextWholeSecond == 0f || value._timeInDamage - value._nextWholeSecond > 0f)
				{
					value._nextWholeSecond += 1f;
					Referee.SpawnPickUpsFromHit((int)_ratePickUpDrop, value._fighter._pIdActor, ref value._nearestPointOnLaser, ref impactNormal, _rateImpulse);
					if (_fxTypes != null)
					{
						for (int j = 0; j < _fxTypes.Length; j++)
						{
							PoolFx._pInstance.FireInstance(_fxTypes[j], value._fighter._pTargetPos);
						}
					}
					if (value._fighter._pSoundManager != null)
					{
						value._fighter._pSoundManager.OnHitByPointSource();
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits until the actor reports alive before starting to extend.
	/// </summary>
	private void UpdateStarting()
	{
		if (!_pIsAlive)
		{
			return;
		}
		SwitchToState(EState.EXTENDING);
	}

	/// <summary>
	/// Starts move toward their far points at _speedMove per second while the ends stay at the
	/// origin; at 50 per second a 40-unit range takes about 0.8 s. The laser becomes ACTIVE only
	/// once every pair has arrived.
	/// </summary>
	private void UpdateExtending()
	{
		bool allExtended = true;
		for (int i = 0; i < _laserData.Count; i++)
		{
			if (_laserData[i] == null)
			{
				continue;
			}
			_laserData[i]._start.transform.position = Vector3.MoveTowards(_laserData[i]._start.transform.position, _laserData[i]._posEndWorld, _speedMove * Time.deltaTime);
			if (!GameDefines.GlobalDefines.IsApproximately(_laserData[i]._start.transform.position, _laserData[i]._posEndWorld, TOLLERANCE_ARRIVAL))
			{
				allExtended = false;
			}
		}
		if (_laserData != null)
		{
			if (_laserData.Count > 0)
			{
				if (_laserData[0] != null && !(_laserData[0]._start == null))
				{
					if (!(_laserData[0]._end == null))
					{
						_currentExtension = (_laserData[0]._start.transform.position - _laserData[0]._end.transform.position).magnitude;
					}
				}
			}
		}
		if (allExtended)
		{
			SwitchToState(EState.ACTIVE);
		}
	}

	/// <summary>
	/// Lasts _duration seconds, then retracts. With tracking on, starts move at _speedTrack toward
	/// a point past the current target. With origin tracking, each end moves by the same step so
	/// the beam shifts instead of pivoting.
	/// </summary>
	private void UpdateActive()
	{
		if (_timeInState >= _duration)
		{
			SwitchToState(EState.RETRACTING);
			return;
		}
		if (_autoTrackDest)
		{
			UpdateTargetFighter();
			if (_fighterTarget != null)
			{
				_dummyVector = (_fighterTarget._pTargetPos - base.transform.position).normalized;
				_dummyVector = _fighterTarget._pTargetPos + _dummyVector * DIST_THROUGH_TARGET;
				for (int i = 0; i < _laserData.Count; i++)
				{
					if (_laserData[i] != null)
					{
						if (!(_laserData[i]._start == null))
						{
							if (_autoTrackOrigin)
							{
								_dummyVec1 = _laserData[i]._start.transform.position;
							}
							_laserData[i]._start.transform.position = Vector3.MoveTowards(_laserData[i]._start.transform.position, _dummyVector, _speedTrack * Time.deltaTime);
							if (_autoTrackOrigin)
							{
								_dummyVec1 = _laserData[i]._start.transform.position - _dummyVec1;
								if (_laserData[i]._end != null)
								{
									_laserData[i]._end.transform.position += _dummyVec1;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Ends move onto their starts, so the beam shrinks from the origin side toward the far end. It
	/// finishes once every pair has closed.
	/// </summary>
	private void UpdateRetracting()
	{
		bool allRetracted = true;
		for (int i = 0; i < _laserData.Count; i++)
		{
			if (_laserData[i] == null)
			{
				continue;
			}
			_laserData[i]._end.transform.position = Vector3.MoveTowards(_laserData[i]._end.transform.position, _laserData[i]._start.transform.position, _speedMove * Time.deltaTime);
			if (!GameDefines.GlobalDefines.IsApproximately(_laserData[i]._end.transform.position, _laserData[i]._start.transform.position, TOLLERANCE_ARRIVAL))
			{
				allRetracted = false;
			}
		}
		if (_laserData != null)
		{
			if (_laserData.Count > 0)
			{
				if (_laserData[0] != null && !(_laserData[0]._start == null))
				{
					if (!(_laserData[0]._end == null))
					{
						_currentExtension = (_laserData[0]._start.transform.position - _laserData[0]._end.transform.position).magnitude;
					}
				}
			}
		}
		if (allRetracted)
		{
			SwitchToState(EState.FINISHED);
		}
	}

	/// <summary>
	/// Runs the frame after FINISHED is entered and clears per-use state, so a reused instance
	/// keeps no old firer, target or tracking flags.
	/// </summary>
	private void UpdateFinished()
	{
		if (!_pIsAlive)
		{
			return;
		}
		_origin = null;
		_allegiance = EAllegiance.NEUTRAL;
		_fighterTarget = null;
		_idActorFirer = -1;
		_forward = Vector3.forward;
		_autoTrackDest = false;
		_autoTrackOrigin = false;
		ReturnActor();
	}

	private void UpdateTargetFighter()
	{
		// Here only a FRIENDLY laser targets ENEMY; NEUTRAL targets FRIENDLY, unlike the choice in
		// SetUpForUse.
		ManagerFight._pInstance.GetFighterCurrentlyActive((_allegiance == EAllegiance.FRIENDLY) ? EAllegiance.ENEMY : EAllegiance.FRIENDLY, out _fighterTarget);
	}

	/// <summary>
	/// Draws the damage segment in cyan and, in yellow, a line from the beam to each fighter
	/// currently in contact.
	/// </summary>
	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		if (_renderDebugInfoActor)
		{
			if (base.gameObject.activeInHierarchy)
			{
				if (_state == EState.ACTIVE || _state == EState.EXTENDING)
				{
					Gizmos.color = Color.cyan;
					Gizmos.DrawSphere(_damageStart, DEBUG_SPHERE_RADIUS);
					Gizmos.DrawSphere(_damageEnd, DEBUG_SPHERE_RADIUS);
					Gizmos.DrawLine(_damageEnd, _damageStart);
					Gizmos.color = Color.yellow;
					foreach (DamageData value in _damagingFighters.Values)
					{
						Gizmos.DrawSphere(value._nearestPointOnLaser, DEBUG_SPHERE_RADIUS);
						Gizmos.DrawSphere(value._fighter._pTargetPos, DEBUG_SPHERE_RADIUS);
						Gizmos.DrawLine(value._nearestPointOnLaser, value._fighter._pTargetPos);
					}
				}
			}
		}
	}
}
