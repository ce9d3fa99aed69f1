using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// RequireComponent guarantees a ManagerHitbox on the same object, so the GetComponent call in
/// Awake finds one.
/// </summary>
[RequireComponent(typeof(ManagerHitbox))]
public class ActorFighter : ActorMapLimited
{
	// ===== OBJECTS ===== //
	public Transform _originWeaponsMelee;
	public Transform _originWeaponsRanged;
	public Transform[] _originProjectiles;
	public Transform[] _originLazers;
	public Transform[] _originAreaDamages;
	
	// control signals and flags
	bool _isSwapping;
	bool _isBigFig;
	bool _isAttacking;
	bool _hasLookedUpData;
	ActorWeapon _weaponCurrent;
	ManagerHitbox _managerHitBox;
	GameDefines.ELaserType[] _typesLasers;
	GameDefines.EProjectileType[] _typesProjectile;
	GameDefines.EAreaDamageType[] _typesAreaDamage;
	
	// game objects
	ControllerFighter _controller;
	InputHandlerFighter _inputHandler;
	ManagerSoundFighter _managerSound;
	AnimationEventManagerFighter _animEvents;

	// permanent member variables
	public GameDefines.EFighters _typeFighter = GameDefines.EFighters.NUM_FIGHTERS; // used to load the data file for the actor
	/// <summary>
	/// IDs come from this shared counter in Awake, so each instance gets a distinct value and
	/// values are never handed out twice while the program runs.
	/// </summary>
	private static int _nextIdActorFighter = 0; // static counter increments with each new class instance
	int _idActorFighter = -1; // unique ID number
	bool _isFighting = true;
	bool _canUseWeapons = true;
	
	// Properties -------------------
	private static List<ActorFighter> _actorsFighter = new List<ActorFighter>(); // static list of running instances
	// unique id number for this instance
	public int _pIdActorFighter
	{ 
		get {return _idActorFighter;}
	}
	// whether the fighter can fight for real, eg not starting screen
	public bool _pIsFighting
	{
		// Depends on _inUse, so a fighter sent back to the pool stops updating and drops out of
		// the nearest-fighter searches, even though it stays in the static list.
		get {return _isFighting && _inUse;}
		set {_isFighting = value;}
	}
	public override bool _pIsTargetable { get { return _pIsFighting; } }	// not a team mate waiting to be tagged in
	// whether this fighter is currently in a swap-out period
	public bool _pIsSwapping
	{
		get {return _isSwapping;}
		set {_isSwapping = value;}
	}
	// is the fighter a big fig, set in Awake
	public bool _pIsBigFig
	{
		get {return _isBigFig;}
	}
	// whether currently performing any kind of attack, attack specific flags are checked in specific instances
	public bool _pIsAttacking
	{
		get {return _isAttacking;}
		set {_isAttacking = value;}
	}
	public bool _pCanUseWeapons
	{
		get {return _canUseWeapons;}
	}
	// whether we currently have a weapon
	public bool _pHasWeapon
	{
		get {return _weaponCurrent != null;}
	}
	// whether we have a melee weapon
	public bool _pHasWeaponMelee
	{
		get {return _pHasWeapon && _weaponCurrent._pIsMeleeWeapon;}
	}
	// whether we have a ranged weapon
	public bool _pHasWeaponRanged
	{
		get {return _pHasWeapon && !_weaponCurrent._pIsMeleeWeapon;}
	}
	// type of fighter
	public GameDefines.EFighters _pTypeFighter
	{
		get{return _typeFighter;}
		set{_typeFighter = value;}
	}
	// the weapon currently equipped
	public ActorWeapon _pWeapon
	{
		get {return _weaponCurrent;}
	}
	// manager object associated
	public ManagerHitbox _pHitManager
	{
		get {return _managerHitBox;}
	}
	// controller object associated
	public ControllerFighter _pController
	{
		get {return _controller;}
	}
	// input handler object associated
	public InputHandlerFighter _pInput
	{
		get {return _inputHandler;}
	}
	// sound manager associated
	public ManagerSoundFighter _pSoundManager
	{
		get {return _managerSound;}
	}
	// animation event manager associated
	public AnimationEventManagerFighter _pAnimEvents
	{
		get {return _animEvents;}
	}
	// static property to provide list of all active fighters
	public static List<ActorFighter> _pListActorsFighter
	{
		get {return _actorsFighter;}
	}
	// position of the floor directly beneath
	public float _pMapFloorHeight
	{
		get
		{
			// With no map data the fighter's own height stands in for the floor.
			if ( _pMapData == null)
				return _pPosition.y;
			return _pMapData._yMin;
		}
	}
	// --------------------
	
