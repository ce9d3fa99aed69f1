/*
 * Keeps a single lazily built pool of pickup objects, one list per EPickupType, so pickups can be
 * reused instead of loaded from Resources each time. GetInstance takes the first idle entry of a
 * type or instantiates a new one, then activates it through PickUpData.StartUse. FreeInstance
 * deactivates the entry and parks it under a holder object that survives scene loads. The methods
 * pass their result to each other through the shared _tempData and _tempList fields, and callers
 * reset _tempData to null afterwards. Special-bar pickups are also tracked by id so that at most
 * NUM_MAX_PICKUPS of them stay out at once.
 */
using GameDefines;
using System.Collections.Generic;
using UnityEngine;

public class PoolPickUp
{
	private const int NUM_OF_EACH_TYPE_INITIAL = 10;
	/// <summary>
	/// Cap on tracked special-bar pickups, also used as the starting capacity of
	/// _activeSpecialPickups.
	/// </summary>
	private const int NUM_MAX_PICKUPS = 100;

	private static readonly string NAME_PICKUP_POOL_HOLDER = "xxxUnusedPickUps";

	private static PoolPickUp _instance;

	/// <summary>
	/// Scratch slot through which FindExistingInstance and CreateInstanceFromData return the chosen
	/// entry; public methods set it back to null before returning.
	/// </summary>
	private PickUpData _tempData;
	private GameObject _pickUpPoolObj;
	private List<PickUpData> _tempList;
	/// <summary>
	/// Ids of special-bar pickups in the order GetInstance handed them out, so index 0 is the
	/// oldest still tracked.
	/// </summary>
	private List<int> _activeSpecialPickups = new List<int>(PoolPickUp.NUM_MAX_PICKUPS);

	private Dictionary<EPickupType, List<PickUpData>> _pickUps;

	/// <summary>
	/// Builds an empty list for every type from SPECIAL_BAR_BLUE up to but not including
	/// NUM_PICKUPS, so each valid type has a list to index.
	/// </summary>
	private PoolPickUp()
	{
		_pickUps = new Dictionary<EPickupType, List<PickUpData>>((int)EPickupType.NUM_PICKUPS);

		for(EPickupType type = EPickupType.SPECIAL_BAR_BLUE; type < EPickupType.NUM_PICKUPS; type++)
		{
			List<PickUpData> newList = new List<PickUpData>();

			_pickUps.Add(type, newList);
		}

		_pickUpPoolObj = new GameObject(NAME_PICKUP_POOL_HOLDER);
		GameObject.DontDestroyOnLoad(_pickUpPoolObj);
	}

	public static PoolPickUp _pInstance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new PoolPickUp();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Any unrecognised string yields NUM_PICKUPS, which PreMakeInstance and GetInstance reject as
	/// out of range and then do nothing.
	/// </summary>
	public static EPickupType GetTypeFromString(string type)
	{
		switch(type)
		{
			case "SPECIAL_BAR_BLUE":
				return EPickupType.SPECIAL_BAR_BLUE;
			case "SPECIAL_BAR_GREEN":
				return EPickupType.SPECIAL_BAR_GREEN;
			case "SPECIAL_BAR_RED":
				return EPickupType.SPECIAL_BAR_RED;
			case "SPECIAL_BAR_YELLOW":
				return EPickupType.SPECIAL_BAR_YELLOW;
			case "SPECIAL_BAR_ORANGE":
				return EPickupType.SPECIAL_BAR_ORANGE;
			case "SPECIAL_BAR_PURPLE":
				return EPickupType.SPECIAL_BAR_PURPLE;
			case "SPECIAL_BAR_WHITE":
				return EPickupType.SPECIAL_BAR_WHITE;
			case "DRUMSTICK":
				return EPickupType.DRUMSTICK;
			case "FISH":
				return EPickupType.FISH;
			case "FLOWERS":
				return EPickupType.FLOWERS;
			case "FRYING_PAN":
				return EPickupType.FRYING_PAN;
			case "HAMMER":
				return EPickupType.HAMMER;
			case "MALLET":
				return EPickupType.MALLET;
			case "UMBRELLA":
				return EPickupType.UMBRELLA;
			case "SWORD_KITANA":
				return EPickupType.SWORD_KITANA;
			case "TRIDENT":
				return EPickupType.TRIDENT;
			case "WALKIE_TALKIE":
				return EPickupType.WALKIE_TALKIE;
			case "WRENCH":
				return EPickupType.WRENCH;
			case "SHOOTER":
				return EPickupType.SHOOTER;
			case "SWORD_BROAD":
				return EPickupType.SWORD_BROAD;
			case "HANDGUN":
				return EPickupType.HANDGUN;
			case "BOW":
				return EPickupType.BOW;
			case "FREEZEGUN":
				return EPickupType.FREEZEGUN;
			case "AXE":
				return EPickupType.AXE;
			case "SPEAR":
				return EPickupType.SPEAR;
			case "STAFF":
				return EPickupType.STAFF;
			case "HAMMER_THOR":
				return EPickupType.HAMMER_THOR;
			default:
				return EPickupType.NUM_PICKUPS;
		}
	}

