/*
 * Collectible actor driven by a per-frame state machine. On the first Update after Initialise it
 * records its start position and facing, then arcs outward while SPAWNING, spins and bobs while
 * STANDING, flies at the nearest fighter within homing range while HOMING, can slide toward a HUD
 * point in TO_HUD, and hands itself back in FINISHED. Each later frame, except in FINISHED, it
 * re-queries the nearest non-excluded fighter, and a null result drives the switch between
 * STANDING and HOMING. Per-type tuning is read from a JSON resource cached statically after its
 * first successful parse. Every instance joins a static list in Awake with a sequential pickup id,
 * which the static helpers scan.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class ActorPickUp : ActorMapLimited
{
	//==============================================================================
	//=================================          CLASS: EState

	private enum EState
	{
		/// <summary>
		/// Lifecycle order: SPAWNING -&gt; STANDING &lt;-&gt; HOMING -&gt; (TO_HUD) -&gt; FINISHED.
		/// </summary>
		SPAWNING = 0,
		STANDING,
		HOMING,
		TO_HUD,
		FINISHED
	}

	//==============================================================================
	//==============================================================================
	//==============================================================================


	//==============================================================================
	//=================================          CONSTS

	private const float RANGE_HOMING_BASE = 2f;
	/// <summary>
	/// UpdateToHud finishes once the distance left after this frame's step is at or below this.
	/// </summary>
	private const float RANGE_ARRIVAL_HUD = 0.1f;

	private const float SPEED_MOVE_BASE = 12.5f;

	private const float SPEED_ROTATE_BASE = 180f;
	private const float RATE_BOUNCE_BASE = 1.5f;
	private const float RANGE_BOUNCE_BASE = 0.25f;

	/// <summary>
	/// Tolerance passed to IsApproximately when testing arrival at the fighter's target position.
	/// </summary>
	private const float RANGE_COLLECTION = 0.25f;

	/// <summary>
	/// Maximum degrees of random yaw added either side of a set launch direction.
	/// </summary>
	private const float ROTATION_FROM_SET_DIR = 20f;

	private const float HEIGHT_OFFSET = 1f;
	/// <summary>
	/// Seconds allowed for the HUD flight before it is forced to finish.
	/// </summary>
	private const float TIME_TO_HUD = 0.5f;

	private const string JSON_FILENAME_PICKUP = "DataPickUps";
	private const string JSNNODE_HEIGHT_OFFSET = "HeightOffset";
	private const string JSNNODE_MOVE_TO_HUD = "MoveToHud";
	private const string JSNNODE_RANGE_HOMING = "RangeHoming";
	private const string JSNNODE_RANGE_BOUNCE = "RangeBounce";
	private const string JSNNODE_RATE_BOUNCE = "RateBounce";
	private const string JSNNODE_SPEED_ROTATE = "SpeedRotate";
	private const string JSNNODE_TIME_SPAWNING = "TimeSpawning";
	private const string JSNNODE_VALUE = "Value";

	private const string SFX_PICKUP_STUD = "PICKUP_Stud";

	//=================================          CONSTS
	//==============================================================================

	//==============================================================================
	//=================================          VARS: Instanepickup

	public GameDefines.EPickupType _type;

	/// <summary>
	/// Nearest fighter within homing range, refreshed every frame by UpdateNearestFighter; null
	/// means no collector in range.
	/// </summary>
	protected ActorFighter _fighterHome;


	/// <summary>
	/// Overwritten with SPAWNING on the first Update after Initialise.
	/// </summary>
	private EState _state = EState.STANDING;

	protected float _rangeHoming = RANGE_HOMING_BASE;

	private int _idPickUp;
	private bool _moveToHudOnCollection;

	private float _heightOffset = HEIGHT_OFFSET;
	private float _timerToHud = TIME_TO_HUD;
	private float _spawnDuration = 1f;

	private float _speedMove = SPEED_MOVE_BASE;

	private float _speedRotate = SPEED_ROTATE_BASE;
	/// <summary>
	/// Scales both the spawn arc's height and its outward speed; the setter clamps it to at least
	/// 1.
	/// </summary>
	private float _impulse = 1f;
	private float _rateBounce = RATE_BOUNCE_BASE;
	private float _rangeBounce = RANGE_BOUNCE_BASE;

	/// <summary>
	/// Amount passed to RegisterSuperCollected and, truncated to int, added to the player's in-game
	/// studs.
	/// </summary>
	private float _value = 2f;
	private Vector3 _originalPos = Vector3.zero;
	/// <summary>
	/// Launch direction; zero means none was set and the pickup just faces world forward.
	/// </summary>
	private Vector3 _frwrd = Vector3.zero;
	private Vector3 _dummyVector = Vector3.zero;
	private Vector3 _posHudDestWorld = Vector3.zero;
	/// <summary>
	/// Viewport-space position carried between TO_HUD frames, so the pickup keeps its place on
	/// screen while the camera moves.
	/// </summary>
	private Vector3 _posOurStartVp = Vector3.zero;

	private bool _firstUpdateAfterInitialise;
	private bool _hasLookedUpData;

	/// <summary>
	/// Actor ids passed to the nearest-fighter query so those actors are never chosen as
	/// collectors.
	/// </summary>
	protected List<int> _excludedCollectors = new List<int>(5);

	private float _timeInState = 0f;

	private EAllegiance _allegiance = EAllegiance.NEUTRAL;

	private SpawnerDestructable _spawnerToInform;

	/// <summary>
	/// Indexed by the integer value of EPickupType in RequiredStuds, RequiredRelease and ValidGame,
	/// so entry order must follow the enum.
	/// </summary>
	public static readonly PickUpLookUpData[] _lookUpTable =
	{
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(7, 4000, 1, true, true),
		new PickUpLookUpData(2, 0, 1, true, true),
		new PickUpLookUpData(6, 3000, 1, true, true),
		new PickUpLookUpData(3, 0, 1, true, true),
		new PickUpLookUpData(4, 100, 1, true, true),
		new PickUpLookUpData(13, 10000, 2, false, true),
		new PickUpLookUpData(10, 8000, 1, true, true),
		new PickUpLookUpData(12, 10000, 2, true, false),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(8, 5000, 1, true, true),
		new PickUpLookUpData(9, 7000, 1, true, true),
		new PickUpLookUpData(1, 0, 1, true, true),
		new PickUpLookUpData(11, 9000, 1, false, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(5, 2000, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true),
		new PickUpLookUpData(0, 0, 1, true, true)
	};

	/// <summary>
	/// Parsed pickup data file shared by all instances.
	/// </summary>
	private static LitJson.JsonData _dataPickUpsAll = null;

	//=================================          VARS: Instanepickup
	//==============================================================================


	//=================================          STATIC METHODS

	private static int NEXT_ID_ACTOR_PICKUP = 0;
	/// <summary>
	/// Every instance that has run Awake and has not yet been destroyed, whether in use or not.
	/// </summary>
	private static List<ActorPickUp> _pickUps = new List<ActorPickUp>();
	
	//==============================================================================
	//==============================================================================
	//==============================================================================
	//==============================================================================
	//==============================================================================

	//==============================================================================
	//=================================          GETTERS

	public static List<ActorPickUp> _pListActorPickUp
	{
		get
		{
			return _pickUps;
		}
	}

	public int _pIdActorPickUp
	{
		get
		{
			return _idPickUp;
		}
	}

	public float _pImpulse
	{
		set
		{
			_impulse = Mathf.Max(value, 1f);
		}
	}

	public Vector3 _pDirection
	{
		set
		{
			_frwrd = value;
		}
	}

	public GameDefines.EPickupType _pPickUpType
	{
		get
		{
			return _type;
		}
	}

	public virtual bool _pIsWeapon
	{
		get
		{
			return false;
		}
	}

	public SpawnerDestructable _pSpawner
	{
		set
		{
			_spawnerToInform = value;
		}
	}

	protected bool _pWithinHomingRange
	{
		get
		{
			return _fighterHome != null;
		}
	} // _pWithinHomingRange

	//=================================          GETTERS
	//==============================================================================


	//==============================================================================
	//=================================          STATIC METHODS

	public static bool FindActorPickUp(int idActorPickUp, ref ActorPickUp foundPickUp)
	{
		// Linear scan by pickup id; foundPickUp is left untouched when nothing matches.
		foreach (ActorPickUp acr in _pListActorPickUp)
		{
			if (acr == null)
			{
				continue;
			}
			
			if (acr._pIdActorPickUp == idActorPickUp)
			{
				foundPickUp = acr;
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Hides the base class's static method and compares the actor id, not the pickup id.
	/// </summary>
	public static new bool DoesActorIdBelongToActorPickUp(int idActor)
	{
		foreach (ActorPickUp acr in _pListActorPickUp)
		{
			if (acr == null)
			{
				continue;
			}
			
			if (acr._pIdActor == idActor)
			{
				return true;
			}
		}
		
		return false;
	}

	public static void ReturnAllPickups()
	{
		if (_pListActorPickUp == null)
		{
			return;
		}
		
		for (int i = 0; i < _pListActorPickUp.Count; i++)
		{
			if (_pListActorPickUp[i] == null)
			{
				continue;
			}
			
			// Only in-use pickups are returned; ReturnActor clears _inUse.
			if (_pListActorPickUp[i]._inUse == true)
			{
				_pListActorPickUp[i].ReturnActor();
			}
		}
	} // ReturnAllPickups

	//=================================          STATIC METHODS
	//==============================================================================

	public static int RequiredStuds(GameDefines.EPickupType type)
	{
		// Types at or past NUM_PICKUPS yield 0 instead of indexing the table.
		if(type >= GameDefines.EPickupType.NUM_PICKUPS)	{ return 0; }
		return _lookUpTable[(int)type]._studs;
	}

	public static int RequiredRelease(GameDefines.EPickupType type)
	{
		if(type >= GameDefines.EPickupType.NUM_PICKUPS)	{ return 0; }
		return _lookUpTable[(int)type]._release;
	}

	public static bool ValidGame(GameDefines.EPickupType type)
	{
		if(type >= GameDefines.EPickupType.NUM_PICKUPS)	{ return false; }

		// Picks the table flag matching the active game as reported by the global _pMarvel
		// setting.
		if(GameDefines.GlobalDefines._pMarvel)			{ return _lookUpTable[(int)type]._marvel; }
		else											{ return _lookUpTable[(int)type]._dc; }
	}

	public static GameDefines.EPickupType GetPickUpTypeFromUnlockId(int id)
	{
		// First index whose unlock id matches wins; NUM_PICKUPS means no match.
		for (int i=0; i<_lookUpTable.Length; i++)
		{
			if (_lookUpTable[i]._unlockId == id)
				return (GameDefines.EPickupType)i;
		}
		return GameDefines.EPickupType.NUM_PICKUPS;
	}
	//==============================================================================
	//=================================          INHERETED METHODS

	protected override void Awake()
	{
		base.Awake();
		
		// The Contains guard keeps an instance from being listed or given a new id twice if Awake
		// runs again.
		if (_pickUps.Contains(this) == false)
		{
			_pickUps.Add(this);
			_idPickUp = NEXT_ID_ACTOR_PICKUP++;
		}
	} // Awake

	public override void Initialise()
	{
		base.Initialise();

		// Setup is deferred to the next Update, which reads the position and launch direction set
		// after this call.
		_firstUpdateAfterInitialise = true;
	} // Initialise

	//=================================          INHERETED METHODS
	//==============================================================================

	//==============================================================================
	//=================================          METHOD

	public void AddExcludedCollector(int _idActorBase)
	{
		if (_excludedCollectors == null)
		{
			return;
		}
		
		// Duplicates are ignored, so a single Remove fully un-excludes an actor.
		if (_excludedCollectors.Contains(_idActorBase) == true)
		{
			return;
		}

		_excludedCollectors.Add(_idActorBase);
	} // AddExcludedCollector

	public void RemoveExcludedCollector(int _idActorBase)
	{
		if (_excludedCollectors == null)
		{
			return;
		}
		
		_excludedCollectors.Remove(_idActorBase);
	} // RemoveExcludedCollector

	public void ClearExcludedCollectors()
	{
		if (_excludedCollectors == null)
		{
			return;
		}
		
		_excludedCollectors.Clear();
	} // ClearExcludedCollectors

	public bool IsExcludedCollector(int _idActorBase)
	{
		if (_excludedCollectors == null)
		{
			return false;
		}
		
		return _excludedCollectors.Contains(_idActorBase);
	} // IsExcludedCollector

	public override void ReturnActor()
	{
		// Clears use and allegiance first, so a pooled instance comes back neutral.
		_inUse = false;
		_allegiance = EAllegiance.NEUTRAL;

		if (_spawnerToInform != null)
		{
			// The spawner is told once and then forgotten, so a later return cannot count the same
			// spawnee twice.
			_spawnerToInform.RegisterSpawneeDestroyed();
			_spawnerToInform = null;
		}

		if(PoolPickUp._pInstance == null)
		{
			// shouldn really be calling this directly on the actor as it wont be reprawned after death without taking care of this, 
			// so dont call it directly, call via the relevant factory method
			base.ReturnActor();
		}
		else
		{
			// The pool frees by type and pickup id; the base ReturnActor runs only when no pool
			// exists.
			PoolPickUp._pInstance.FreeInstance(_type, _idPickUp);
		}
	}

	//=================================          METHOD
	//==============================================================================

	//==============================================================================
	//=================================          UNITY METHODS

	protected override void Update()
	{
		base.Update();
		
		// The first frame after Initialise only sets up and returns, so the spawn arc starts from
		// a fresh state timer.
		if (_firstUpdateAfterInitialise == true)
		{
			_firstUpdateAfterInitialise = false;
			
			SwitchToState(EState.SPAWNING);
			
			_originalPos = _pPosition;
			
			// With a launch direction, the pickup faces it, adds a random yaw within plus or minus
			// 20 degrees, and stores the jittered forward so UpdateSpawning moves along it.
			if (_frwrd != Vector3.zero)
			{
				transform.forward = _frwrd;
				transform.Rotate(Vector3.up, UnityEngine.Random.Range(-ROTATION_FROM_SET_DIR, ROTATION_FROM_SET_DIR));
				_frwrd = transform.forward;
			}
			else
			{
				transform.forward = Vector3.forward;
			}
			
			return;
		}
		
		_timeInState += Time.deltaTime;
		
		// The collector is refreshed before the state handler, so STANDING and HOMING act on this
		// frame's result.
		if (_state != EState.FINISHED)
		{
			UpdateNearestFighter();
		}
		
		switch (_state)
		{
			case EState.SPAWNING:
				UpdateSpawning();
				break;
			
			case EState.STANDING:
				UpdateStanding();
				break;
			
			case EState.HOMING:
				UpdateHoming();
				break;
			
			case EState.TO_HUD:
				UpdateToHud();
				break;
			
			case EState.FINISHED:
				UpdateFinished();
				break;
			
			default:
				// Any unknown state sends the pickup back rather than leaving it stuck.
				Debug.LogError("ActorPickUp::Update - pick up has an invalid state, returning it for saftey.");
				ReturnActor();
				return;
		}
	} // Update

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Keeps the static list from holding destroyed instances.
		_pickUps.Remove(this);
	} // OnDestroy

	//=================================          UNITY METHODS
	//==============================================================================

	//==============================================================================
	//=================================          VISIBILITY METHODS

	protected override void UpdateInCameraView()
	{
		if (GameDefines.GlobalDefines._pActiveCamera == null)
		{
			return;
		}
		
		_dummyVector = transform.position;
		
		// Only the transform's pivot point is tested, so partial and full visibility are set to
		// the same value.
		_isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVector);
		_isInCameraViewFull = _isInCameraViewPart;
	} // UpdateInCameraView

	//=================================          VISIBILITY METHODS
	//==============================================================================

	//==============================================================================
	//=================================          PICK UP METHODS

	protected virtual void PickUpSpecificColletion()
	{
		// If any guard returns early, allegiance stays NEUTRAL and FINISHED will not report a
		// player collection.
		if (_fighterHome == null)
		{
			return;
		}
		
		if (_fighterHome._pBrain == null)
		{
			return;
		}

		// if the Manager has already ended the fight, this code is flagged to ONLY end a fight that was in progress -- not already ended
		if (ManagerFight._pInstance._pHasFinished == true)
		{
			return;
		}

		// Recorded so TO_HUD picks the player or enemy HUD target and FINISHED knows who
		// collected.
		_allegiance = _fighterHome._pAllegiance;

		if(SFXTriggerManager.Instance != null)
		{
			SFXTriggerManager.Instance.Fire(SFX_PICKUP_STUD);
		}

		// Only special bar types register a collection; other types just play the sound.
		switch(_type)
		{
		case GameDefines.EPickupType.SPECIAL_BAR_BLUE:
		case GameDefines.EPickupType.SPECIAL_BAR_GREEN:
		case GameDefines.EPickupType.SPECIAL_BAR_RED:
		case GameDefines.EPickupType.SPECIAL_BAR_YELLOW:
		case GameDefines.EPickupType.SPECIAL_BAR_ORANGE:
		case GameDefines.EPickupType.SPECIAL_BAR_PURPLE:
		case GameDefines.EPickupType.SPECIAL_BAR_WHITE:
			ManagerFight._pInstance.RegisterSuperCollected(_fighterHome._pIdActor, _fighterHome._pBrain._pAllegiance, _value);

			if (_fighterHome._pBrain._pAllegiance == EAllegiance.PLAYER)
			{
				// The cast truncates, e.g. a _value of 2.7 adds 2 studs.
				GameDefines.GlobalDefines._inGameStuds += (int)_value;
			}
			break;
		}
	} // PickUpSpecificColletion

	protected override void LookUpDataForActorTypeClass()
	{
		// The flag is set before loading, so a missing file or type entry is not retried for this
		// instance.
		if (_hasLookedUpData == true)
		{
			return;
		}
		
		if (_type >= GameDefines.EPickupType.NUM_PICKUPS)
		{
			return;
		}
		
		_hasLookedUpData = true;

		// The file is parsed by the first instance that needs it; a failed load leaves the cache
		// null for the next caller.
		if (_dataPickUpsAll == null)
		{
			TextAsset asset = Resources.Load(JSON_FILENAME_PICKUP, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				return; // <- look up data only provided for certain types
			}
			
			_dataPickUpsAll = asset.text.LoadJson();
			if (_dataPickUpsAll == null)
			{
				return;
			}
		}

		// The node is keyed by the enum name of the pickup type.
		_dataActor = _dataPickUpsAll.TryGet(_type.ToString());
		if (_dataActor == null)
		{
			Debug.LogWarning("ActorPickUp::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: " + _type.ToString());
			return;
		}
		
		// Each key is optional; an absent key leaves the field at its default.
		_dummyData = _dataActor.TryGet(JSNNODE_HEIGHT_OFFSET);
		if (_dummyData != null)
		{
			_heightOffset = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_RANGE_HOMING);
		if (_dummyData != null)
		{
			_rangeHoming = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_RANGE_BOUNCE);
		if (_dummyData != null)
		{
			_rangeBounce = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_RATE_BOUNCE);
		if (_dummyData != null)
		{
			_rateBounce = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet("SpeedMove");
		if (_dummyData != null)
		{
			_speedMove = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_SPEED_ROTATE);
		if (_dummyData != null)
		{
			_speedRotate = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_TIME_SPAWNING);
		if (_dummyData != null)
		{
			_spawnDuration = (float)_dummyData;
		}
		

		_dummyData = _dataActor.TryGet(JSNNODE_VALUE);
		if (_dummyData != null)
		{
			_value = (float)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_MOVE_TO_HUD);
		if (_dummyData != null)
		{
			_moveToHudOnCollection = (bool)_dummyData;
		}
	} // LookUpDataForActorTypeClass

	protected virtual void UpdateNearestFighter()
	{
		_dummyVec1 = _pPosition;
		
		// The out parameter always overwrites _fighterHome; a distance beyond _rangeHoming clears
		// it again.
		if (ActorFighter.GetNearestFighterToPos(ref _dummyVec1, out _fighterHome, ref _excludedCollectors) > _rangeHoming)
		{
			_fighterHome = null;
		}
	} // UpdateNearestFighter

	private void SwitchToState(EState state)
	{
		switch (_state)
		{
		case EState.SPAWNING:
			break;
		case EState.STANDING:
			break;
		case EState.HOMING:
			break;
		case EState.TO_HUD:
			break;
		case EState.FINISHED:
			break;
		}
		
		_state = state;

		// Every state's handler times itself from zero.
		_timeInState = 0f;
		
		switch (_state)
		{
		case EState.SPAWNING:
			// Scale is reset because TO_HUD shrinks it, and a random yaw varies the pickup's
			// facing.
			transform.localScale = Vector3.one;
			transform.Rotate(Vector3.up, UnityEngine.Random.Range(0f, 359f));
			break;
		
		case EState.STANDING:
			// The current position becomes the base that STANDING bobs around.
			_originalPos = _pPosition;
			break;
		
			
		case EState.TO_HUD:
			_timerToHud = TIME_TO_HUD;
			
			if (GameDefines.GlobalDefines._pActiveCamera != null)
			{
				if (GameDefines.GlobalDefines._pActiveCamera._camera != null)
				{
					// The start point is held in viewport space so the HUD flight follows the
					// camera.
					_posOurStartVp = GameDefines.GlobalDefines._pActiveCamera._camera.WorldToViewportPoint(transform.position);
				}
			}
			break;
		
		case EState.FINISHED:
			// Only player collections notify the AI event manager.
			if(_allegiance == EAllegiance.PLAYER)
			{
				ManagerAiEvents._pInstance.OnCollectedpickUpPlayer();
			}
			break;
		}
	} // SwitchToState

	private void UpdateSpawning()
	{
		// Example: with _impulse 1 and _spawnDuration 1, at 0.5 s the height is base + sin(PI/2) =
		// base + 1 and the pickup is 0.5 units along _frwrd; at 1 s sin(PI) is 0, so it lands back
		// at base height.
		float fraction = _timeInState / _spawnDuration;
		
		float y = _originalPos.y;
		y += Mathf.Sin(Mathf.PI * fraction) * _impulse;
		Vector3 pos = _originalPos + _frwrd * _impulse * _timeInState;
		pos.y = y;
		_pPosition = pos;
		
		// The position for the final frame is set before switching, so STANDING starts from the
		// landing point.
		if (fraction >= 1f)
		{
			SwitchToState(EState.STANDING);
			return;
		}
	} // UpdateSpawning

	private void UpdateStanding()
	{
		transform.Rotate(Vector3.up, _speedRotate * Time.deltaTime);
		
		// Eases the bob base toward the map floor plus the height offset at 18 units per second.
		if (_originalPos.y != _pMapData._yMin + _heightOffset)
		{
			_originalPos.y = Mathf.MoveTowards(_originalPos.y, _pMapData._yMin  + _heightOffset, 18f * Time.deltaTime);
		}
		
		Vector3 pos = _originalPos;
		// The absolute sine keeps each bounce above the base; with a rate of 1.5 a bounce lasts
		// about 0.67 s and peaks at _rangeBounce.
		pos.y += Mathf.Abs(Mathf.Sin(Mathf.PI * _timeInState * _rateBounce) * _rangeBounce);
		_pPosition = pos;
		
		if (_pWithinHomingRange == true)
		{
			SwitchToState(EState.HOMING);
			return;
		}
	} // UpdateStanding

	private void UpdateHoming()
	{
		// Falls back to standing when the collector leaves range or the query finds another one
		// out of range.
		if (_pWithinHomingRange == false)
		{
			SwitchToState(EState.STANDING);
			return;
		}
		
		// Chases the fighter's target position at _speedMove units per second.
		_pPosition = Vector3.MoveTowards(_pPosition, _fighterHome._pTargetPos, _speedMove * Time.deltaTime);
		
		transform.Rotate(Vector3.up, _speedRotate * Time.deltaTime);
		
		if (GameDefines.GlobalDefines.IsApproximately(_pPosition, _fighterHome._pTargetPos, RANGE_COLLECTION) == true)
		{
			// Collection effects run before the state change, so FINISHED sees the allegiance they
			// set.
			PickUpSpecificColletion();

			SwitchToState(_moveToHudOnCollection ? EState.TO_HUD : EState.FINISHED);
		}
	} // UpdateHoming

	private void UpdateToHud()
	{
		// Without a camera there is no screen path, so the pickup finishes at once.
		if (GameDefines.GlobalDefines._pActiveCamera == null || GameDefines.GlobalDefines._pActiveCamera._camera == null)
		{
			SwitchToState(EState.FINISHED);
			return;
		}
		
		_timerToHud -= Time.deltaTime;
		// The timer drops before the division below, so it is always positive there.
		if (_timerToHud <= 0f)
		{
			SwitchToState(EState.FINISHED);
			return;
		}
		
		_posHudDestWorld = _allegiance == EAllegiance.PLAYER ? GameDefines.GlobalDefines._pPosStudHudPlayer : GameDefines.GlobalDefines._pPosStudHudEnemy;
		// A zero destination is treated as an unset HUD position.
		if (_posHudDestWorld == Vector3.zero)
		{
			SwitchToState(EState.FINISHED);
			return;
		}
		
		// Re-projects the stored viewport point, so camera motion since the last frame does not
		// shift the pickup on screen.
		transform.position = GameDefines.GlobalDefines._pActiveCamera._camera.ViewportToWorldPoint(_posOurStartVp);
		
		_dummyVector = _posHudDestWorld - transform.position;
		
		float distanceToHud = _dummyVector.magnitude;
		// The share of the remaining distance covered this frame is deltaTime over the time left;
		// e.g. 0.05 s with 0.25 s left moves 20% of the way.
		float clamped = Mathf.Clamp01(Time.deltaTime / _timerToHud);
		float frameDist = clamped * distanceToHud;
		if (distanceToHud - frameDist <= RANGE_ARRIVAL_HUD)
		{
			SwitchToState(EState.FINISHED);
			return;
		}
		
		transform.position += clamped * _dummyVector;
		
		_posOurStartVp = GameDefines.GlobalDefines._pActiveCamera._camera.WorldToViewportPoint(transform.position);
		
		// Scale shrinks by the same share, so the pickup dwindles as it nears the HUD.
		transform.localScale -= clamped * transform.localScale;
	} // UpdateToHud

	private void UpdateFinished()
	{
		// Does nothing once the actor is no longer alive, so it is not returned twice.
		if (_pIsAlive == false)
		{
			return;
		}
		
		ReturnActor();
	} // UpdateFinished

	//=================================          PICK UP METHODS
	//==============================================================================
} // ActorPickUp
