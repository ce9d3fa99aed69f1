/*
 * Manages map objects that break when any fighter comes within collect range and then scatter
 * pickups. Every instance registers itself in a static list on Awake and leaves it on OnDestroy;
 * the static lookup helpers search that list. Per-type data is read from a JSON resource that all
 * instances share and load only once. That data builds a fixed list of pickups to always drop and
 * a weighted table from which one random pickup is chosen. On destruction the object spawns its
 * pickups, reports them and itself to its spawner, plays a sound and returns itself to the
 * destructible pool.
 */
using System.Collections.Generic;
using UnityEngine;
using GameDefines;
using LitJson;
using BrideFen;

/// ActorDestructible
/// 
/// Objects that break when a fighter comes near and drop pickups.
public class ActorDestructible : ActorMapLimited
{
	/// <summary>
	/// One weighted entry in the random drop table. _weight is this entry's share of _weightTotal.
	/// </summary>
	public struct RandomPickup
	{
		public float _weight;
		public EPickupType _type;
	}

	private const string JSON_FILENAME_DESTRUCTIBLE = "DataDestructibles";
	
	// Node names for looking up data.
	private const string JSNNODE_PICKUPS_ALWAYS = "PickupsAlways";
	private const string JSNNODE_PICKUPS_RANDOM = "PickupsRandom";
	private const string JSNNODE_PICKUPS_MARVEL = "PickupsMarvel";
	private const string JSNNODE_PICKUPS_DC = "PickupsDC";
	private const string JSNNODE_SPAWNEE_OFFSETY = "SpawneeOffsetY";
	
	// Allows rendering of debug info for each ActorDestructible.
	public bool _renderDebugInfoDestructible = false;
	public EDestructibleType _type = EDestructibleType.BOX;
	
	// Static Stuff
	private static int NEXT_ID_ACTOR_DESTRUCTIBLE = 0;
	/// <summary>
	/// Shared by every instance, so the resource file is parsed at most once.
	/// </summary>
	private static JsonData _dataDestructibleAll = null;
	private static List<ActorDestructible> _destructibles = new List<ActorDestructible>();
	
	public static List<ActorDestructible> _pListActorDestructible
	{
		get { return _destructibles; }
	}
	
	// Local Instance Data.
	private int _idDestructible;
	private bool _hasLookedUpData = false;
	private float _weightTotal = 0.0f;
	private List<EPickupType> _spawnAlways = null;
	private List<RandomPickup> _spawnRandom = null;

	private float _distToCollect = 2.0f;
	private ActorPickUp _dummyPickUp = null;
	private float _spawneeOffsetY = 1.0f;
	private string _soundGroup = _cEmptyString;
	
	private SpawnerDestructable _spawner = null;
	
	public int _pIdActorDestructible
	{
		get { return _idDestructible; }
	}
	
	public EDestructibleType _pDestructibleType
	{
		get { return _type; }
	}
	
	/// <summary>
	/// Matches on the actor id from _pIdActor, not on _idDestructible.
	/// </summary>
	public static bool FindActorDestructible(int idActorDestructible, ref ActorDestructible foundDestructible)
	{
		foreach (ActorDestructible ad in _pListActorDestructible)
		{
			if (ad == null)
			{
				continue;
			}

			if (ad._pIdActor == idActorDestructible)
			{
				foundDestructible = ad;
				return true;
			}
		}
		
		return false;
	}
	
