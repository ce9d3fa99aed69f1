/*
 * Keeps a single lazily built pool of projectile objects, one list per EProjectileType, so
 * projectiles are reused instead of being loaded from Resources on every shot. GetInstance hands
 * out the first idle entry of a type, or instantiates the type's prefab when all are busy, and
 * starts it through ProjectileData.StartUse. FreeInstance finds the entry by actor id, deactivates
 * it and parks it under a holder object kept across scene loads. The private helpers return their
 * pick through the shared _tempData field, which every public caller sets back to null, so the
 * pool expects to be used from one thread. ClearPool destroys all pooled objects and leaves empty
 * lists behind for reuse.
 */
using GameDefines;
using System.Collections.Generic;
using UnityEngine;

public class PoolProjectile
{
	/// <summary>
	/// Default number of instances PreMakeInstance makes per call.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 10;

	/// <summary>
	/// Name of the scene object that idle projectiles are parented under.
	/// </summary>
	private static readonly string NAME_PROJECTILE_POOL_HOLDER = "xxxUnusedProjectiles";

	private static PoolProjectile _instance;

	/// <summary>
	/// Scratch slot set by FindExistingInstance or CreateInstanceFromData and read by the calling
	/// public method.
	/// </summary>
	private ProjectileData _tempData;
	private GameObject _projectilePoolObj;
	private List<ProjectileData> _tempList;

	private Dictionary<EProjectileType, List<ProjectileData>> _projectiles;

	/// <summary>
	/// Builds an empty list for every type from DEV_PROJ up to but not including NUM_PROJECTILES,
	/// so each valid type has a list to index, then creates the holder object and keeps it across
	/// scene loads.
	/// </summary>
	private PoolProjectile()
	{
		_projectiles = new Dictionary<EProjectileType, List<ProjectileData>>((int)EProjectileType.NUM_PROJECTILES);

		for(EProjectileType type = EProjectileType.DEV_PROJ; type < EProjectileType.NUM_PROJECTILES; type++)
		{
			List<ProjectileData> newList = new List<ProjectileData>();

			_projectiles.Add(type, newList);
		}

		_projectilePoolObj = new GameObject(NAME_PROJECTILE_POOL_HOLDER);
		GameObject.DontDestroyOnLoad(_projectilePoolObj);
	}

	/// <summary>
	/// Created on first access; there is no other way to get an instance because the constructor is
	/// private.
	/// </summary>
	public static PoolProjectile _pInstance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new PoolProjectile();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Unknown strings return NUM_PROJECTILES, which the public methods treat as out of range and
	/// then do nothing.
	/// </summary>
	public static EProjectileType GetTypeFromString(string type)
	{
		switch(type)
		{
			case "DEV_PROJ":
				return EProjectileType.DEV_PROJ;
			case "SHOOTER_BULLET":
				return EProjectileType.SHOOTER_BULLET;
			case "BATERANG":
				return EProjectileType.BATERANG;
			case "USA_SHIELD":
				return EProjectileType.USA_SHIELD;
			case "THOR_HAMMER":
				return EProjectileType.THOR_HAMMER;
			case "ARROW":
				return EProjectileType.ARROW;
			case "WATER_BLOB":
				return EProjectileType.WATER_BLOB;
			case "DYNOMITE":
				return EProjectileType.DYNOMITE;
			case "DYNOMITE_LIGHT":
				return EProjectileType.DYNOMITE_LIGHT;
			case "BRICK":
				return EProjectileType.BRICK;
			case "HAMMER":
				return EProjectileType.HAMMER;
			case "BLUE_BOLT":
				return EProjectileType.BLUE_BOLT;
			case "GREEN_ENERGY":
				return EProjectileType.GREEN_ENERGY;
			case "MAGIC_MASS":
				return EProjectileType.MAGIC_MASS;
			case "ELECTRIC_BALL":
				return EProjectileType.ELECTRIC_BALL;
			case "MISSILE_BLUERED":
				return EProjectileType.MISSILE_BLUERED;
			case "MISSILE_BLACKBLUE":
				return EProjectileType.MISSILE_BLACKBLUE;
			case "MISSILE_REDBROWN":
				return EProjectileType.MISSILE_REDBROWN;
			case "MISSILE_PURPLEBEIGE":
				return EProjectileType.MISSILE_PURPLEBEIGE;
			case "BOOMER_SHIELD":
				return EProjectileType.BOOMER_SHIELD;
			case "BOOMER_BATERANG":
				return EProjectileType.BOOMER_BATERANG;
			case "BOOMER_DASH_BLUEWHITE":
				return EProjectileType.BOOMER_DASH_BLUEWHITE;
			case "BOOMER_DASH_GREENPURPLE":
				return EProjectileType.BOOMER_DASH_GREENPURPLE;
			case "BOOMER_DASH_REDYELLOW":
				return EProjectileType.BOOMER_DASH_REDYELLOW;
			case "BOOMER_DASH_REDWHITEBLUE":
				return EProjectileType.BOOMER_DASH_REDWHITEBLUE;
			case "MISSILE_MAGIC_MASS":
				return EProjectileType.MISSILE_MAGIC_MASS;
			case "MISSILE_GREEN_ENERGY":
				return EProjectileType.MISSILE_GREEN_ENERGY;
			case "MISSILE_WATER_BLOB":
				return EProjectileType.MISSILE_WATER_BLOB;
			case "MISSILE_YELLOW_ENERGY":
				return EProjectileType.MISSILE_YELLOW_ENERGY;
			case "MISSILE_ICICLE":
				return EProjectileType.MISSILE_ICICLE;
			case "MISSILE_BOMB":
				return EProjectileType.MISSILE_BOMB;
			case "YELLOW_ENERGY":
				return EProjectileType.YELLOW_ENERGY;
			case "MISSILE_ARROW":
				return EProjectileType.MISSILE_ARROW;
			case "ANIM_BOMB_HULK":
				return EProjectileType.ANIM_BOMB_HULK;
			case "ANIM_BOMB_GRODD":
				return EProjectileType.ANIM_BOMB_GRODD;
			case "BOOMER_GREEN_ENERGY":
				return EProjectileType.BOOMER_GREEN_ENERGY;
			case "ICICLE":
				return EProjectileType.ICICLE;
			case "STUD":
				return EProjectileType.STUD;
			default:
				return EProjectileType.NUM_PROJECTILES;
		}
	}