	// static method to search the list of all fighter instances for an instance with the passed in ID
	public static bool FindActorFighter (int idActorFighter, ref ActorFighter foundActor)
	{
		// Cleared first, so a false return always leaves foundActor null.
		foundActor = null;
		if (_pListActorsFighter == null)
			return false;
		if (_pListActorsFighter.Count == 0)
			return false;
		for (int indx = 0; indx < _pListActorsFighter.Count; indx++)
		{
			if (_pListActorsFighter[indx] == null)
				continue;
			if (_pListActorsFighter[indx]._pIdActorFighter == idActorFighter)
			{
				foundActor = _pListActorsFighter[indx];
				return true;
			}
		}
		return false;
	}
	
	// static method to find the distance to the nearest fighter from the passed in pos
	public static float GetDistanceToNearestFighter (Vector3 pos)
	{
		// float.MaxValue means no living, fighting fighter was found; otherwise the true distance
		// is returned. For example, a fighter at (3,4,0) from the origin gives 25 squared, so 5 is
		// returned.
		float distSQR = float.MaxValue;
		if (_actorsFighter == null)
			return distSQR;
		if (_actorsFighter.Count <= 0)
			return distSQR;
		for (int indx = 0; indx < _actorsFighter.Count; indx++)
		{
			if (_actorsFighter[indx] == null)
				continue;
			if ( ! _actorsFighter[indx]._pIsAlive)
				continue;
			if ( ! _actorsFighter[indx]._pIsFighting)
				continue;
			float testSQR = (_actorsFighter[indx]._pTargetPos - pos).sqrMagnitude;
			if (testSQR > distSQR)
				continue;
			// nearer so save
			distSQR = testSQR;
		}
		return distSQR == float.MaxValue ? distSQR : Mathf.Sqrt(distSQR);
	}
	
	// static method to find the distance and handle of the nearest fighter from the passed in position.
	// a list of fighter IDs can be provided and will be excluded from the search, then that distance will now
	// be from them and the 2nd nearest living oponent
	public static float GetNearestFighterToPos (ref Vector3 pos, out ActorFighter fighter, ref List<int> exclusions)
	{
		float distSQR = float.MaxValue;
		fighter = null;
		if (_actorsFighter == null)
			return distSQR;
		if (_actorsFighter.Count <= 0)
			return distSQR;
		for (int indx = 0; indx < _actorsFighter.Count; indx++)
		{
			if (_actorsFighter[indx] == null)
				continue;
			if ( ! _actorsFighter[indx]._pIsAlive)
				continue;
			if ( ! _actorsFighter[indx]._pIsFighting)
				continue;
			if (exclusions != null)
			{
				if (exclusions.Contains(_actorsFighter[indx]._pIdActor))
					continue;
			}
			float testSQR = (_actorsFighter[indx]._pTargetPos - pos).sqrMagnitude;
			if (testSQR > distSQR)
				continue;
			// nearer so save
			distSQR = testSQR;
			fighter = _actorsFighter[indx];
		}
		return distSQR == float.MaxValue ? distSQR : Mathf.Sqrt(distSQR);
	}
	
	// static method to find the nearest fighter to the passed in position that has the ability to use weapons, ignoring
	// any fighters on a passed in in exclusion list
	public static float GetNearestFighterToPosThatCanUseAWeapon (ref Vector3 pos, out ActorFighter fighter, ref List<int> exclusions)
	{
		float distSQR = float.MaxValue;
		fighter = null;
		if (_actorsFighter == null)
			return distSQR;
		if (_actorsFighter.Count <= 0)
			return distSQR;
		for (int indx = 0; indx < _actorsFighter.Count; indx++)
		{
			if (_actorsFighter[indx] == null)
				continue;
			if ( ! _actorsFighter[indx]._pIsAlive)
				continue;
			if ( ! _actorsFighter[indx]._pIsFighting)
				continue;
			if ( ! _actorsFighter[indx]._pCanUseWeapons)
				continue;
			if (exclusions != null)
			{
				if (exclusions.Contains(_actorsFighter[indx]._pIdActor))
					continue;
			}
			float testSQR = (_actorsFighter[indx]._pTargetPos - pos).sqrMagnitude;
			if (testSQR > distSQR)
				continue;
			// nearer so save
			distSQR = testSQR;
			fighter = _actorsFighter[indx];
		}
		return distSQR == float.MaxValue ? distSQR : Mathf.Sqrt(distSQR);
	}