	public static bool DoesActorIdBelongToActorDestructible(int idActor)
	{
		foreach (ActorDestructible ad in _pListActorDestructible)
		{
			if (ad == null)
			{
				continue;
			}

			if (ad._pIdActor == idActor)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static void ReturnAllDestructibles()
	{
		if (_pListActorDestructible == null)
		{
			return;
		}
		
		for (int i = 0; i < _pListActorDestructible.Count; ++i)
		{
			if (_pListActorDestructible[i] == null)
			{
				continue;
			}

			// Only instances still in use are returned, so repeated calls do not free the same
			// object twice.
			if (_pListActorDestructible[i]._inUse)
			{
				_pListActorDestructible[i].ReturnActor();
			}
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// The Contains guard keeps an object from being listed twice or getting a second id. Ids
		// follow Awake order starting at 0.
		if (!_destructibles.Contains(this))
		{
			_destructibles.Add(this);
			_idDestructible = NEXT_ID_ACTOR_DESTRUCTIBLE++;
		}
	}
	
	public override void Initialise()
	{
		base.Initialise();
	}

	public override void ReturnActor()
	{
		// Marked unused before handing off, then freed to the pool by type and destructible id. It
		// falls back to the base return when no pool exists.
		_inUse = false;
		
		if (PoolDestructible._pInstance == null)
		{
			base.ReturnActor();
			return;
		}

		PoolDestructible._pInstance.FreeInstance(_type, _idDestructible);
	}
	
	public void SetUpForUse(Vector3 position, SpawnerDestructable spawner)
	{
        // Without a spawner the object is neither placed nor activated.
        if (spawner == null)
        {
			return;
        }
		
		Teleport(position, Vector3.forward);
		// A random yaw also sets the starting direction for the fan of always-dropped pickups in
		// DestructUs.
		transform.Rotate(Vector3.up, Random.Range(0.0f, 360.0f));
		
		_spawner = spawner;
		
		gameObject.SetActive(true);
	}
	
	protected override void Update()
	{
		base.Update();
		
		// Sinks the object to the map floor at 18 units per second. At 60 fps that is 0.3 per
		// frame, so a 1.8 drop takes 6 frames.
		if (_pPosition.y != _pMapData._yMin)
		{
			_dummyVec1 = _pPosition;
			_dummyVec1.y = Mathf.MoveTowards(_dummyVec1.y, _pMapData._yMin, 18.0f*Time.deltaTime);
		}
		_pPosition = _dummyVec1;
		
		if (ManagerFight._pInstance != null)
		{
			float distToNearestFighter = ActorFighter.GetDistanceToNearestFighter(transform.position);
			
			// Any fighter within 2 units, the default _distToCollect, breaks the object at once.
			if (distToNearestFighter <= _distToCollect)
			{
				DestructUs();
			}
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		_destructibles.Remove(this);
	}

	protected override void UpdateInCameraView()
	{
		if (GlobalDefines._pActiveCamera == null)
		{
			return;
		}
		
		_dummyVec1 = transform.position;
		// Visibility is judged from the centre point only, so partial and full view are always
		// equal.
		_isInCameraViewPart = GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVec1);
		_isInCameraViewFull = _isInCameraViewPart;
	}

	protected override void LookUpDataForActorTypeClass()
	{
		if (_hasLookedUpData)
		{
			return;
		}
		
		if (_type >= EDestructibleType.NUM_TYPES)
		{
			return;
		}
		
		// Set before loading, so a missing file or type is not retried and the defaults remain.
		_hasLookedUpData = true;
		
		if (_dataDestructibleAll == null)
		{
			TextAsset file = Resources.Load(JSON_FILENAME_DESTRUCTIBLE, typeof(TextAsset)) as TextAsset;
			
			if (file == null)
			{
				return;
			}
			
			_dataDestructibleAll = Extensions.LoadJson(file.text);

			if (_dataDestructibleAll == null)
			{
				return;
			}
		}

		_dataActor = _dataDestructibleAll.TryGet(_type.ToString());
		
		if (_dataActor == null)
		{
			Debug.LogWarning("ActorDestructible::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: "+_type.ToString());
			return;
		}
		
		_dummyData = _dataActor.TryGet("SoundGroup");
		if (_dummyData != null)
		{
			_soundGroup = (string)_dummyData;
		}
		
		_dummyData = _dataActor.TryGet(JSNNODE_SPAWNEE_OFFSETY);
		if (_dummyData != null)
		{
			_spawneeOffsetY = (float)_dummyData;
		}
		
		JsonData dummyData1 = null;
		
		_dummyData = _dataActor.TryGet(JSNNODE_PICKUPS_ALWAYS);
		if (_dummyData != null)
		{
			// Each entry repeats its type Number times. For example Type A with Number 3 adds A
			// three times. Entries with Number 0 or less, or with an unknown type, are skipped.
			for (int i = 0; i < _dummyData.Count; ++i)
			{
				if (_dummyData[i] == null)
				{
					continue;
				}
				
				dummyData1 = _dummyData[i].TryGet("Type");
				if (dummyData1 != null)
				{
					EPickupType pickUpType = PoolPickUp.GetTypeFromString((string)dummyData1);
					
					if (pickUpType != EPickupType.NUM_PICKUPS)
					{	
						dummyData1 = _dummyData[i].TryGet("Number");
						if (dummyData1 != null)
						{
							int number = (int)dummyData1;
							
							if (number <= 0)
							{
								continue;
							}
							
							if (_spawnAlways == null)
							{
								_spawnAlways = new List<EPickupType>();
							}
							
							for (int j = 0; j < number; ++j)
							{
								_spawnAlways.Add(pickUpType);
							}
						}
					}
				}
			}
		}
		
		int studs = AchievementSystem.Instance.stats.GetStatInteger("totalStuds");
		
		_dummyData = _dataActor.TryGet(JSNNODE_PICKUPS_RANDOM);
		if (_dummyData != null)
		{
			for (int i = 0; i < _dummyData.Count; ++i)
			{
				if (_dummyData[i] == null)
				{
					continue;
				}
				
				dummyData1 = _dummyData[i].TryGet("Type");
				if (dummyData1 != null)
				{
					EPickupType pickUpType = PoolPickUp.GetTypeFromString((string)dummyData1);
					
					if (pickUpType != EPickupType.NUM_PICKUPS)
					{
						// Check against achievements
						if( studs < ActorPickUp.RequiredStuds(pickUpType) )
							continue;
						
						if( GlobalDefines._pReleaseId < ActorPickUp.RequiredRelease(pickUpType) )
							continue;
						
						if( !ActorPickUp.ValidGame(pickUpType) )
							continue;
						
						dummyData1 = _dummyData[i].TryGet("Weight");
						if (dummyData1 != null)
						{
							if (_spawnRandom == null)
							{
								_spawnRandom = new List<RandomPickup>(_dummyData.Count);
							}
							
							RandomPickup rPickUp = new RandomPickup();
							rPickUp._type = pickUpType;
							rPickUp._weight = (float)dummyData1;
							
							_weightTotal += rPickUp._weight;
							
							_spawnRandom.Add(rPickUp);
						}
					}
				}
			}
		}
		
		// Only one of the two extra lists is read, chosen by the global flag. Its entries use the
		// same filters and join the same weighted table.
		if (GlobalDefines._pMarvel)
		{
			_dummyData = _dataActor.TryGet(JSNNODE_PICKUPS_MARVEL);
		}
		else
		{
			_dummyData = _dataActor.TryGet(JSNNODE_PICKUPS_DC);
		}
		
		if (_dummyData != null)
		{
			for (int i = 0; i < _dummyData.Count; ++i)
			{
				if (_dummyData[i] == null)
				{
					continue;
				}
				
				dummyData1 = _dummyData[i].TryGet("Type");
				if (dummyData1 != null)
				{
					EPickupType pickUpType = PoolPickUp.GetTypeFromString((string)dummyData1);
					
					if (pickUpType != EPickupType.NUM_PICKUPS)
					{
						// Check against achievements
						if( studs < ActorPickUp.RequiredStuds(pickUpType) )
							continue;
						
						if( GlobalDefines._pReleaseId < ActorPickUp.RequiredRelease(pickUpType) )
							continue;
						
						if( !ActorPickUp.ValidGame(pickUpType) )
							continue;
						
						dummyData1 = _dummyData[i].TryGet("Weight");
						if (dummyData1 != null)
						{
							if (_spawnRandom == null)
							{
								_spawnRandom = new List<RandomPickup>(_dummyData.Count);
							}
							
							RandomPickup rPickUp = new RandomPickup();
							rPickUp._type = pickUpType;
							rPickUp._weight = (float)dummyData1;
							
							_weightTotal += rPickUp._weight;
							
							_spawnRandom.Add(rPickUp);
						}
					}
				}
			}
		}
	}

	private void DestructUs()
	{
		if (_spawnAlways != null)
		{
			if (_spawnAlways.Count > 0)
			{
				// Spreads the always-dropped pickups evenly. With 4 pickups each one gets the
				// current facing, then the object turns 90 degrees. The turn happens only when the
				// pool supplied a pickup.
				float angleStep = 360.0f/_spawnAlways.Count;
				
				for (int i = 0; i < _spawnAlways.Count; ++i)
				{
					PoolPickUp._pInstance.GetInstance(_spawnAlways[i], out _dummyPickUp);

					if (_dummyPickUp != null)
					{
						_dummyVec1 = transform.position;
						_dummyVec1.y += _spawneeOffsetY;
						_dummyPickUp.Teleport(_dummyVec1, Vector3.forward);
						_dummyPickUp._pDirection = transform.forward;
						
						_dummyPickUp.gameObject.SetActive(true);
						
						transform.Rotate(Vector3.up, angleStep);
						
                        if (_spawner != null)
                        {
							_dummyPickUp._pSpawner = _spawner;
                            _spawner.RegisterSpawneeCreated();
                        }
						
						_dummyPickUp = null;
					}
				}
			}
		}
		
		if (_weightTotal > 0.0f)
		{
			if (_spawnRandom != null)
			{
				if (_spawnRandom.Count > 0)
				{
					// Picks from cumulative weights. With weights 1 and 3 the total is 4, so a
					// roll of 2.5 passes the first tally of 1 and lands on the second at 4.
					float randWeight = Random.Range(0.0f, _weightTotal);
					float weightTally = 0.0f;
					EPickupType pickUpType = EPickupType.NUM_PICKUPS;
					
					for (int i = 0; i < _spawnRandom.Count; ++i)
					{
						weightTally += _spawnRandom[i]._weight;
						
						if (weightTally >= randWeight)
						{
							pickUpType = _spawnRandom[i]._type;
							break;
						}
					}
					
					if (pickUpType < EPickupType.NUM_PICKUPS)
					{
						PoolPickUp._pInstance.GetInstance(pickUpType, out _dummyPickUp);
	
						if (_dummyPickUp != null)
						{
							_dummyVec1 = transform.position;
							_dummyVec1.y += _spawneeOffsetY;
							_dummyPickUp.Teleport(_dummyVec1, Vector3.forward);
							// The random pickup gets no travel direction, unlike the fanned ones.
							_dummyPickUp._pDirection = Vector3.zero;
							
							_dummyPickUp.gameObject.SetActive(true);
							
	                        if (_spawner != null)
	                        {
								_dummyPickUp._pSpawner = _spawner;
	                            _spawner.RegisterSpawneeCreated();
	                        }
							
							_dummyPickUp = null;
						}
					}
				}
			}
		}
		
        // Each spawned pickup was reported as created, and the destructible itself is reported as
        // destroyed once.
        if (_spawner != null)
        {
            _spawner.RegisterSpawneeDestroyed();
        }
		
		// Play sound!
		if (_soundGroup != _cEmptyString)
		{
			if (SFXTriggerManager.Instance != null)
			{
				SFXTriggerManager.Instance.Fire(_soundGroup, null);
			}
		}
		
		ReturnActor();
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		
		if (!_renderDebugInfoDestructible)
		{
			return;
		}
	}
}