	/// <summary>
	/// The returned name is handed to Resources.Load; a type without a case gives
	/// GlobalDefines._cInvalidString.
	/// </summary>
	private static string GetPrefabNameFromType(EPickupType type)
	{
		switch(type)
		{
			case EPickupType.SPECIAL_BAR_BLUE:
				return "SpecialBarBlue";
			case EPickupType.SPECIAL_BAR_GREEN:
				return "SpecialBarGreen";
			case EPickupType.SPECIAL_BAR_RED:
				return "SpecialBarRed";
			case EPickupType.SPECIAL_BAR_YELLOW:
				return "SpecialBarYellow";
			case EPickupType.SPECIAL_BAR_ORANGE:
				return "SpecialBarOrange";
			case EPickupType.SPECIAL_BAR_PURPLE:
				return "SpecialBarPurple";
			case EPickupType.SPECIAL_BAR_WHITE:
				return "SpecialBarWhite";
			case EPickupType.DRUMSTICK:
				return "PickUp_Drumstick";
			case EPickupType.FISH:
				return "PickUp_Fish";
			case EPickupType.FLOWERS:
				return "PickUp_Flowers";
			case EPickupType.FRYING_PAN:
				return "PickUp_FryingPan";
			case EPickupType.HAMMER:
				return "PickUp_Hammer";
			case EPickupType.MALLET:
				return "PickUp_Mallet";
			case EPickupType.UMBRELLA:
				return "PickUp_Umbrella";
			case EPickupType.SWORD_KITANA:
				return "PickUp_Sword_Kitana";
			case EPickupType.TRIDENT:
				return "PickUp_Trident";
			case EPickupType.WALKIE_TALKIE:
				return "PickUp_WalkyTalky";
			case EPickupType.WRENCH:
				return "PickUp_Wrench";
			case EPickupType.SHOOTER:
				return "PickUp_Shooter";
			case EPickupType.SWORD_BROAD:
				return "PickUp_Sword_Broad";
			case EPickupType.HANDGUN:
				return "PickUp_Handgun";
			case EPickupType.BOW:
				return "PickUp_Bow";
			case EPickupType.FREEZEGUN:
				return "PickUp_Freezegun";
			case EPickupType.AXE:
				return "PickUp_Axe";
			case EPickupType.SPEAR:
				return "PickUp_Spear";
			case EPickupType.STAFF:
				return "PickUp_Staff";
			case EPickupType.HAMMER_THOR:
				return "PickUp_HammerThor";
			default:
				return GlobalDefines._cInvalidString;
		}
	}

	~PoolPickUp()
	{
		_pickUps = null;
		
		GameObject.Destroy(_pickUpPoolObj);
	}

	/// <summary>
	/// Fills the pool ahead of time: each new instance is at once handed back through its own
	/// ReturnActor, so it starts out idle.
	/// </summary>
	public void PreMakeInstance(EPickupType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL)
	{
		if(type >= EPickupType.NUM_PICKUPS)
		{
			return;
		}

		for(int i = 0; i < numToMake; i++)
		{
			CreateInstanceFromData(type);

			if(_tempData != null
			&& _tempData._pickUpObj != null
			&& _tempData._pickUpScript != null)
			{
				_tempData._pickUpScript.ReturnActor();
			}

			_tempData = null;
		}
	}