	protected override void Awake ()
	{
		// The big-fig flag is read before base.Awake, and only for a real fighter type; the
		// NUM_FIGHTERS placeholder would index past the table.
		if (_pTypeFighter < GameDefines.EFighters.NUM_FIGHTERS)
			_isBigFig = GameDefines.GlobalDefines._fighters[(int)_pTypeFighter]._isBigFig;
		base.Awake ();
		// The -1 check means an instance takes at most one ID, and the Contains check keeps it
		// from being listed twice.
		if (_idActorFighter == -1)
			_idActorFighter = _nextIdActorFighter++; // take the ID and increment the counter
		if (! _actorsFighter.Contains(this))
			_actorsFighter.Add (this);
		if (_inputHandler == null)
			_inputHandler = new InputHandlerFighter (this);
		if (_controller == null)
			_controller = new ControllerFighter (this);
		if(_animEvents == null)
		{
			_animEvents = GetComponentInChildren<AnimationEventManagerFighter>();
			// set the owner of our component
			if (_animEvents != null)
			    _animEvents._pOwnerActorFighter = this;
		}
		if (_managerHitBox == null)
			_managerHitBox = GetComponent<ManagerHitbox>();
		if (_managerSound == null)
		{
			// The sound manager is always added at runtime rather than expected on the prefab.
			_managerSound = gameObject.AddComponent<ManagerSoundFighter>();
			if (_managerSound != null)
			    _managerSound._pOwnerActorFighter = this;
		}
	}

	// Use this for initialization
	protected override void Start ()
	{
		// Seeded before base.Start so the desired position starts at the spawn point instead of
		// its default.
		_desiredPosition = _pPosition;
		base.Start ();
		PoolFighter._pInstance.RegisterWithPool(this);
		if (_managerHitBox != null)
		{
			// The collision radius comes from the hitboxes; Teleport uses three quarters of it for
			// its map lookup.
			_radiusActorCollision = _managerHitBox._pRadiusCollisionOverall;
			_managerHitBox.InitialiseData();
		}
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		// Pooled or non-fighting instances skip all per-frame work, including base behaviour.
		if (!_pIsFighting)
			return;
		base.Update ();
		if (_inputHandler != null)
			_inputHandler.Update ();
		if (_controller != null)
			_controller.Update ();
		// The player's fighter pushes its big-fig flag to the global defines every frame.
		if (_pIsPlayer)
			GameDefines.GlobalDefines._pPlayerIsBigFig = _pIsBigFig;
	}
	protected override void FixedUpdate ()
	{
		if (!_pIsFighting)
			return;
		// The controller steps before the base physics update.
		if (_controller != null)
			_controller.FixedUpdate ();
		base.FixedUpdate ();
	}
	protected override void LateUpdate ()
	{
		if (!_pIsFighting)
			return;
		// fighter specific stuff that is dependent on all fighter characteristic props
		// having been set
		if (_inputHandler != null)
			_inputHandler.LateUpdate ();
		base.LateUpdate ();
	}

	public override void Initialise ()
	{
		if (_inputHandler != null)
			_inputHandler.Initialise ();
		if (_controller != null)
			_controller.Initialise ();
		// Registration with the referee here is paired with the deregistration in ReturnActor.
		if (_managerHitBox != null)
			_managerHitBox.RegisterWithReferee ();
		
		base.Initialise ();
	}
	