	/// <summary>
	/// Returns the Resources path for the prefab; a type with no case gives
	/// GlobalDefines._cInvalidString, which then fails to load.
	/// </summary>
	private static string GetPrefabNameFromType(EProjectileType type)
	{
		switch(type)
		{
			case EProjectileType.DEV_PROJ:
				return "ProjectileDev";
			case EProjectileType.SHOOTER_BULLET:
				return "Projectile_ShooterBullet";
			case EProjectileType.BATERANG:
				return "Projectile_Baterang";
			case EProjectileType.USA_SHIELD:
				return "Projectile_USAShield";
			case EProjectileType.THOR_HAMMER:
				return "Projectile_ThorHammer";
			case EProjectileType.ARROW:
				return "Projectile_Arrow";
			case EProjectileType.WATER_BLOB:
				return "Projectile_Waterblob";
			case EProjectileType.DYNOMITE:
				return "Projectile_Dynomite";
			case EProjectileType.DYNOMITE_LIGHT:
				return "Projectile_DynomiteLite";
			case EProjectileType.BRICK:
				return "Projectile_Brick";
			case EProjectileType.HAMMER:
				return "Projectile_Hammer";
			case EProjectileType.BLUE_BOLT:
				return "Projectile_BlueBolt";
			case EProjectileType.GREEN_ENERGY:
				return "Projectile_GreenEnergy";
			case EProjectileType.MAGIC_MASS:
				return "Projectile_MagicMass";
			case EProjectileType.ELECTRIC_BALL:
				return "Projectile_ElectricBall";
			case EProjectileType.MISSILE_BLUERED:
				return "Projectile_Missile_BlueRed";
			case EProjectileType.MISSILE_BLACKBLUE:
				return "Projectile_Missile_BlackBlue";
			case EProjectileType.MISSILE_REDBROWN:
				return "Projectile_Missile_RedBrown";
			case EProjectileType.MISSILE_PURPLEBEIGE:
				return "Projectile_Missile_PurpleBeige";
			case EProjectileType.BOOMER_SHIELD:
				return "Projectile_Boomer_Shield";
			case EProjectileType.BOOMER_BATERANG:
				return "Projectile_Boomer_Baterang";
			case EProjectileType.BOOMER_DASH_BLUEWHITE:
				return "Projectile_Boomer_Dash_BlueWhite";
			case EProjectileType.BOOMER_DASH_GREENPURPLE:
				return "Projectile_Boomer_Dash_GreenPurple";
			case EProjectileType.BOOMER_DASH_REDYELLOW:
				return "Projectile_Boomer_Dash_RedYellow";
			case EProjectileType.BOOMER_DASH_REDWHITEBLUE:
				return "Projectile_Boomer_Dash_RedWhiteBlue";
			case EProjectileType.MISSILE_MAGIC_MASS:
				return "Projectile_Missile_MagicMass";
			case EProjectileType.MISSILE_GREEN_ENERGY:
				return "Projectile_Missile_GreenEnergy";
			case EProjectileType.MISSILE_WATER_BLOB:
				return "Projectile_Missile_Waterblob";
			case EProjectileType.MISSILE_YELLOW_ENERGY:
				return "Projectile_Missile_YellowEnergy";
			case EProjectileType.MISSILE_ICICLE:
				return "Projectile_Missile_Icicle";
			case EProjectileType.MISSILE_BOMB:
				return "Projectile_Missile_Bomb";
			case EProjectileType.YELLOW_ENERGY:
				return "Projectile_YellowEnergy";
			case EProjectileType.MISSILE_ARROW:
				return "Projectile_Missile_Arrow";
			case EProjectileType.ANIM_BOMB_HULK:
				return "Projectile_AnimBomb_Hulk";
			case EProjectileType.ANIM_BOMB_GRODD:
				return "Projectile_AnimBomb_Grodd";
			case EProjectileType.BOOMER_GREEN_ENERGY:
				return "Projectile_Boomer_GreenEnergy";
			case EProjectileType.ICICLE:
				return "Projectile_Icicle";
			case EProjectileType.STUD:
				return "Projectile_Stud";
			default:
				return GlobalDefines._cInvalidString;
		}
	}

