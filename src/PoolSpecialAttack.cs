/*
 * Keeps a reusable pool of special attack objects, one list per attack type, so each prefab loaded
 * from Resources is instantiated once and handed out again instead of rebuilt. Callers reach the
 * single instance through _pInstance, may warm the pool with PreMakeInstance, take an object with
 * GetInstance and give it back with FreeInstance using the script's id; ClearPool destroys the
 * pooled objects. The private find and create steps pass their pick to the public methods through
 * the shared _tempData field, which those methods then clear. Free objects sit inactive under a
 * holder object that survives scene loads, and taken ones are detached from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolSpecialAttack
{
	/// <summary>
	/// Name of the holder GameObject that parents free pool entries.
	/// </summary>
	private static readonly string NAME_SPECIALATTACK_POOL_HOLDER = "xxxUnusedSpecialAttacks";
	/// <summary>
	/// Count PreMakeInstance creates when no count is given.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 1;

	private static PoolSpecialAttack _instance;
	/// <summary>
	/// Scratch slot: FindExistingInstance or CreateInstanceFromData store the chosen entry here for
	/// the calling public method to read, and those callers set it back to null.
	/// </summary>
	private SpecialAttackData _tempData;
	private GameObject _specialAttackPoolObj;
	/// <summary>
	/// Scratch reference to the list of the type being searched.
	/// </summary>
	private List<SpecialAttackData> _tempList;
	/// <summary>
	/// One list per attack type, filled in the constructor for each value below NUM_SPECIALATTACKS,
	/// so lookups with an in-range type always find a list.
	/// </summary>
	private Dictionary<GameDefines.ESpecialAttackType, List<SpecialAttackData>> _specialAttacks;



	/// <summary>
	/// Pairs a pooled GameObject with its ActorSpecialAttack component and records whether a caller
	/// currently holds it.
	/// </summary>
	internal class SpecialAttackData
	{
		private bool _inUse;
		internal ActorSpecialAttack _specialAttackScript;
		internal GameObject _specialAttackObj;


		public SpecialAttackData() { }
		/// <summary>
		/// Only drops references; the GameObject itself is not destroyed here.
		/// </summary>
		~SpecialAttackData() { this.ResetAll(); }


		internal void ResetAll()
		{
			this._inUse = false;
			this._specialAttackScript = null;
			this._specialAttackObj = null;
		}

		/// <summary>
		/// Marks the entry taken, detaches it from the pool holder so the caller can place it, then
		/// runs the script's Initialise. Active state is not changed here.
		/// </summary>
		internal void StartUse()
		{
			this._inUse = true;

			if (this._specialAttackObj != null) {
				this._specialAttackObj.transform.parent = null;
			}
			if (this._specialAttackScript != null) {
				this._specialAttackScript.Initialise ();
			}
		}

		/// <summary>
		/// Marks the entry free, deactivates and detaches the object and resets the script;
		/// FreeInstance reparents it under the holder afterwards.
		/// </summary>
		internal void StopUse()
		{
			this._inUse = false;

			if (this._specialAttackObj != null) {
				this._specialAttackObj.SetActive(false);
				this._specialAttackObj.transform.parent = null;
			}
			if (this._specialAttackScript != null) {
				this._specialAttackScript.Reset ();
			}
		}
		internal bool IsInUse()
		{
			return this._inUse;
		}
	}



	/// <summary>
	/// Private so the one instance comes from _pInstance. Builds an empty list for each type from
	/// DEV up to, not including, NUM_SPECIALATTACKS, then creates the holder marked
	/// DontDestroyOnLoad so entries parented to it survive scene changes.
	/// </summary>
	private PoolSpecialAttack()
	{
		this._specialAttacks = new Dictionary<GameDefines.ESpecialAttackType, List<SpecialAttackData>>((int)GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS);
		for (GameDefines.ESpecialAttackType type = GameDefines.ESpecialAttackType.DEV; type < GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS; type++) {
			List<SpecialAttackData> newList = new List<SpecialAttackData>();
			this._specialAttacks.Add(type, newList);
		}


		this._specialAttackPoolObj = new GameObject(PoolSpecialAttack.NAME_SPECIALATTACK_POOL_HOLDER);
		Object.DontDestroyOnLoad (this._specialAttackPoolObj);
	}

	/// <summary>
	/// Creates the pool on first access and returns that same instance on every later access.
	/// </summary>
	public static PoolSpecialAttack _pInstance
	{
		get
		{
			if (PoolSpecialAttack._instance == null) {
				PoolSpecialAttack._instance = new PoolSpecialAttack ();
			}
			return PoolSpecialAttack._instance;
		}
	}

	/// <summary>
	/// Maps a type name to its enum value by exact, case-sensitive match; any other string, e.g.
	/// "missile_bomb" or null, yields NUM_SPECIALATTACKS, which PreMakeInstance and GetInstance
	/// reject.
	/// </summary>
	public static GameDefines.ESpecialAttackType GetTypeFromString( string type )
	{
		switch( type ) {
		case "DEV":
			return GameDefines.ESpecialAttackType.DEV;
		case "MISSILE_BLUERED":
			return GameDefines.ESpecialAttackType.MISSILE_BLUERED;
		case "MISSILE_BLACKBLUE":
			return GameDefines.ESpecialAttackType.MISSILE_BLACKBLUE;
		case "MISSILE_REDBROWN":
			return GameDefines.ESpecialAttackType.MISSILE_REDBROWN;
		case "MISSILE_PURPLEBEIGE":
			return GameDefines.ESpecialAttackType.MISSILE_PURPLEBEIGE;
		case "LIGHTNING_BLUE":
			return GameDefines.ESpecialAttackType.LIGHTNING_BLUE;
		case "LIGHTNING_RED":
			return GameDefines.ESpecialAttackType.LIGHTNING_RED;
		case "BOOMER_SHIELD":
			return GameDefines.ESpecialAttackType.BOOMER_SHIELD;
		case "BOOMER_BATERANG":
			return GameDefines.ESpecialAttackType.BOOMER_BATERANG;
		case "BOOMER_DASH_BLUEWHITE":
			return GameDefines.ESpecialAttackType.BOOMER_DASH_BLUEWHITE;
		case "BOOMER_DASH_GREENPURPLE":
			return GameDefines.ESpecialAttackType.BOOMER_DASH_GREENPURPLE;
		case "BOOMER_DASH_REDYELLOW":
			return GameDefines.ESpecialAttackType.BOOMER_DASH_REDYELLOW;
		case "BOOMER_DASH_REDWHITEBLUE":
			return GameDefines.ESpecialAttackType.BOOMER_DASH_REDWHITEBLUE;

		case "MISSILE_ARROWS":
			return GameDefines.ESpecialAttackType.MISSILE_ARROWS;
		case "MISSILE_RED_ENERGY":
			return GameDefines.ESpecialAttackType.MISSILE_RED_ENERGY;
		case "MISSILE_GREEN_ENERGY":
			return GameDefines.ESpecialAttackType.MISSILE_GREEN_ENERGY;
		case "MISSILE_YELLOW_ENERGY":
			return GameDefines.ESpecialAttackType.MISSILE_YELLOW_ENERGY;
		case "MISSILE_ICICLES":
			return GameDefines.ESpecialAttackType.MISSILE_ICICLES;
		case "MISSILE_BOMB":
			return GameDefines.ESpecialAttackType.MISSILE_BOMB;
		case "MISSILE_WATER":
			return GameDefines.ESpecialAttackType.MISSILE_WATER;
		case "LASER_MASSIVE_COLUMN_RED":
			return GameDefines.ESpecialAttackType.LASER_MASSIVE_COLUMN_RED;
		case "LASER_SINGLE_FAST_RED":
			return GameDefines.ESpecialAttackType.LASER_SINGLE_FAST_RED;
		case "LASER_SINGLE_FAST_YELLOW":
			return GameDefines.ESpecialAttackType.LASER_SINGLE_FAST_YELLOW;
		case "LASER_DOUBLE_RED":
			return GameDefines.ESpecialAttackType.LASER_DOUBLE_RED;
		case "LASER_DOUBLE_YELLOW":
			return GameDefines.ESpecialAttackType.LASER_DOUBLE_YELLOW;
		case "GROUND_SMASH_HULK":
			return GameDefines.ESpecialAttackType.GROUND_SMASH_HULK;
		case "GROUND_SMASH_GRODD":
			return GameDefines.ESpecialAttackType.GROUND_SMASH_GRODD;
		case "BOOMER_GREEN_ENERGY":
			return GameDefines.ESpecialAttackType.BOOMER_GREEN_ENERGY;

		default:
			return GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS;
		}
	}
	/// <summary>
	/// Gives the Resources path of each type's prefab; names do not always mirror the enum, e.g.
	/// MISSILE_RED_ENERGY loads SpecialAttack_Missile_MagicMass. Unlisted values return the shared
	/// invalid string.
	/// </summary>
	private static string GetPrefabNameFromType( GameDefines.ESpecialAttackType type )
	{
		switch( type ) {
		case GameDefines.ESpecialAttackType.DEV:
			return "SpecialAttack_Dev";
		case GameDefines.ESpecialAttackType.MISSILE_BLUERED:
			return "SpecialAttack_Missile_BlueRed";
		case GameDefines.ESpecialAttackType.MISSILE_BLACKBLUE:
			return "SpecialAttack_Missile_BlackBlue";
		case GameDefines.ESpecialAttackType.MISSILE_REDBROWN:
			return "SpecialAttack_Missile_RedBrown";
		case GameDefines.ESpecialAttackType.MISSILE_PURPLEBEIGE:
			return "SpecialAttack_Missile_PurpleBeige";
		case GameDefines.ESpecialAttackType.LIGHTNING_BLUE:
			return "SpecialAttack_Lightning_Blue";
		case GameDefines.ESpecialAttackType.LIGHTNING_RED:
			return "SpecialAttack_Lightning_Red";
		case GameDefines.ESpecialAttackType.BOOMER_SHIELD:
			return "SpecialAttack_Boomer_Shield";
		case GameDefines.ESpecialAttackType.BOOMER_BATERANG:
			return "SpecialAttack_Boomer_Baterang";
		case GameDefines.ESpecialAttackType.BOOMER_DASH_BLUEWHITE:
			return "SpecialAttack_Boomer_DashBlueWhite";
		case GameDefines.ESpecialAttackType.BOOMER_DASH_GREENPURPLE:
			return "SpecialAttack_Boomer_DashGreenPurple";
		case GameDefines.ESpecialAttackType.BOOMER_DASH_REDYELLOW:
			return "SpecialAttack_Boomer_DashRedYellow";
		case GameDefines.ESpecialAttackType.BOOMER_DASH_REDWHITEBLUE:
			return "SpecialAttack_Boomer_DashRedWhiteBlue";

		case GameDefines.ESpecialAttackType.MISSILE_ARROWS:
			return "SpecialAttack_Missile_Arrows";
		case GameDefines.ESpecialAttackType.MISSILE_RED_ENERGY:
			return "SpecialAttack_Missile_MagicMass";
		case GameDefines.ESpecialAttackType.MISSILE_GREEN_ENERGY:
			return "SpecialAttack_Missile_GreenEnergy";
		case GameDefines.ESpecialAttackType.MISSILE_YELLOW_ENERGY:
			return "SpecialAttack_Missile_YellowEnergy";
		case GameDefines.ESpecialAttackType.MISSILE_ICICLES:
			return "SpecialAttack_Missile_Icicle";
		case GameDefines.ESpecialAttackType.MISSILE_BOMB:
			return "SpecialAttack_Missile_Bomb";
		case GameDefines.ESpecialAttackType.MISSILE_WATER:
			return "SpecialAttack_Missile_Water";
		case GameDefines.ESpecialAttackType.LASER_MASSIVE_COLUMN_RED:
			return "SpecialAttack_Laser_Massive_Column_Red";
		case GameDefines.ESpecialAttackType.LASER_SINGLE_FAST_RED:
			return "SpecialAttack_Laser_Fast_Red";
		case GameDefines.ESpecialAttackType.LASER_SINGLE_FAST_YELLOW:
			return "SpecialAttack_Laser_Fast_Yellow";
		case GameDefines.ESpecialAttackType.LASER_DOUBLE_RED:
			return "SpecialAttack_Laser_Double_Red";
		case GameDefines.ESpecialAttackType.LASER_DOUBLE_YELLOW:
			return "SpecialAttack_Laser_Double_Yellow";
		case GameDefines.ESpecialAttackType.GROUND_SMASH_HULK:
			return "SpecialAttack_AnimBomb_Hulk";
		case GameDefines.ESpecialAttackType.GROUND_SMASH_GRODD:
			return "SpecialAttack_AnimBomb_Grodd";
		case GameDefines.ESpecialAttackType.BOOMER_GREEN_ENERGY:
			return "SpecialAttack_Boomer_GreenEnergy";

		default:
			return GameDefines.GlobalDefines._cInvalidString;
		}
	}

	/// <summary>
	/// Drops the list table and destroys the holder object when the pool is collected.
	/// </summary>
	~PoolSpecialAttack()
	{
		this._specialAttacks = null;

		Object.Destroy (this._specialAttackPoolObj);
	}

	/// <summary>
	/// Warms the pool: each pass creates one entry, already stored and stopped by
	/// CreateInstanceFromData, lets its script pre-make effects, then calls ReturnActor. With the
	/// default this makes one entry per call; a count of zero or less makes none.
	/// </summary>
	public void PreMakeInstance( GameDefines.ESpecialAttackType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL )
	{
		if (type >= GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS) {
			return;
		}

		for (int i = 0; i < numToMake; ++i) {
			this.CreateInstanceFromData (type);

			// Skips passes where creation failed and _tempData is null.
			if (this._tempData != null 
					&& this._tempData._specialAttackObj != null && this._tempData._specialAttackScript != null) {
				this._tempData._specialAttackScript.PremakeInstanceEffects();
				this._tempData._specialAttackScript.ReturnActor();
			}

			this._tempData = null;
		}
	}
	/// <summary>
	/// Hands out a free entry of the type, creating one only when none is free. On success the
	/// script's _type is set and StartUse detaches and initialises it; if the type is out of range
	/// or creation fails, the out value stays null, so callers must check it.
	/// </summary>
	public void GetInstance( GameDefines.ESpecialAttackType type, out ActorSpecialAttack specialAttackScript )
	{
		specialAttackScript = null;
		if (type >= GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS) {
			return;
		}

		// FindExistingInstance fills _tempData on success; otherwise CreateInstanceFromData fills
		// it, or leaves it null on failure.
		if (!this.FindExistingInstance (type)) {
			this.CreateInstanceFromData (type);
		}

		if (this._tempData != null) {
			specialAttackScript = this._tempData._specialAttackScript;
			specialAttackScript._type = type;
			this._tempData.StartUse ();
		}

		this._tempData = null;
	}
	/// <summary>
	/// Finds the entry whose script id equals idSpecialAttack, stops it and parents it to the
	/// holder at local origin. Only the first match is handled; an id with no match changes
	/// nothing.
	/// </summary>
	public void FreeInstance( GameDefines.ESpecialAttackType type, int idSpecialAttack )
	{
		// Guards the dictionary lookup by ignoring a type whose number is at or past the number of
		// lists.
		if (this._specialAttacks.Count <= (int)type) {
			return;
		}


		this._tempList = this._specialAttacks[type];
		foreach (SpecialAttackData specialAttack in this._tempList) {
			if (specialAttack == null) {
				continue;
			}
			if (specialAttack._specialAttackScript == null) {
				continue;
			}
			if (specialAttack._specialAttackObj == null) {
				continue;
			}

			if (idSpecialAttack == specialAttack._specialAttackScript._pIdActorSpecialAttack) {
				specialAttack.StopUse();

				if (this._specialAttackPoolObj != null) {
					specialAttack._specialAttackObj.transform.parent = this._specialAttackPoolObj.transform;
				}
				// Zeroes position relative to the holder, or in world space when there is no
				// holder, since StopUse left the object unparented.
				specialAttack._specialAttackObj.transform.localPosition = Vector3.zero;

				return;
			}
		}
		this._tempList = null;
	}

	/// <summary>
	/// Destroys the GameObject of each entry, including ones callers still hold, clears each
	/// entry's references and empties the lists. The lists and the holder remain, so the pool can
	/// refill later.
	/// </summary>
	public void ClearPool()
	{
		foreach (KeyValuePair<GameDefines.ESpecialAttackType, List<SpecialAttackData>> list in this._specialAttacks) {
			if (list.Value == null) {
				continue;
			}
			
			foreach (SpecialAttackData specialAttack in list.Value) {
				if (specialAttack == null) {
					continue;
				}
				
				if (specialAttack._specialAttackObj != null) {
					Object.Destroy( specialAttack._specialAttackObj );
				}
				specialAttack.ResetAll();
			}
			list.Value.Clear();
		}
	}

	/// <summary>
	/// Picks the first free entry, in list order, that has both object and script, and stores it in
	/// _tempData; returns false and leaves _tempData unset when none qualifies.
	/// </summary>
	private bool FindExistingInstance( GameDefines.ESpecialAttackType specialAttack )
	{
		this._tempList = this._specialAttacks[specialAttack];
		foreach (SpecialAttackData specialAttackObj in this._tempList) {
			if (specialAttackObj == null) {
				continue;
			}
			if (specialAttackObj.IsInUse()) {
				continue;
			}
			if (specialAttackObj._specialAttackObj != null && specialAttackObj._specialAttackScript != null) {
				this._tempData = specialAttackObj;
				return true;
			}
		}
		this._tempList = null;

		return false;
	}
	/// <summary>
	/// Loads the type's prefab from Resources, instantiates it and requires an ActorSpecialAttack
	/// component. A copy without one is destroyed and _tempData becomes null; otherwise the entry
	/// is added to the type's list, marked DontDestroyOnLoad and stopped, so it starts free and
	/// inactive. The result is left in _tempData for the caller.
	/// </summary>
	private void CreateInstanceFromData( GameDefines.ESpecialAttackType type, bool logCreation = false )
	{
		if (logCreation) {
			Debug.LogWarning ("SPECIALATTACK POOL - creating specialAttack during gameplay: " + type.ToString () + "  - " + type);
		}


		this._tempData = new SpecialAttackData ();
		this._tempData._specialAttackObj = ( GameObject )GameObject.Instantiate( Resources.Load(  PoolSpecialAttack.GetPrefabNameFromType(type) ) );
		if (this._tempData._specialAttackObj != null) {
			this._tempData._specialAttackScript = this._tempData._specialAttackObj.GetComponent<ActorSpecialAttack>();
			if (this._tempData._specialAttackScript == null) {
				Debug.LogWarning ("PoolSpecialAttack::CreateInstanceFromData - SETUP ISSUE this specialAttack prefab does not have a specialAttack script component, it needs one.... Type: " + type.ToString ());

				Object.Destroy (this._tempData._specialAttackObj);
				this._tempData = null;
			}
			else {
				this._specialAttacks[type].Add( this._tempData );
				Object.DontDestroyOnLoad (this._tempData._specialAttackObj);
				
				// Leaves the new entry free; GetInstance then calls StartUse on it.
				this._tempData.StopUse ();
			}
		}
		else {
			Debug.LogWarning("PoolSpecialAttack::CreateInstanceFromData - could not create the specialAttack from Prefab. Prefab Name: " + PoolSpecialAttack.GetPrefabNameFromType(type));
		}

	}
}
