/*
 * Keeps reusable area damage objects, one list per EAreaDamageType, behind a lazily created
 * singleton. GetInstance reuses an entry not in use, or else loads the type's prefab from
 * Resources and adds it; the entry is then marked in use, detached and initialised. FreeInstance
 * finds the entry by actor id, deactivates it and parks it under a persistent holder object. The
 * private helpers pass their result back through the shared _tempData field, which each public
 * call reads at once and then clears.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefines;

/// <summary>
/// Pool for object AreaDamages.
/// </summary>
public class PoolAreaDamage 
{
	#region CONSTANTS
	/// <summary>
	/// Default count per type for PreMakeInstance, for example 10 GROUND_SMASH objects created up
	/// front.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 10;
	#endregion
		
	
	#region PRIVATE MEMBERS
	// SINGLETON
	private static PoolAreaDamage _instance = null;
	
	// DATA
	private AreaDamageData _tempData = null;
	private GameObject _areaDamagePoolObj = null;
	private static readonly string NAME_AREA_DAMAGE_POOL_HOLDER = "xxxUnusedAreaDamages";
	private List<AreaDamageData> _tempList = null;
	/// <summary>
	/// Keyed by type, each list holds every instance created for that type, in use or idle; entries
	/// are only removed by ClearPool.
	/// </summary>
	private Dictionary<EAreaDamageType, List<AreaDamageData>> _areaDamages = null;
	#endregion
	
	
	#region PROPERTIES
	// SINGLETON
	public static PoolAreaDamage _pInstance
	{
		get
		{			
			if (_instance == null)
			{
				_instance = new PoolAreaDamage();
			}
			return _instance;
		} 
	}
	#endregion
	
	
	#region DEV_CODE
	#endregion
	
	
	#region RELEASE_CODE
	/// <summary>
	/// Maps a data string to its type. Any unknown string gives the NUM_AREA_DAMAGES sentinel,
	/// which PreMakeInstance and GetInstance reject.
	/// </summary>
	public static EAreaDamageType GetTypeFromString(string type)
	{
		switch(type) 
		{
		case "DEV_DAMSRCE":
			return EAreaDamageType.DEV_DAMSRCE;

		case "LIGHTNING_BLUE":
			return EAreaDamageType.LIGHTNING_BLUE;
			
		case "LIGHTNING_RED":
			return EAreaDamageType.LIGHTNING_RED;
			
		case "GROUND_SMASH":
			return EAreaDamageType.GROUND_SMASH;
		
		case "GROUND_SMASH_SPECIAL":
			return EAreaDamageType.GROUND_SMASH_SPECIAL;
			
		default:
			return EAreaDamageType.NUM_AREA_DAMAGES;
		}		
	}
	
	private static string GetPrefabNameFromType(EAreaDamageType type)
	{
		switch(type) 
		{
		case EAreaDamageType.DEV_DAMSRCE:
			return "AreaDamageDev";
			
		case EAreaDamageType.LIGHTNING_BLUE:
			return "AreaDamage_LightningBlue";
			
		case EAreaDamageType.LIGHTNING_RED:
			return "AreaDamage_LightningRed";
			
		case EAreaDamageType.GROUND_SMASH:
			return "AreaDamage_GroundSmash";
			
		case EAreaDamageType.GROUND_SMASH_SPECIAL:
			return "AreaDamage_GroundSmashSpecial";
			
		default:
			return GlobalDefines._cInvalidString;
		}		
	}
	#endregion
	
	
	#region PRIVATE_FUNCTIONS
	#region DEV_CODE
	#endregion
	
	
	#region RELEASE_CODE
	// EVERYTHING IN HERE IS NEW SO 'CONSTRUCTION' SHOULD BE EQUAL TO 'INIT' AND 'DESTRUCTION' = 'DEINIT'
	private PoolAreaDamage()
	{		
		// INITIALISE THE ACTOR DATA SETS
		_areaDamages = new Dictionary<EAreaDamageType, List<AreaDamageData>>((int)EAreaDamageType.NUM_AREA_DAMAGES);
		// Adds an empty list for every value from DEV_DAMSRCE up to the sentinel, so later lookups
		// by a valid type always find a key.
		for (EAreaDamageType type = EAreaDamageType.DEV_DAMSRCE; type < EAreaDamageType.NUM_AREA_DAMAGES; type++)
		{
			List<AreaDamageData> subList = new List<AreaDamageData>();			
			_areaDamages.Add(type, subList);
		}
		
		// CREATE THE CONTAINER OBJECT
		_areaDamagePoolObj = new GameObject(NAME_AREA_DAMAGE_POOL_HOLDER);
		Object.DontDestroyOnLoad(_areaDamagePoolObj);
	}
	
	~PoolAreaDamage()
	{
		_areaDamages = null;
		Object.Destroy(_areaDamagePoolObj);
	}
	#endregion


	#region TEMP_FUNCTIONS
	// CALLED BY THE POOL AT INITIALISATION
	public void PreMakeInstance(EAreaDamageType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL)
	{
		if (type >= EAreaDamageType.NUM_AREA_DAMAGES)
		{
			return;
		}
		
		// Each pass creates and registers one idle instance, then calls its script's ReturnActor.
		// A failed load just yields no instance for that pass.
		for (int i = 0; i < numToMake; i++)
		{
			CreateInstanceFromData(type, false);
			
			if (_tempData != null && _tempData._areaDamageObj != null && _tempData._areaDamageScript != null)
			{
				_tempData._areaDamageScript.ReturnActor();
			}
			
			_tempData = null;
		}
	}
	
	// CALLED BY ACTORAREADAMAGE INSTANCES - GIVES THEM THEIR ACTOR SCRIPT BACK
	public void GetInstance(EAreaDamageType type, out ActorAreaDamage areaDamageScript)
	{
		areaDamageScript = null;
		
		if (type >= EAreaDamageType.NUM_AREA_DAMAGES)
		{
			return;
		}
		
		// Reuse comes first. A new object is loaded only when every entry of this type is in use
		// or broken, so the list grows to the peak number in use at once.
		bool found = FindExistingInstance(type);		
		if (found == false)
		{
			CreateInstanceFromData(type, false);
		}

		if (_tempData != null)
		{
			areaDamageScript = _tempData._areaDamageScript;
			areaDamageScript._type = type;
			
			_tempData.StartUse();
		}
		
		_tempData = null;
	}
	
	// RETURNS THE AreaDamage TO BE RE-USED
	public void FreeInstance(EAreaDamageType type, int idAreaDamage)
	{
		// Guards the dictionary lookup: the dictionary holds one key per type, so its count equals
		// the sentinel's value.
		if ((int)type >= _areaDamages.Count)
		{
			return;
		}
		
		_tempList = _areaDamages[type];
		foreach (AreaDamageData data in _tempList)
		{
			if (data == null)
			{
				continue;
			}
			
			if (data._areaDamageScript == null)
			{
				continue;
			}
			if (data._areaDamageObj == null)
			{
				continue;
			}
			
			// Entries are matched by the script's actor id, so each live instance needs a distinct
			// id; the first match wins.
			if (idAreaDamage == data._areaDamageScript._pIdActorAreaDamage)
			{
				data.StopUse();
				if (_areaDamagePoolObj != null)
				{
					// Assigning transform.parent keeps the world position, so the local position
					// is zeroed next to place the object at the holder.
					data._areaDamageObj.transform.parent = _areaDamagePoolObj.transform;	
				}
				data._areaDamageObj.transform.localPosition = Vector3.zero;

				return;
			}
		}

		_tempList = null;
	}
	#endregion
	
			
	//-------------------------
	#region CLEAR_AND_CREATE
	// DESTROYS ALL POOLED INSTANCES 
	public void ClearPool()
	{
		// Destroys every instance, in use or idle, and empties each list. The keys and the holder
		// object stay, so the pool can be refilled afterwards.
		foreach (KeyValuePair<EAreaDamageType, List<AreaDamageData>> pair in _areaDamages)
		{
			List<AreaDamageData> dataList = pair.Value;
			if (dataList == null)
			{
				continue;
			}
			
			foreach (AreaDamageData areaDamage in dataList)
			{
				if (areaDamage == null)
				{
					continue;
				}
				
				if (areaDamage._areaDamageObj != null)
				{
					Object.Destroy(areaDamage._areaDamageObj);
				}
				areaDamage.ResetAll();
			}
			
			dataList.Clear();
		}
	}
	
	// SEARCH FOR UNUSED INSTANCE
	private bool FindExistingInstance(EAreaDamageType areaDamage)
	{
		_tempList = _areaDamages[areaDamage];
		foreach (AreaDamageData data in _tempList)
		{
			if (data == null)
			{
				continue;
			}
			
			if (data.IsInUse())
			{
				continue;
			}
		
			// Entries whose object or script has been destroyed are skipped, not removed.
			if (data._areaDamageObj != null && data._areaDamageScript != null)
			{
				_tempData = data;
				return true;
			}
		}
		
		_tempList = null;
		return false;
	}
	
	// CREATE THE NEW ActorAreaDamage
	private void CreateInstanceFromData(EAreaDamageType type, bool logCreation = false)
	{		
		if (logCreation)
		{
			Debug.LogWarning("AREA_DAMAGE POOL - creating areaDamage during gameplay: " + type.ToString() + "  - " + type);
		}
		
		_tempData = new AreaDamageData();
		
		// CREATE THE GAMEOBJECT 
		_tempData._areaDamageObj = Object.Instantiate(Resources.Load(GetPrefabNameFromType(type))) as GameObject;
		
		// FIND THE ActorAreaDamage COMPONENT
		if (_tempData._areaDamageObj != null)
		{
			_tempData._areaDamageScript = _tempData._areaDamageObj.GetComponent<ActorAreaDamage>();
			if (_tempData._areaDamageScript == null)
			{				
				Debug.LogWarning("PoolAreaDamage::CreateInstanceFromData - SETUP ISSUE this areaDamage prefab does not have a areaDamage script component, it needs one.... Type: " + type.ToString());
				Object.Destroy(_tempData._areaDamageObj);
				_tempData = null;
			}
			else
			{
				// Only instances with an ActorAreaDamage component are registered; StopUse then
				// leaves them inactive and idle.
				_areaDamages[type].Add(_tempData);
				Object.DontDestroyOnLoad(_tempData._areaDamageObj);
				
				_tempData.StopUse();
			}
		}
		else
		{
			Debug.LogWarning("PoolAreaDamage::CreateInstanceFromData - could not create the areaDamage from Prefab. Prefab Name: " + GetPrefabNameFromType(type));
		}
	}
	#endregion
	

	//-------------------------
	#region CLASSES
	internal class AreaDamageData
	{
		/// <summary>
		/// Set by StartUse and cleared by StopUse and ResetAll. FindExistingInstance hands out only
		/// entries where it is false.
		/// </summary>
		private bool _inUse = false;
		internal ActorAreaDamage _areaDamageScript = null;
		internal GameObject _areaDamageObj = null;


		public AreaDamageData()
		{
		}
		
		~AreaDamageData()
		{
			ResetAll();
		}

		internal void ResetAll()
		{
			_inUse = false;
			_areaDamageScript = null;
			_areaDamageObj = null;
		}
		
		internal void StartUse()
		{
			_inUse = true;
			if (_areaDamageObj != null)
			{
				_areaDamageObj.transform.parent = null;
			}
			if (_areaDamageScript != null)
			{
				_areaDamageScript.Initialise();
			}
		}
		
		/// <summary>
		/// Deactivates and unparents. FreeInstance reparents to the holder afterwards, while
		/// CreateInstanceFromData leaves the new object at the scene root.
		/// </summary>
		internal void StopUse()
		{
			_inUse = false;
			if (_areaDamageObj != null)
			{
				_areaDamageObj.SetActive(false);
				_areaDamageObj.transform.parent = null;
			}
		}
		
		internal bool IsInUse()
		{
			return _inUse;
		}
	}
	#endregion
	#endregion
}