	~PoolProjectile()
	{
		_projectiles = null;
		
		GameObject.Destroy(_projectilePoolObj);
	}

	/// <summary>
	/// Warms the pool: each created projectile is passed straight back through its ReturnActor, so
	/// it waits idle until GetInstance needs it. For example, a call with the default makes ten
	/// instances of that type.
	/// </summary>
	public void PreMakeInstance(EProjectileType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL)
	{
		if(type >= EProjectileType.NUM_PROJECTILES)
		{
			return;
		}

		for(int i = 0; i < numToMake; i++)
		{
			CreateInstanceFromData(type);

			if(_tempData != null
			&& _tempData._projectileObj != null
			&& _tempData._projectileScript != null)
			{
				_tempData._projectileScript.ReturnActor();
			}

			_tempData = null;
		}
	}

	/// <summary>
	/// projectileScript is null when the type is out of range or when no instance could be found or
	/// created.
	/// </summary>
	public void GetInstance(EProjectileType type, out ActorProjectile projectileScript)
	{
		projectileScript = null;

		if(type >= EProjectileType.NUM_PROJECTILES)
		{
			return;
		}

		if(FindExistingInstance(type) == false)
		{
			CreateInstanceFromData(type);
		}

		// _tempData is only non-null here with a script attached, because FindExistingInstance
		// requires one and CreateInstanceFromData clears _tempData on every failure, so the script
		// can be used without a null check.
		if(_tempData != null)
		{
			projectileScript = _tempData._projectileScript;
			projectileScript._type = type;
			_tempData.StartUse();
		}

		_tempData = null;
	}

	/// <summary>
	/// Looks up the pooled entry whose actor id matches and returns it to the idle state; an id
	/// with no matching entry leaves the pool unchanged.
	/// </summary>
	public void FreeInstance(EProjectileType type, int idProjectile)
	{
		// The dictionary has one list per valid type, so any int value at or beyond its count has
		// no list to search.
		if(_projectiles.Count <= (int)type)
		{
			return;
		}

		_tempList = _projectiles[type];

		foreach(ProjectileData data in _tempList)
		{
			if(data == null)
			{
				continue;
			}

			if(data._projectileScript == null)
			{
				continue;
			}

			if(data._projectileObj == null)
			{
				continue;
			}

			// Stops at the first match: the entry is marked unused, deactivated, re-parented under
			// the holder when it still exists, and moved to the holder's origin.
			if(idProjectile == data._projectileScript._pIdActorProjectile)
			{
				data.StopUse();

				if(_projectilePoolObj != null)
				{
					data._projectileObj.transform.parent = _projectilePoolObj.transform; 
				}
				
				data._projectileObj.transform.localPosition = Vector3.zero;

				return;
			}
		}

		_tempList = null;
	}