	/// <summary>
	/// Reuses an idle entry when there is one and otherwise instantiates; pickUpScript stays null
	/// if the type is out of range or creation failed.
	/// </summary>
	public void GetInstance(EPickupType type, out ActorPickUp pickUpScript)
	{
		pickUpScript = null;

		if(type >= EPickupType.NUM_PICKUPS)
		{
			return;
		}

		if(FindExistingInstance(type) == false)
		{
			CreateInstanceFromData(type);
		}

		if(_tempData != null)
		{
			pickUpScript = _tempData._pickUpScript;

			// A failed prefab load can leave _tempData set with no script, so the script is
			// checked before use.
			if(pickUpScript != null)
			{
				pickUpScript._type = type;
				_tempData.StartUse();

				// With 100 special ids already tracked, the 101st request first returns the oldest
				// one (index 0) found by id, before the new id is appended.
				if(IsPickUpTypeSpecial(type)
				&& _activeSpecialPickups.Count >= PoolPickUp.NUM_MAX_PICKUPS)
				{
					ActorPickUp firstActorPickUp = null;

					ActorPickUp.FindActorPickUp(_activeSpecialPickups[0], ref firstActorPickUp);

					if(firstActorPickUp != null)
					{
						firstActorPickUp.ReturnActor();
					}
				}

				if(IsPickUpTypeSpecial(type)) _activeSpecialPickups.Add(pickUpScript._pIdActorPickUp); 
			}
		}

		_tempData = null;
	}

	/// <summary>
	/// Returns a pickup to the pool by actor id, or adopts an actor that the pool never made.
	/// </summary>
	public void FreeInstance(EPickupType type, int idPickUp)
	{
		// The dictionary holds one list per valid type, so an int value at or past its count has
		// no list.
		if(_pickUps.Count <= (int)type)
		{
			return;
		}

		bool matchingEntryFound = false;

		_tempList = _pickUps[type];

		foreach(PickUpData data in _tempList)
		{
			if(data == null)
			{
				continue;
			}

			if(data._pickUpScript == null)
			{
				continue;
			}

			if(data._pickUpObj == null)
			{
				continue;
			}

			// The loop does not stop at a match, so every entry carrying this id is stopped and
			// re-parented under the holder.
			if(idPickUp == data._pickUpScript._pIdActorPickUp)
			{
				data.StopUse();

				if(_pickUpPoolObj != null)
				{
					data._pickUpObj.transform.parent = _pickUpPoolObj.transform; 
				}
				
				data._pickUpObj.transform.localPosition = Vector3.zero;

				matchingEntryFound = true;
			}
		}

		// No pooled entry had this id: the live ActorPickUp with that id, if one exists, is
		// wrapped in a new entry, deactivated and kept under the holder for later reuse.
		if(matchingEntryFound == false)
		{
			_tempData = new PickUpData();

			if(ActorPickUp.FindActorPickUp(idPickUp, ref _tempData._pickUpScript))
			{
				_tempData._pickUpObj = _tempData._pickUpScript.gameObject;

				_pickUps[type].Add(_tempData);
				GameObject.DontDestroyOnLoad(_tempData._pickUpObj);

				_tempData.StopUse();

				_tempData._pickUpObj.SetActive(false);
				
				_tempData._pickUpObj.transform.parent = _pickUpPoolObj.transform; 
				
				_tempData._pickUpObj.transform.localPosition = Vector3.zero;

				_tempData = null;
			}
		}
		else if(IsPickUpTypeSpecial(type)
		&&     _activeSpecialPickups.Contains(idPickUp) == true)
		{
			// Only a pickup that was already in the pool is dropped from the special-bar tracking
			// list here.
			_activeSpecialPickups.Remove(idPickUp);
		}

		_tempList = null;
	}

	/// <summary>
	/// Destroys every pooled object, whether in use or idle, and empties the lists while keeping
	/// one list per type, so the pool can be filled again.
	/// </summary>
	public void ClearPool()
	{
		foreach(KeyValuePair<EPickupType, List<PickUpData>> item in _pickUps)
		{
			if(item.Value == null)
			{
				continue;
			}

			foreach(PickUpData data in item.Value)
			{
				if(data == null)
				{
					continue;
				}

				if(data._pickUpObj != null)
				{
					GameObject.Destroy(data._pickUpObj);
				}
				data.ResetAll();
			}

			item.Value.Clear();
		}

		_activeSpecialPickups.Clear();
	}

