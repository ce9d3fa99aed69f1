/*
 * Pools weapon objects the same way as the special attack pool: a list per weapon type, prefabs
 * from Resources instantiated once, taken with GetInstance, returned by id with FreeInstance and
 * destroyed by ClearPool. The private find and create steps report their pick through the shared
 * _tempData field, which the public methods clear. Free weapons sit inactive under a holder object
 * that survives scene loads. Stopping a weapon does not reset its script, and warming makes two
 * per type by default.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolWeapon
{
	/// <summary>
	/// Name of the holder GameObject that parents free weapons.
	/// </summary>
	private static readonly string NAME_WEAPON_POOL_HOLDER = "xxxUnusedWeapons";
	/// <summary>
	/// Count PreMakeInstance creates when no count is given.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 2;

	private static PoolWeapon _instance;
	/// <summary>
	/// Scratch slot the private helpers fill for the calling public method, which clears it
	/// afterwards.
	/// </summary>
	private WeaponData _tempData;
	private GameObject _weaponPoolObj;
	private List<WeaponData> _tempList;
	/// <summary>
	/// One list per weapon type, filled in the constructor for each value from DRUMSTICK below
	/// NUM_WEAPONS.
	/// </summary>
	private Dictionary<GameDefines.EWeaponType, List<WeaponData>> _weapons;



	/// <summary>
	/// Pairs a pooled weapon GameObject with its ActorWeapon component and an in-use flag.
	/// </summary>
	internal class WeaponData
	{
		private bool _inUse;
		internal ActorWeapon _weaponScript;
		internal GameObject _weaponObj;


		public WeaponData() { }
		~WeaponData() { this.ResetAll(); }


		internal void ResetAll()
		{
			this._inUse = false;
			this._weaponScript = null;
			this._weaponObj = null;
		}

		/// <summary>
		/// Marks the entry taken, detaches it from the holder and runs the script's Initialise;
		/// active state is not changed here.
		/// </summary>
		internal void StartUse()
		{
			this._inUse = true;

			if (this._weaponObj != null) {
				this._weaponObj.transform.parent = null;
			}
			if (this._weaponScript != null) {
				this._weaponScript.Initialise ();
			}
		}

		/// <summary>
		/// Marks the entry free, deactivates and detaches the object; the script is left as it is.
		/// </summary>
		internal void StopUse()
		{
			this._inUse = false;

			if (this._weaponObj != null) {
				this._weaponObj.SetActive(false);
				this._weaponObj.transform.parent = null;
			}
		}
		internal bool IsInUse()
		{
			return this._inUse;
		}
	}



	/// <summary>
	/// Private so the one instance comes from _pInstance; builds the empty lists and the
	/// DontDestroyOnLoad holder.
	/// </summary>
	private PoolWeapon()
	{
		this._weapons = new Dictionary<GameDefines.EWeaponType, List<WeaponData>>((int)GameDefines.EWeaponType.NUM_WEAPONS);
		for (GameDefines.EWeaponType type = GameDefines.EWeaponType.DRUMSTICK; type < GameDefines.EWeaponType.NUM_WEAPONS; type++) {
			List<WeaponData> newList = new List<WeaponData>();
			this._weapons.Add(type, newList);
		}


		this._weaponPoolObj = new GameObject(PoolWeapon.NAME_WEAPON_POOL_HOLDER);
		Object.DontDestroyOnLoad (this._weaponPoolObj);
	}

	public static PoolWeapon _pInstance
	{
		get
		{
			if (PoolWeapon._instance == null) {
				PoolWeapon._instance = new PoolWeapon ();
			}
			return PoolWeapon._instance;
		}
	}

	/// <summary>
	/// Exact, case-sensitive name match: "HAMMER_THOR" gives HAMMER_THOR, while "Hammer" gives
	/// NUM_WEAPONS, which GetInstance and PreMakeInstance reject.
	/// </summary>
	public static GameDefines.EWeaponType GetTypeFromString( string type )
	{
		switch( type ) {
		case "DRUMSTICK":
			return GameDefines.EWeaponType.DRUMSTICK;
		case "FISH":
			return GameDefines.EWeaponType.FISH;
		case "FLOWERS":
			return GameDefines.EWeaponType.FLOWERS;
		case "FRYING_PAN":
			return GameDefines.EWeaponType.FRYING_PAN;
		case "HAMMER":
			return GameDefines.EWeaponType.HAMMER;
		case "MALLET":
			return GameDefines.EWeaponType.MALLET;
		case "UMBRELLA":
			return GameDefines.EWeaponType.UMBRELLA;
		case "SWORD_KITANA":
			return GameDefines.EWeaponType.SWORD_KITANA;
		case "TRIDENT":
			return GameDefines.EWeaponType.TRIDENT;
		case "WALKIE_TALKIE":
			return GameDefines.EWeaponType.WALKIE_TALKIE;
		case "WRENCH":
			return GameDefines.EWeaponType.WRENCH;
		case "SHOOTER":
			return GameDefines.EWeaponType.SHOOTER;
		case "SWORD_BROAD":
			return GameDefines.EWeaponType.SWORD_BROAD;
		case "HANDGUN":
			return GameDefines.EWeaponType.HANDGUN;
		case "BOW":
			return GameDefines.EWeaponType.BOW;
		case "FREEZEGUN":
			return GameDefines.EWeaponType.FREEZEGUN;
		case "AXE":
			return GameDefines.EWeaponType.AXE;
		case "SPEAR":
			return GameDefines.EWeaponType.SPEAR;
		case "STAFF":
			return GameDefines.EWeaponType.STAFF;
		case "HAMMER_THOR":
			return GameDefines.EWeaponType.HAMMER_THOR;

		default:
			return GameDefines.EWeaponType.NUM_WEAPONS;
		}
	}
	/// <summary>
	/// Resources path per weapon type; names can differ from the enum, e.g. WALKIE_TALKIE loads
	/// Weapon_WalkyTalky. Unlisted values return the shared invalid string.
	/// </summary>
	private static string GetPrefabNameFromType( GameDefines.EWeaponType type )
	{
		switch( type ) {
		case GameDefines.EWeaponType.DRUMSTICK:
			return "Weapon_Drumstick";
		case GameDefines.EWeaponType.FISH:
			return "Weapon_Fish";
		case GameDefines.EWeaponType.FLOWERS:
			return "Weapon_Flowers";
		case GameDefines.EWeaponType.FRYING_PAN:
			return "Weapon_FryingPan";
		case GameDefines.EWeaponType.HAMMER:
			return "Weapon_Hammer";
		case GameDefines.EWeaponType.MALLET:
			return "Weapon_Mallet";
		case GameDefines.EWeaponType.UMBRELLA:
			return "Weapon_Umbrella";
		case GameDefines.EWeaponType.SWORD_KITANA:
			return "Weapon_Sword_Kitana";
		case GameDefines.EWeaponType.TRIDENT:
			return "Weapon_Trident";
		case GameDefines.EWeaponType.WALKIE_TALKIE:
			return "Weapon_WalkyTalky";
		case GameDefines.EWeaponType.WRENCH:
			return "Weapon_Wrench";
		case GameDefines.EWeaponType.SHOOTER:
			return "Weapon_Shooter";
		case GameDefines.EWeaponType.SWORD_BROAD:
			return "Weapon_Sword_Broad";
		case GameDefines.EWeaponType.HANDGUN:
			return "Weapon_Handgun";
		case GameDefines.EWeaponType.BOW:
			return "Weapon_Bow";
		case GameDefines.EWeaponType.FREEZEGUN:
			return "Weapon_Freezegun";
		case GameDefines.EWeaponType.AXE:
			return "Weapon_Axe";
		case GameDefines.EWeaponType.SPEAR:
			return "Weapon_Spear";
		case GameDefines.EWeaponType.STAFF:
			return "Weapon_Staff";
		case GameDefines.EWeaponType.HAMMER_THOR:
			return "Weapon_HammerThor";

		default:
			return GameDefines.GlobalDefines._cInvalidString;
		}
	}

	/// <summary>
	/// Drops the list table and destroys the holder object when the pool is collected.
	/// </summary>
	~PoolWeapon()
	{
		this._weapons = null;

		Object.Destroy (this._weaponPoolObj);
	}

	/// <summary>
	/// Creates numToMake weapons, two by default, each stored and stopped, then calls ReturnActor
	/// on its script.
	/// </summary>
	public void PreMakeInstance( GameDefines.EWeaponType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL )
	{
		if (type >= GameDefines.EWeaponType.NUM_WEAPONS) {
			return;
		}

		for (int i = 0; i < numToMake; ++i) {
			this.CreateInstanceFromData (type);

			if (this._tempData != null 
					&& this._tempData._weaponObj != null && this._tempData._weaponScript != null) {
				this._tempData._weaponScript.ReturnActor();
			}

			this._tempData = null;
		}
	}
	/// <summary>
	/// Reuses a free weapon of the type or creates one, sets the script's _type and starts it; the
	/// out value stays null for an out-of-range type or failed creation.
	/// </summary>
	public void GetInstance( GameDefines.EWeaponType type, out ActorWeapon weaponScript )
	{
		weaponScript = null;
		if (type >= GameDefines.EWeaponType.NUM_WEAPONS) {
			return;
		}

		if (!this.FindExistingInstance (type)) {
			this.CreateInstanceFromData (type);
		}

		if (this._tempData != null) {
			weaponScript = this._tempData._weaponScript;
			weaponScript._type = type;
			this._tempData.StartUse ();
		}

		this._tempData = null;
	}
	/// <summary>
	/// Stops the first weapon whose script id equals idWeapon and parents it to the holder; an id
	/// with no match changes nothing.
	/// </summary>
	public void FreeInstance( GameDefines.EWeaponType type, int idWeapon )
	{
		if (this._weapons.Count <= (int)type) {
			return;
		}


		this._tempList = this._weapons[type];
		foreach (WeaponData weapon in this._tempList) {
			if (weapon == null) {
				continue;
			}
			if (weapon._weaponScript == null) {
				continue;
			}
			if (weapon._weaponObj == null) {
				continue;
			}

			if (idWeapon == weapon._weaponScript._pIdActorWeapon) {
				weapon.StopUse();
				
				if (this._weaponPoolObj != null) {
					weapon._weaponObj.transform.parent = this._weaponPoolObj.transform;
				}
				// Position is relative to the holder when it exists, otherwise to the world.
				weapon._weaponObj.transform.localPosition = Vector3.zero;
				
				return;
			}
		}
		this._tempList = null;
	}

	/// <summary>
	/// Destroys each pooled weapon, held or free, clears the entries and empties every list while
	/// keeping the lists and holder.
	/// </summary>
	public void ClearPool()
	{
		foreach (KeyValuePair<GameDefines.EWeaponType, List<WeaponData>> list in this._weapons) {
			if (list.Value == null) {
				continue;
			}
			
			foreach (WeaponData weapon in list.Value) {
				if (weapon == null) {
					continue;
				}
				
				if (weapon._weaponObj != null) {
					Object.Destroy( weapon._weaponObj );
				}
				weapon.ResetAll();
			}
			list.Value.Clear();
		}
	}

	/// <summary>
	/// Returns the first free entry, in list order, with both object and script set, via _tempData.
	/// </summary>
	private bool FindExistingInstance( GameDefines.EWeaponType weapon )
	{
		this._tempList = this._weapons[weapon];
		foreach (WeaponData weaponObj in this._tempList) {
			if (weaponObj == null) {
				continue;
			}
			if (weaponObj.IsInUse()) {
				continue;
			}
			if (weaponObj._weaponObj != null && weaponObj._weaponScript != null) {
				this._tempData = weaponObj;
				return true;
			}
		}
		this._tempList = null;

		return false;
	}
	/// <summary>
	/// Instantiates the type's prefab; a copy lacking ActorWeapon is destroyed and _tempData
	/// becomes null, otherwise it is listed, kept across scene loads and stopped.
	/// </summary>
	private void CreateInstanceFromData( GameDefines.EWeaponType type, bool logCreation = false )
	{
		if (logCreation) {
			Debug.LogWarning ("WEAPON POOL - creating weapon during gameplay: " + type.ToString () + "  - " + type);
		}


		this._tempData = new WeaponData ();
		this._tempData._weaponObj = ( GameObject )GameObject.Instantiate( Resources.Load(  PoolWeapon.GetPrefabNameFromType(type) ) );
		if (this._tempData._weaponObj != null) {
			this._tempData._weaponScript = this._tempData._weaponObj.GetComponent<ActorWeapon>();
			if (this._tempData._weaponScript == null) {
				Debug.LogWarning( "PoolWeapon::CreateInstanceFromData - SETUP ISSUE this weapon prefab does not have a weapon script component, it needs one.... Type: " + type.ToString() );
				
				Object.Destroy( this._tempData._weaponObj );
				this._tempData = null;
			}
			else {

				this._weapons[type].Add( this._tempData );
				Object.DontDestroyOnLoad( this._tempData._weaponObj );

				// Leaves the new weapon free until GetInstance starts it.
				this._tempData.StopUse();
			}
		}
		else {
			Debug.LogWarning("PoolWeapon::CreateInstanceFromData - could not create the weapon from Prefab. Prefab Name: " + PoolWeapon.GetPrefabNameFromType(type));
		}

	}
}
