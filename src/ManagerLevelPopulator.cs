/*
 * Pre-fills object pools for a fight from a JSON resource. startInitialising loads the resource
 * into a static field, so every instance shares it and it loads once. updateInitialisation waits
 * until the positions manager exists and the fight scene is active. It then marks itself finished,
 * has ManagerFight fill the fighter-specific pools, and pre-makes pickups, weapons and
 * destructibles. These come first from the "All" section and then from a style section chosen by a
 * global flag. ShutDown clears seven pools. The instance registers as the singleton in Start and
 * clears it in OnDestroy.
 */
using UnityEngine;
using LitJson;

public class ManagerLevelPopulator : InitialisationObject {
	// Constants
	private const string JSON_FILENAME_GLOBEPOOLPOP = "DataGlobalPoolPolulation";
	
	// Data
	private static LitJson.JsonData _dataGlobalPoolPop;
	
	#region INSTANCE
	
	// Singleton functionality
	private static ManagerLevelPopulator _instance = null;
	/// <summary>
	/// Set in Start, so it is null until this object's first Start runs.
	/// </summary>
	public static ManagerLevelPopulator _pInstance{ get{ return _instance; } set{_instance = value;} }
	// End of Singleton Functionality
	
	#endregion
	
	#region BASIC FUNCTIONS
	
	private void Start () {
		_pInstance = this;
	}
	
	protected override void OnDestroy () {
		_pInstance = null;
		base.OnDestroy();
	}
	
	// Update is called once per frame
	private void Update () {
	}
	
	public override void startInitialising () {			
		// The state becomes INITIALISING even if loading fails; the fight then finishes with no
		// global pool data.
		_currentState = InitialisationState.INITIALISING;
		
		// Get the global population data
		if(_dataGlobalPoolPop == null) {
			// Loaded only while the static field is empty, then reused by later instances.
			TextAsset loadedText = Resources.Load(JSON_FILENAME_GLOBEPOOLPOP, typeof(TextAsset)) as TextAsset;
			if(loadedText == null) {
				return;
			}
			
			_dataGlobalPoolPop = loadedText.text.LoadJson();
			if(_dataGlobalPoolPop == null) {
				return;
			}
		}
	}
	
	/// <summary>
	/// Every pool singleton must exist when this runs.
	/// </summary>
	public void ShutDown() {
		// Clear all pools 
		PoolAreaDamage._pInstance.ClearPool();
		PoolDestructible._pInstance.ClearPool();
		PoolLaser._pInstance.ClearPool();
		PoolPickUp._pInstance.ClearPool();
		PoolProjectile._pInstance.ClearPool();
		PoolSpecialAttack._pInstance.ClearPool();
		PoolWeapon._pInstance.ClearPool();
	}
	
	#endregion

	public override InitialisationState updateInitialisation () {
		// Once finished, further calls return at once.
		if(_currentState == InitialisationState.FINISHED)
			return _currentState;
		
		// Check whether we have an exact position manager
		if(ManagerPositions._pInstance == null)
			return _currentState;
		
		// Return if we are not in the fight scene yet
		if(!ManagerFight._pInstance._pIsInFightScene)
			return _currentState;
		
		// Finished is set before population, so each pass below happens at most once.
		_currentState = InitialisationState.FINISHED;

		// Tell all the fighters to preload thier weapons and special attacks
		ManagerFight._pInstance.PopulateFighterSpecificPoolObjects();
		
		if(_dataGlobalPoolPop == null)
			return _currentState;
		
		// First pass in any marvel / DC independent stuffs
		LitJson.JsonData dummyJson = _dataGlobalPoolPop.TryGet ("All");
		if(dummyJson != null) {
			// The shared section is applied before the style-specific one, so both add instances.
			PopulateElementsFromData(ref dummyJson);
		}

		// Now pass in any visual styles stuffs
		dummyJson = _dataGlobalPoolPop.TryGet (GameDefines.GlobalDefines._pMarvel ? "Marvel" : "DC");
		if(dummyJson != null) {
			PopulateElementsFromData(ref dummyJson);
		}
		
		return _currentState;
	}
	
	/// <summary>
	/// Each section may hold "Pickups", "Weapons" and "Destructibles" arrays of entries with "Name"
	/// and "Number". An entry missing either field is skipped. Instances are made only when the
	/// resolved type is below its count value and the number is positive, e.g. Number 3 makes
	/// three.
	/// </summary>
	private void PopulateElementsFromData(ref LitJson.JsonData data) {
		// Local Data
		LitJson.JsonData dummyJson = null;
		
		// First populate from the PickUps
		LitJson.JsonData dataArray = data.TryGet("Pickups");

		if(dataArray != null) {
			for(int i = 0; i < dataArray.Count; i++) {

				if(dataArray[i] == null)
					continue;

				dummyJson = dataArray[i].TryGet("Name");
				if(dummyJson != null) {
					GameDefines.EPickupType type = PoolPickUp.GetTypeFromString((string)dummyJson);
					
					dummyJson = dataArray[i].TryGet("Number");
					if(dummyJson != null ) {
						int amount = (int)dummyJson;
						
						if( type < GameDefines.EPickupType.NUM_PICKUPS && amount > 0 ) {
							PoolPickUp._pInstance.PreMakeInstance(type, amount);
						}
					}
				}
			}
		}

		// Now populate from the Weapons
		dataArray = data.TryGet("Weapons");
		
		if(dataArray != null) {
			for(int i = 0; i < dataArray.Count; i++) {

				if(dataArray[i] == null)
					continue;

				dummyJson = dataArray[i].TryGet("Name");
				if(dummyJson != null) {
					GameDefines.EWeaponType type = PoolWeapon.GetTypeFromString((string)dummyJson);
					
					dummyJson = dataArray[i].TryGet("Number");
					if(dummyJson != null ) {
						int amount = (int)dummyJson;
						
						if( type < GameDefines.EWeaponType.NUM_WEAPONS && amount > 0 ) {
							PoolWeapon._pInstance.PreMakeInstance(type, amount);
						}
					}
				}
			}
		}
		
		
		// Now populate from the Destructibles
		dataArray = data.TryGet("Destructibles");

		if(dataArray != null) {
			for(int i = 0; i < dataArray.Count; i++) {

				if(dataArray[i] == null)
					continue;

				dummyJson = dataArray[i].TryGet("Name");
				if(dummyJson != null) {
					GameDefines.EDestructibleType type = PoolDestructible.GetTypeFromString((string)dummyJson);
					
					dummyJson = dataArray[i].TryGet("Number");
					if(dummyJson != null ) {
						int amount = (int)dummyJson;
						
						if( type < GameDefines.EDestructibleType.NUM_TYPES && amount > 0 ) {
							PoolDestructible._pInstance.PreMakeInstance(type, amount);
						}
					}
				}
			}
		}
	}
}