	/// <summary>
	/// Destroys every pooled object, whether in use or idle, and empties each list, while the
	/// per-type lists remain for later use.
	/// </summary>
	public void ClearPool()
	{
		foreach(KeyValuePair<EProjectileType, List<ProjectileData>> item in _projectiles)
		{
			if(item.Value == null)
			{
				continue;
			}

			foreach(ProjectileData data in item.Value)
			{
				if(data == null)
				{
					continue;
				}

				if(data._projectileObj != null)
				{
					GameObject.Destroy(data._projectileObj);
				}
				data.ResetAll();
			}

			item.Value.Clear();
		}
	}

	#region private functions
	/// <summary>
	/// Takes the first entry not in use whose object and script are both still present, leaving it
	/// in _tempData; entries whose objects were destroyed are passed over.
	/// </summary>
	private bool FindExistingInstance(EProjectileType projectile)
	{
		_tempList = _projectiles[projectile];

		foreach(ProjectileData data in _tempList)
		{
			if(data == null)
			{
				continue;
			}

			if(data.IsInUse())
			{
				continue;
			}

			if(data._projectileObj != null
			&& data._projectileScript != null)
			{
				_tempData = data;

				return true;
			}
		}

		_tempList = null;

		return false;
	}

	/// <summary>
	/// Loads the type's prefab by name and instantiates it; with logCreation true a warning is
	/// logged first.
	/// </summary>
	private void CreateInstanceFromData(EProjectileType type, bool logCreation = false)
	{
		if(logCreation == true)
		{
			Debug.LogWarning("PROJECTILE POOL - creating projectile during gameplay: " + type.ToString() + "  - " + type);
		}

		_tempData = new ProjectileData();

		_tempData._projectileObj = GameObject.Instantiate(Resources.Load(GetPrefabNameFromType(type))) as GameObject;

		if(_tempData._projectileObj != null)
		{
			_tempData._projectileScript = _tempData._projectileObj.GetComponent<ActorProjectile>();

			// A prefab without an ActorProjectile is destroyed and _tempData cleared, so no
			// unusable entry reaches the pool.
			if(_tempData._projectileScript == null)
			{
				Debug.LogWarning("PoolProjectile::CreateInstanceFromData - SETUP ISSUE this projectile prefab does not have a projectile script component, it needs one.... Type: " + type.ToString());

				GameObject.Destroy(_tempData._projectileObj);

				_tempData = null;
			}
			else
			{
				// A good instance is added to its type's list, kept across scene loads and
				// deactivated through StopUse until GetInstance starts it.
				_projectiles[type].Add(_tempData);
				GameObject.DontDestroyOnLoad(_tempData._projectileObj);

				_tempData.StopUse();
			}
		}
		else
		{
			Debug.LogWarning("PoolProjectile::CreateInstanceFromData - could not create the projectile from Prefab. Prefab Name: " + GetPrefabNameFromType(type));
			_tempData = null;
		}
	}
	#endregion

	#region projectile data class
	/// <summary>
	/// Pairs a pooled projectile object with its ActorProjectile script; _inUse is the flag
	/// FindExistingInstance checks to decide whether the entry can be handed out again.
	/// </summary>
	internal class ProjectileData
	{
		internal ActorProjectile	_projectileScript;
		internal GameObject		_projectileObj;

		private bool			_inUse;

		#region constructors
		public ProjectileData()
		{
		}
		#endregion

		#region deconstructors
		~ProjectileData()
		{
			ResetAll();
		}
		#endregion

		internal void ResetAll()
		{
			_inUse				= false;
			_projectileScript		= null;
			_projectileObj			= null;
		}

		/// <summary>
		/// Marks the entry busy, moves the object to scene root and calls the script's Initialise
		/// to prepare it for use.
		/// </summary>
		internal void StartUse()
		{
			_inUse = true;

			if(_projectileObj != null)
			{
				_projectileObj.transform.parent = null;
			}

			if(_projectileScript != null)
			{
				_projectileScript.Initialise();
			}
		}

		/// <summary>
		/// Marks the entry free, deactivates the object and detaches it; FreeInstance then parents
		/// it under the holder.
		/// </summary>
		internal void StopUse()
		{
			_inUse = false;

			if(_projectileObj != null)
			{
				_projectileObj.SetActive(false);
				_projectileObj.transform.parent = null;
			}
		}

		internal bool IsInUse()
		{
			return _inUse;
		}
	}
	#endregion
}
