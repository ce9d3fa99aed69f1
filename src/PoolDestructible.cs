/*
 * Pools destructible objects per EDestructibleType through a lazily built singleton, using the
 * same find-or-create scheme as the area damage pool. GetInstance reuses an idle entry or
 * instantiates the type's Resources prefab, then marks it in use and initialises its
 * ActorDestructible. FreeInstance looks the entry up by actor id, deactivates it and moves it
 * under a holder object that survives scene loads. The helpers return their pick through the
 * _tempData field, which callers read at once and then reset to null.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefines;

/// <summary>
/// Pool for object destructibles.
/// </summary>
public class PoolDestructible 
{
	#region CONSTANTS
	/// <summary>
	/// PreMakeInstance builds two per type unless told otherwise.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 2;
	#endregion
		
	
	#region PRIVATE MEMBERS
	// SINGLETON
	private static PoolDestructible _instance = null;
	
	// DATA
	private DestructibleData _tempData = null;
	private GameObject _destructiblePoolObj = null;
	private static readonly string NAME_DESTRUCTIBLE_POOL_HOLDER = "xxxUnusedDestructibles";
	private List<DestructibleData> _tempList = null;
	/// <summary>
	/// One list per type holding every instance ever created for it; ClearPool is the only place
	/// entries are removed.
	/// </summary>
	private Dictionary<EDestructibleType, List<DestructibleData>> _destructibles = null;
	#endregion
	
	
	#region PROPERTIES
	// SINGLETON
	public static PoolDestructible _pInstance
	{
		get
		{			
			if (_instance == null)
			{
				_instance = new PoolDestructible();
			}
			return _instance;
		} 
	}
	#endregion
	
	
	#region DEV_CODE
	#endregion
	
	
	#region RELEASE_CODE
	/// <summary>
	/// Only "BOX" is recognised; every other string yields the NUM_DESTRUCTIBLES sentinel.
	/// </summary>
	public static EDestructibleType GetTypeFromString(string type)
	{
		switch(type) 
		{
		case "BOX":
			return EDestructibleType.BOX;
						
		default:
			return EDestructibleType.NUM_DESTRUCTIBLES;
		}		
	}
	
	private static string GetPrefabNameFromType(EDestructibleType type)
	{
		switch(type) 
		{
		case EDestructibleType.BOX:
			return "Destructable_Box";
				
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
	private PoolDestructible()
	{		
		// INITIALISE THE ACTOR DATA SETS
		_destructibles = new Dictionary<EDestructibleType, List<DestructibleData>>((int)EDestructibleType.NUM_DESTRUCTIBLES);
		// Starts at BOX and stops before the sentinel, giving every type a list so later indexing
		// by type finds its key.
		for (EDestructibleType type = EDestructibleType.BOX; type < EDestructibleType.NUM_DESTRUCTIBLES; type++)
		{
			List<DestructibleData> subList = new List<DestructibleData>();			
			_destructibles.Add(type, subList);
		}
		
		// CREATE THE CONTAINER OBJECT
		_destructiblePoolObj = new GameObject(NAME_DESTRUCTIBLE_POOL_HOLDER);
		Object.DontDestroyOnLoad(_destructiblePoolObj);
	}
	
	~PoolDestructible()
	{
		_destructibles = null;
		Object.Destroy(_destructiblePoolObj);
	}
	#endregion


	#region TEMP_FUNCTIONS
	// CALLED BY THE POOL AT INITIALISATION
	public void PreMakeInstance(EDestructibleType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL)
	{
		if (type >= EDestructibleType.NUM_DESTRUCTIBLES)
		{
			return;
		}
		
		// Each iteration loads one instance, which CreateInstanceFromData registers as idle. It
		// then calls ReturnActor on the script when both the object and the script exist.
		for (int i = 0; i < numToMake; i++)
		{
			CreateInstanceFromData(type, false);
			
			if (_tempData != null && _tempData._destructibleObj != null && _tempData._destructibleScript != null)
			{
				_tempData._destructibleScript.ReturnActor();
			}
			
			_tempData = null;
		}
	}
	
	// CALLED BY ACTORDESTRUCTIBLE INSTANCES - GIVES THEM THEIR ACTOR SCRIPT BACK
	public void GetInstance(EDestructibleType type, out ActorDestructible destructibleScript)
	{
		destructibleScript = null;
		
		if (type >= EDestructibleType.NUM_DESTRUCTIBLES)
		{
			return;
		}
		
		// An idle entry is preferred; only when none exists is another prefab instantiated and
		// appended. Three boxes in use at once therefore need at least three entries.
		bool found = FindExistingInstance(type);		
		if (found == false)
		{
			CreateInstanceFromData(type, false);
		}

		if (_tempData != null)
		{
			destructibleScript = _tempData._destructibleScript;
			// The type is assigned to the script ahead of StartUse, which calls Initialise.
			destructibleScript._type = type;
			
			_tempData.StartUse();
		}
		
		_tempData = null;
	}
	
	// RETURNS THE DESTRUCTIBLE TO BE RE-USED
	public void FreeInstance(EDestructibleType type, int idDestructible)
	{
		// The dictionary has one key per type, so a type whose value is at least the count has no
		// list to search.
		if ((int)type >= _destructibles.Count)
		{
			return;
		}
		
		_tempList = _destructibles[type];
		foreach (DestructibleData data in _tempList)
		{
			if (data == null)
			{
				continue;
			}
			
			if (data._destructibleScript == null)
			{
				continue;
			}
			if (data._destructibleObj == null)
			{
				continue;
			}
			
			// Linear search by actor id; the first entry whose script id matches is released and
			// the method returns.
			if (idDestructible == data._destructibleScript._pIdActorDestructible)
			{
				data.StopUse();
				if (_destructiblePoolObj != null)
				{
					data._destructibleObj.transform.parent = _destructiblePoolObj.transform;	
				}
				// Setting transform.parent preserves the world position, so zeroing the local
				// position is what moves the object onto the holder.
				data._destructibleObj.transform.localPosition = Vector3.zero;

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
		// Every entry, whether in use or not, has its object destroyed and its fields cleared,
		// then each list is emptied. The keys and the holder stay.
		foreach (KeyValuePair<EDestructibleType, List<DestructibleData>> pair in _destructibles)
		{
			List<DestructibleData> dataList = pair.Value;
			if (dataList == null)
			{
				continue;
			}
			
			foreach (DestructibleData destructible in dataList)
			{
				if (destructible == null)
				{
					continue;
				}
				
				if (destructible._destructibleObj != null)
				{
					Object.Destroy(destructible._destructibleObj);
				}
				destructible.ResetAll();
			}
			
			dataList.Clear();
		}
	}
	
	// SEARCH FOR UNUSED INSTANCE
	private bool FindExistingInstance(EDestructibleType destructible)
	{
		_tempList = _destructibles[destructible];
		foreach (DestructibleData data in _tempList)
		{
			if (data == null)
			{
				continue;
			}
			
			if (data.IsInUse())
			{
				continue;
			}
		
			// Skips entries whose object or script Unity has since destroyed, leaving them in the
			// list.
			if (data._destructibleObj != null && data._destructibleScript != null)
			{
				_tempData = data;
				return true;
			}
		}
		
		_tempList = null;
		return false;
	}
	
	// CREATE THE NEW ActorDestructible
	private void CreateInstanceFromData(EDestructibleType type, bool logCreation = false)
	{		
		if (logCreation)
		{
			Debug.LogWarning("DESTRUCTIBLE POOL - creating destructible during gameplay: " + type.ToString() + "  - " + type);
		}
		
		_tempData = new DestructibleData();
		
		// CREATE THE GAMEOBJECT 
		_tempData._destructibleObj = Object.Instantiate(Resources.Load(GetPrefabNameFromType(type))) as GameObject;
		
		// FIND THE ActorDestructible COMPONENT
		if (_tempData._destructibleObj != null)
		{
			_tempData._destructibleScript = _tempData._destructibleObj.GetComponent<ActorDestructible>();
			// A prefab without ActorDestructible is destroyed and never registered, leaving
			// _tempData null.
			if (_tempData._destructibleScript == null)
			{				
				Debug.LogWarning("PoolDestructible::CreateInstanceFromData - SETUP ISSUE this destructible prefab does not have a destructible script component, it needs one.... Type: " + type.ToString());
				Object.Destroy(_tempData._destructibleObj);
				_tempData = null;
			}
			else
			{
				_destructibles[type].Add(_tempData);
				Object.DontDestroyOnLoad(_tempData._destructibleObj);
				
				// New instances begin inactive and idle until GetInstance hands them out.
				_tempData.StopUse();
			}
		}
		else
		{
			Debug.LogWarning("PoolDestructible::CreateInstanceFromData - could not create the destructible from Prefab. Prefab Name: " + GetPrefabNameFromType(type));
		}
	}
	#endregion
	

	//-------------------------
	#region CLASSES
	internal class DestructibleData
	{
		/// <summary>
		/// True from StartUse until StopUse or ResetAll.
		/// </summary>
		private bool _inUse = false;
		internal ActorDestructible _destructibleScript = null;
		internal GameObject _destructibleObj = null;


		public DestructibleData()
		{
		}
		
		~DestructibleData()
		{
			ResetAll();
		}

		internal void ResetAll()
		{
			_inUse = false;
			_destructibleScript = null;
			_destructibleObj = null;
		}
		
		/// <summary>
		/// Detaches the object from the holder before Initialise runs.
		/// </summary>
		internal void StartUse()
		{
			_inUse = true;
			if (_destructibleObj != null)
			{
				_destructibleObj.transform.parent = null;
			}
			if (_destructibleScript != null)
			{
				_destructibleScript.Initialise();
			}
		}
		
		internal void StopUse()
		{
			_inUse = false;
			if (_destructibleObj != null)
			{
				_destructibleObj.SetActive(false);
				_destructibleObj.transform.parent = null;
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