	public override void OnDeath (bool quiet = false)
	{
		// Only a fighter with a brain that is in use reports its death, so a pooled fighter never
		// counts as a team loss. Allegiances other than player and enemy are not tracked, and
		// base.OnDeath always runs.
		if (_brain != null && _inUse)
		{
			// let the fight manager know
			ManagerFight._pInstance.RegisterTeamMemberDeath(_brain._pAllegiance, _idActorFighter);
			// send message for tracking
			if (Facades<TrackingFacade>.Instance != null)
			{
				switch (_brain._pAllegiance)
				{
				case EAllegiance.PLAYER:
					Facades<TrackingFacade>.Instance.LogParameterMetric("Knockout Hero", new Dictionary<string, string>() {
						{"Character", _pTypeFighter.ToString()}});
					break;
				case EAllegiance.ENEMY:
					Facades<TrackingFacade>.Instance.LogParameterMetric("Knockout Villain", new Dictionary<string, string>() {
						{"Character", _pTypeFighter.ToString()}});
					break;
				default:
					break;
				}
			}
		}
		base.OnDeath (quiet);
	}
	
	// this needs to be called after we have the data so reside here rather than in subclass
	public void PopulateFighterSpecificPoolObjects ()
	{
		// Needs _dataActor, so LookUpDataForActorTypeClass must have run first. It expects
		// PoolPopulation to hold Projectiles, Lasers, AreaDamages and Special arrays of {Name,
		// Number} entries. An entry with Number 3 pre-makes three instances; unknown names and
		// numbers of zero or less are skipped.
		if (_dataActor == null) 
			return;
		_dummyData = _dataActor.TryGet("PoolPopulation");
		if (_dummyData != null)
		{
			JsonData entries = null;
			JsonData entryData = null;
			 entries = _dummyData.TryGet("Projectiles");
			if (entries != null)
			{
				for (int indx = 0; indx < entries.Count; indx++)
				{
					if (entries[indx] == null)
						continue;
					entryData = entries[indx].TryGet("Name");
					if (entryData != null)
					{
						GameDefines.EProjectileType name = PoolProjectile.GetTypeFromString((string)entryData);
						entryData = entries[indx].TryGet("Number");
						if (entryData != null)
						{
							int num = (int)entryData;
							if (name < GameDefines.EProjectileType.NUM_PROJ && num > 0)
								PoolProjectile._pInstance.PreMakeInstance(name, num);
						}
					}
				}
			}
			entries = _dummyData.TryGet("Lasers");
			if (entries != null)
			{
				for (int indx = 0; indx < entries.Count; indx++)
				{
					if (entries[indx] == null)
						continue;
					entryData = entries[indx].TryGet("Name");
					if (entryData != null)
					{
						GameDefines.ELaserType name = PoolLaser.GetTypeFromString((string)entryData);
						entryData = entries[indx].TryGet("Number");
						if (entryData != null)
						{
							int num = (int)entryData;
							if (name < GameDefines.ELaserType.NUM_LASR && num > 0)
								PoolLaser._pInstance.PreMakeInstance(name, num);
						}
					}
				}
			}
			entries = _dummyData.TryGet("AreaDamages");
			if (entries != null)
			{
				for (int indx = 0; indx < entries.Count; indx++)
				{
					if (entries[indx] == null)
						continue;
					entryData = entries[indx].TryGet("Name");
					if (entryData != null)
					{
						GameDefines.EAreaDamageType name = PoolAreaDamage.GetTypeFromString((string)entryData);
						entryData = entries[indx].TryGet("Number");
						if (entryData != null)
						{
							int num = (int)entryData;
							if (name < GameDefines.EAreaDamageType.NUM_DAMS && num > 0)
								PoolAreaDamage._pInstance.PreMakeInstance(name, num);
						}
					}
				}
			}
			entries = _dummyData.TryGet("Special");
			if (entries != null)
			{
				for (int indx = 0; indx < entries.Count; indx++)
				{
					if (entries[indx] == null)
						continue;
					entryData = entries[indx].TryGet("Name");
					if (entryData != null)
					{
						GameDefines.ESpecialAttackType name = PoolSpecialAttack.GetTypeFromString((string)entryData);
						entryData = entries[indx].TryGet("Number");
						if (entryData != null)
						{
							int num = (int)entryData;
							if (name < GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS && num > 0)
								PoolSpecialAttack._pInstance.PreMakeInstance(name, num);
						}
					}
				}
			}
		}
	}
	