	#region private functions
	/// <summary>
	/// Picks the first entry that is not in use and still has both its object and script; the
	/// result is left in _tempData.
	/// </summary>
	private bool FindExistingInstance(EPickupType pickup)
	{
		_tempList = _pickUps[pickup];

		foreach(PickUpData data in _tempList)
		{
			if(data == null)
			{
				continue;
			}

			if(data.IsInUse())
			{
				continue;
			}

			if(data._pickUpObj != null
			&& data._pickUpScript != null)
			{
				_tempData = data;

				return true;
			}
		}

		_tempList = null;

		return false;
	}

	/// <summary>
	/// On success the new entry is added to the type's list, kept across scene loads and left
	/// inactive by StopUse, ready for GetInstance to start it.
	/// </summary>
	private void CreateInstanceFromData(EPickupType type, bool logCreation = false)
	{
		if(logCreation == true)
		{
			Debug.LogWarning("PICKUP POOL - creating pickup during gameplay: " + type.ToString() + "  - " + type);
		}

		_tempData = new PickUpData();

		_tempData._pickUpObj = GameObject.Instantiate(Resources.Load(GetPrefabNameFromType(type))) as GameObject;

		if(_tempData._pickUpObj != null)
		{
			_tempData._pickUpScript = _tempData._pickUpObj.GetComponent<ActorPickUp>();

			// A prefab without an ActorPickUp is destroyed and _tempData cleared, so nothing is
			// pooled for it.
			if(_tempData._pickUpScript == null)
			{
				Debug.LogWarning("PoolPickUp::CreateInstanceFromData - SETUP ISSUE this pickup prefab does not have a pickup script component, it needs one.... Type: " + type.ToString());

				GameObject.Destroy(_tempData._pickUpObj);

				_tempData = null;
			}
			else
			{
				_pickUps[type].Add(_tempData);
				GameObject.DontDestroyOnLoad(_tempData._pickUpObj);

				_tempData.StopUse();
			}
		}
		else
		{
			Debug.LogWarning("PoolPickUp::CreateInstanceFromData - could not create the pickup from Prefab. Prefab Name: " + GetPrefabNameFromType(type));
		}
	}

	/// <summary>
	/// Only the seven SPECIAL_BAR colours count as special and are subject to the NUM_MAX_PICKUPS
	/// limit.
	/// </summary>
	private bool IsPickUpTypeSpecial(EPickupType type)
	{
		switch(type)
		{
			case EPickupType.SPECIAL_BAR_BLUE:
			case EPickupType.SPECIAL_BAR_GREEN:
			case EPickupType.SPECIAL_BAR_RED:
			case EPickupType.SPECIAL_BAR_YELLOW:
			case EPickupType.SPECIAL_BAR_ORANGE:
			case EPickupType.SPECIAL_BAR_PURPLE:
			case EPickupType.SPECIAL_BAR_WHITE:
			{
				return true;
			}
		}

		return false;
	}
	#endregion

	#region pickup data class
	/// <summary>
	/// Pairs a pooled pickup object with its ActorPickUp script; _inUse is the flag
	/// FindExistingInstance checks to decide whether the entry can be reused.
	/// </summary>
	internal class PickUpData
	{
		internal ActorPickUp	_pickUpScript;
		internal GameObject		_pickUpObj;

		private bool			_inUse;

		#region constructors
		public PickUpData()
		{
		}
		#endregion

		#region deconstructors
		~PickUpData()
		{
			ResetAll();
		}
		#endregion

		internal void ResetAll()
		{
			_inUse				= false;
			_pickUpScript		= null;
			_pickUpObj			= null;
		}

		/// <summary>
		/// Detaching from the holder puts the object at scene root before Initialise runs.
		/// </summary>
		internal void StartUse()
		{
			_inUse = true;

			if(_pickUpObj != null)
			{
				_pickUpObj.transform.parent = null;
			}

			if(_pickUpScript != null)
			{
				_pickUpScript.Initialise();
			}
		}

		/// <summary>
		/// Deactivates and detaches the object; FreeInstance then re-parents it under the holder
		/// and zeroes its local position.
		/// </summary>
		internal void StopUse()
		{
			_inUse = false;

			if(_pickUpObj != null)
			{
				_pickUpObj.SetActive(false);
				_pickUpObj.transform.parent = null;
			}

			if(_pickUpScript != null)
			{
				_pickUpScript.ClearExcludedCollectors();
			}
		}

		internal bool IsInUse()
		{
			return _inUse;
		}
	}
	#endregion
}