	// abort the current melee move
	public void AbortAttack ()
	{
		if (_movementSystem == null)
			return;
		// Only aborts a move the movement system reports as an attack.
		if (_movementSystem._pIsAttacking)
			_movementSystem.AbortCurrentMove ();
	}
	
	// called in event from animation when swapping out
	// tells the hitbox manager about the swap
	public void OnSwapOut ()
	{
		if (_managerHitBox != null)
			_managerHitBox.OnSwapOut ();
	}
	/// <summary>
	/// Intentionally empty hook for fighter-specific behaviour after swapping back in.
	/// </summary>
	public void OnSwapIn ()
	{
		// called when the actor has finished swapping back into focus, provides a callback for different
		// fighters to have fuunctionality assigned to them as desired
	}
	
	protected override void OnDestroy ()
	{
		// Only destruction removes the entry from the static list; returning to the pool does not.
		_actorsFighter.Remove(this);
		base.OnDestroy ();
	}
	
	// the actor is returned to a pool where it is waiting in limbo ready for spawning
	public override void ReturnActor () 
	{
		// no longer used or want to be any callable functionality that was subscribed
		_inUse = false;
		if (_pBrain != null)
			_pBrain.RevertToDefaultBehaviours (EBType.NUM_BTYPE);
		if (_movementSystem != null)
			_movementSystem.ShutDown ();
		if (_managerHitBox != null)
			_managerHitBox.DeRegisterWithReferee ();
		// pool the actual object
		PoolFighter._pInstance.FreeFighterOfType (_pTypeFighter, _pIdActorFighter);
	}
	
	public override void TakeDamage (float amount, Vector3 pos, Vector3 normal, int damagerActorId = -1, bool quiet = false, 
									 int damageType = 0)
	{
		// During the tutorial all damage is ignored, and the AI damage event is not raised either.
		if (GameDefines.GlobalDefines._pTutorialActive)
		    return;
		if (!_pIsPlayer)
			ManagerAiEvents._pInstance.OnTakeDamageAi();
		base.TakeDamage (amount, pos, normal, damagerActorId, quiet, damageType);
	}

	public void DealtDamage ()
	{
		// Only melee weapons count hits.
		if (_pHasWeaponMelee)
			((ActorWeaponMelee)_weaponCurrent).RegisterHit();
	}
	
	// ordering the object to travel in the direction of passed in position 
	// used by AI etc
	public override void IssueMoveOrder (ref Vector3 position, float speedNorm = 1.0f)
	{
		// use input handler to perform this
		if (_inputHandler == null)
			return;
		// If the target equals the current position, normalized yields a zero direction.
		_inputHandler.RequestDirectionWorldSpace ((position - _pPosition).normalized, speedNorm);
	}
	
	// forcibly stop and dead movement ie for special attacks etc/grab
	public override void StopAllMovement ()
	{
		if (_inputHandler != null)
			_inputHandler.ClearMovementInput ();
		if (_pController != null)
			_pController.ClearAllMovement ();
		base.StopAllMovement ();
	}
	public override void Teleport (Vector3 position, Vector3 direction)
	{
		// keep the position from going below the floor of the map at that point
		if (_controller != null)
			_controller.OnTeleport (position, direction);
		// The map lookup uses 0.75 of the collision radius. The clamp only raises y to the floor
		// and never lowers it.
		LevelMap._pInstance.GetCurrentMapData(position, ref _mapDataCurrent, _radiusActorCollision * 0.75f);
		if (_mapDataCurrent != null)
		{
			if (_mapDataCurrent._mapPosData != null)
			{
				if (_mapDataCurrent._yMin > position.y)
					position.y = _mapDataCurrent._yMin;
			}
		}
		transform.position = position;
		_desiredPosition = position;
		_pForward = direction;
	}

	// called in an animation event to spawn either a melee or ranged attack projectile
	public void SpawnProjectile (GameDefines.EEffectSpawnOccurrence occurrence, int originIndex)
	{
		// occurrence indexes the per-occurrence type arrays, which are sized
		// NUM_EFFECT_OCCURRENCE. Those arrays stay null when the data file has no matching
		// section.
		if (occurrence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		if (_typesProjectile == null)
			return;
		// A type at or past NUM_PROJ marks an unrecognised name, so nothing is spawned.
		if (_typesProjectile[(int)occurrence] >= GameDefines.EProjectileType.NUM_PROJ)
			return;
		if (_originProjectiles == null)
			return;
		if (_originProjectiles.Length <= originIndex)
			return;
		if (_originProjectiles[originIndex] == null)
			return;
		ActorProjectile _projectile = null;
		PoolProjectile._pInstance.GetInstance(_typesProjectile[(int)occurrence], out _projectile);
		if (_projectile == null)
			return;
		_projectile.SetUpForUse (_originProjectiles[originIndex], _pForward, _pAllegiance, _pIdActor);
	}

	// called in an animation event to spawn an area damage
	public void SpawnAreaDamage (GameDefines.EEffectSpawnOccurrence occurrence, int originIndex)
	{
		if (occurrence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		if (_typesAreaDamage == null)
			return;
		if (_typesAreaDamage[(int)occurrence] >= GameDefines.EAreaDamageType.NUM_DAMS)
			return;
		if (_originAreaDamages == null)
			return;
		if (_originAreaDamages.Length <= originIndex)
			return;
		if (_originAreaDamages[originIndex] == null)
			return;
		ActorAreaDamage _areaDamage = null;
		PoolAreaDamage._pInstance.GetInstance(_typesAreaDamage[(int)occurrence], out _areaDamage);
		if (_areaDamage == null)
			return;
		_areaDamage.SetUpForUse (_originAreaDamages[originIndex], _pForward, _pAllegiance, _pIdActor);
	}

	// called in an animation event to spawn either a laser 
	public void SpawnLaser (GameDefines.EEffectSpawnOccurrence occurrence, int originIndex)
	{
		if (occurrence >= GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE)
			return;
		if (_typesLasers == null)
			return;
		if (_typesLasers[(int)occurrence] >= GameDefines.ELaserType.NUM_LASR)
			return;
		if (_originLazers == null)
			return;
		if (_originLazers.Length <= originIndex)
			return;
		if (_originLazers[originIndex] == null)
			return;
		ActorLaser _laser = null;
		PoolLaser._pInstance.GetInstance(_typesLasers[(int)occurrence], out _laser);
		if (_laser == null)
			return;
		_laser.SetUpForUse (_originLazers[originIndex], _pForward, _pAllegiance, _pIdActor);
	}
	
	// generic spawn weapon function - can either be ranged or melee
	public void SpawnWeapon (GameDefines.EWeaponType type)
	{
		// Fighters whose data disables weapons never equip one.
		if ( ! _canUseWeapons)
			return;
		if (type >= GameDefines.EWeaponType.NUM_WEAPONS)
			return;
		// remove the one currently equipped if any
		if (_weaponCurrent != null)
			RemoveWeapon ();
		if (PoolWeapon._pInstance == null)
			return;
		PoolWeapon._pInstance.GetInstance(type, out _weaponCurrent);
		if (_weaponCurrent == null)
			return;
		if (_weaponCurrent._pIsMeleeWeapon && _originWeaponsMelee != null)
			_weaponCurrent.SetUpForUse (ref _originWeaponsMelee, _pAllegiance, _pIdActorFighter);
		else if (!_weaponCurrent._pIsMeleeWeapon && _originWeaponsRanged != null)
			_weaponCurrent.SetUpForUse (ref _originWeaponsRanged, _pAllegiance, _pIdActorFighter);
		else
		{
			// no origin for weapon so return it to pool
			_weaponCurrent.ReturnActor();
			_weaponCurrent = null;
			return;
		}
		// if its a melee weapon we need to get the hit boxes from teh weapon for enabling/disabling when attacking with it 
		if (_weaponCurrent._pIsMeleeWeapon && _managerHitBox != null)
			_managerHitBox.AddExtraAttackBoxes (ref ((ActorWeaponMelee)_weaponCurrent)._hitBoxesAttack);
	}

	// called in animation event to spawn the bullet for any weapons
	public void SpawnBullet ()
	{
		if ( ! _pHasWeaponRanged)
			return;
		// calculate a direction to fire the weapon
		_dummyVec1 = _pForward; // use default
		// With a valid target the shot aims at it; otherwise it goes straight ahead.
		if (_pHasTargetValid)
			_dummyVec1 = _brain._pTargetInfo._dirToTarget;
		((ActorWeaponRanged)_weaponCurrent).Fire (_dummyVec1);
	}

	// remove the currently equipped weapon and return it to the pool
	public void RemoveWeapon ()
	{
		if (_weaponCurrent == null)
			return;
		// Hitboxes are detached before the weapon is returned, while the cast to melee is still
		// valid.
		if (_weaponCurrent._pIsMeleeWeapon && _managerHitBox != null)
			_managerHitBox.RemoveExtraAttackBoxes (ref ((ActorWeaponMelee)_weaponCurrent)._hitBoxesAttack);
		_weaponCurrent.ReturnActor ();
		_weaponCurrent = null;
	}
	
	protected override void OnDrawGizmos ()
	{
		base.OnDrawGizmos ();
	}
	
	protected override void LookUpDataForActorTypeClass ()
	{
		// if its the NUM type then its not being used so needs no data
		if (_typeFighter >= GameDefines.EFighters.NUM_FIGHTERS)
			return;
		base.LookUpDataForActorTypeClass ();
		// The base lookup runs every time, but the data file is loaded only once. The flag is set
		// before loading, so a missing file is not retried.
		if (_hasLookedUpData)
			return;
		_hasLookedUpData = true;
		TextAsset bindata = Resources.Load (GameDefines.GlobalDefines._fighters[(int)_pTypeFighter]._data, 
											typeof(TextAsset)) as TextAsset;
		if (bindata == null) 
			return;
		_dataActor = bindata.text.LoadJson();
		if (_dataActor == null)
			return;
		_dummyData = _dataActor.TryGet("CanUseWeapons");
		if (_dummyData != null)
			_canUseWeapons = (bool)_dummyData;
		_dummyData = _dataActor.TryGet("Health");
		if (_dummyData != null)
			_healthMaxBase = (float)_dummyData;
		// Health is reset to the max even when the file has no Health key.
		_pHealth = _healthMaxBase;
		_dummyData = _dataActor.TryGet("Projectiles");
		if (_dummyData != null)
		{
			JsonData entry = null;
			// Each occurrence defaults to DEV_PROJ. The JSON keys are the EEffectSpawnOccurrence
			// names as given by ToString.
			_typesProjectile = new GameDefines.EProjectileType[(int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE];
			for (int indx = 0; indx < (int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE; indx++)
			{
				_typesProjectile[indx] = GameDefines.EProjectileType.DEV_PROJ;
				entry = _dummyData.TryGet(((GameDefines.EEffectSpawnOccurrence)indx).ToString());
				if (entry != null)
					_typesProjectile[indx] = PoolProjectile.GetTypeFromString((string)entry);
			}
		}
		_dummyData = _dataActor.TryGet("AreaDamages");
		if (_dummyData != null)
		{
			JsonData entry = null;
			_typesAreaDamage = new GameDefines.EAreaDamageType[(int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE];
			for (int indx = 0; indx < (int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE; indx++)
			{
				_typesAreaDamage[indx] = GameDefines.EAreaDamageType.DEV_DAMSRCE;
				entry = _dummyData.TryGet(((GameDefines.EEffectSpawnOccurrence)indx).ToString());
				if (entry != null)
					_typesAreaDamage[indx] = PoolAreaDamage.GetTypeFromString((string)entry);
			}
		}
		_dummyData = _dataActor.TryGet("Lasers");
		if (_dummyData != null)
		{
			JsonData entry = null;
			_typesLasers = new GameDefines.ELaserType[(int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE];
			for (int indx = 0; indx < (int)GameDefines.EEffectSpawnOccurrence.NUM_EFFECT_OCCURRENCE; indx++)
			{
				_typesLasers[indx] = GameDefines.ELaserType.DEV_LASR;
				entry = _dummyData.TryGet(((GameDefines.EEffectSpawnOccurrence)indx).ToString());
				if (entry != null)
					_typesLasers[indx] = PoolLaser.GetTypeFromString((string)entry);
			}
		}
	}

	protected override void CreateMovementSystemForActorTypeClass()
	{
		_movementSystem = new MovementSystemFighter(this);
	}
	protected override void CreateBrainForActorTypeClass()
	{
		_brain = new BrainFighter(this);
	}
}
