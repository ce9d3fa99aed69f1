/*
 * Keeps a lazily created, shared pool of fighter objects with one list per fighter type, so
 * fighters can be reused instead of loaded each time. A request first searches the type's list for
 * a free record holding both an object and an ActorFighter. Only when none is found does it load
 * and instantiate the prefab. The private find and create steps leave their result in the shared
 * field _dummyData; the public caller reads it and then sets it back to null. Freed fighters are
 * hidden and parked under a holder object that is kept across scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolFighter
{
    #region Classes

    /// <summary>
    /// Record tying one pooled fighter object to its ActorFighter and to the id of the actor that
    /// owns it; -1 means no owner.
    /// </summary>
    internal class FighterData
    {
        internal ActorFighter _fighterScript = null;
        internal GameObject _fighterObj = null;
        internal int _ownerIdActorFighter = -1;

        private bool _inUse = false;


        public FighterData() {}


        ~FighterData()
        {
            ResetAll();
        }


        internal void ResetAll()
        {
            _inUse = false;
            _ownerIdActorFighter = -1;
            _fighterScript = null;
            _fighterObj = null;
        }


        /// <summary>
        /// Marks the record taken and shows the object at the scene root, detached from the holder
        /// it was parked under.
        /// </summary>
        internal void StartUse()
        {
            _inUse = true;

            if (_fighterObj != null)
            {
                _fighterObj.SetActive(true);

                // Disconnect
                _fighterObj.transform.parent = null;
            }
        }


        /// <summary>
        /// Puts the fighter back in a neutral state: hidden, unparented, map data reset and any
        /// weapon removed. The owner id is left as it was, so IsInUse becomes false through the
        /// flag alone.
        /// </summary>
        internal void StopUse()
        {
            _inUse = false;

            if (_fighterObj != null)
            {
                _fighterObj.SetActive(false);

                // Disconnect the Parent. When Pool is cleared, these GOs are destroyed.
                // Destroying the Parent is not enough, you still need to destroy all child objects also.
                _fighterObj.transform.parent = null;
            }
            
            if (_fighterScript != null)
            {
                if (_fighterScript._pMapData != null)
                {
                    _fighterScript._pMapData.Reset();
                }
                
                if (_fighterScript._pHasWeapon)
                {
                    _fighterScript.RemoveWeapon();
                }
            }
        }


        internal bool IsInUse()
        {
            // A record counts as taken only when the flag is set and an owner id is recorded;
            // either one alone reports it free.
            return _inUse && (_ownerIdActorFighter != -1);
        }
    }

    #endregion Classes


    #region PoolFighter

    private const int NUM_FIGHTERS_INITIAL = 1;

    private static readonly string FIGHTER_POOL_OBJ_NAME = "xxxUnusedFighters";

    private static PoolFighter _instance = null;

    private GameObject _fighterPoolObj = null;

    /// <summary>
    /// Scratch record handed from FindExistingFighterOfType or CreateFighterOfTypeFromData to the
    /// public method that called them; it is reset to null after each use.
    /// </summary>
    private FighterData _dummyData = null;
    private List<FighterData> _dummyList = null;
    private Dictionary<GameDefines.EFighters, List<FighterData>> _fighters = null;


    public static PoolFighter _pInstance
    {
        get {
            if (_instance == null)
            {
                _instance = new PoolFighter();
            }

            return _instance;
        }
    }


    private PoolFighter()
    {
        // Gives every type from DEV_FIGHTER_MINIFIG up to the NUM_FIGHTERS sentinel an empty list,
        // so lookups by a valid type always find a key.
        _fighters = new Dictionary<GameDefines.EFighters, List<FighterData>>((int)GameDefines.EFighters.NUM_FIGHTERS);
        for (GameDefines.EFighters type = GameDefines.EFighters.DEV_FIGHTER_MINIFIG; type < GameDefines.EFighters.NUM_FIGHTERS; type++)
        {
            List<FighterData> fighterDataList = new List<FighterData>();

            _fighters.Add(type, fighterDataList);
        }

        _fighterPoolObj = new GameObject(FIGHTER_POOL_OBJ_NAME);
        Object.DontDestroyOnLoad(_fighterPoolObj);
    }


    ~PoolFighter()
    {
        ClearFighterPool();
        _fighters = null;
        
        GameObject.Destroy(_fighterPoolObj);
    }



    /// <summary>
    /// Warms the pool with one fighter of the type. The new record is added without StartUse, so it
    /// stays free. ReturnActor is then called on its script, and nothing is handed to the caller.
    /// </summary>
    public void PreMakeFighterOfType(GameDefines.EFighters type)
    {
        if (type >= GameDefines.EFighters.NUM_FIGHTERS)
        {
			return;
        }

        CreateFighterOfTypeFromData(type);

        if (_dummyData != null && _dummyData._fighterObj != null && _dummyData._fighterScript != null)
        {
            _dummyData._fighterScript.ReturnActor();
        }
		
		_dummyData = null;
    }


    /// <summary>
    /// Hands out a free fighter through the ref parameter, creating one with a logged warning when
    /// none is free. The owner id is copied from the fighter's own id before StartUse, so IsInUse
    /// reports the record taken. If loading or instantiating fails, fighter stays null.
    /// </summary>
    public void GetFighterOfType(GameDefines.EFighters type, ref ActorFighter fighter)
    {
        if (fighter != null)
        {
            fighter = null;
        }

        if (type >= GameDefines.EFighters.NUM_FIGHTERS)
        {
			return;
        }

		if (!FindExistingFighterOfType(type))
		{
		    // We still need one to use!
		    CreateFighterOfTypeFromData(type, true);
    	}
    	
    	if (_dummyData != null)
    	{
        	fighter = _dummyData._fighterScript;
        	
        	if (fighter != null)
        	{
        		_dummyData._ownerIdActorFighter = fighter._pIdActorFighter;
        	}
        	
        	_dummyData.StartUse();
        }

        _dummyData = null;
    }


    /// <summary>
    /// Stops the first record of the type whose owner id matches and parks it at local zero under
    /// the holder. An id that matches nothing leaves the pool unchanged.
    /// </summary>
    public void FreeFighterOfType(GameDefines.EFighters type, int ownerIdActorFighter)
    {
        if (_fighters == null)
        {
            return;
        }

        if (!_fighters.ContainsKey(type))
        {
            return;
        }

        _dummyList = _fighters[type];
        if (_dummyList == null)
        {
            return;
        }

        for (int ii = 0; ii < _dummyList.Count; ++ii)
        {
            if (_dummyList[ii] == null)
            {
                continue;
            }            

            if (_dummyList[ii]._ownerIdActorFighter == ownerIdActorFighter)
            {
            	_dummyList[ii].StopUse();
                
                if (_fighterPoolObj != null)
                {
                    _dummyList[ii]._fighterObj.transform.parent = _fighterPoolObj.transform;
                }

                _dummyList[ii]._fighterObj.transform.localPosition = Vector3.zero;

                return;
            }
        }

        _dummyList = null;
    }


    /// <summary>
    /// Adopts a fighter created outside the pool, keyed by its own type and id. If that id is
    /// already recorded for the type, the call is ignored, so registering twice adds only one
    /// record. An adopted record starts in use.
    /// </summary>
    public void RegisterWithPool(ActorFighter fighter)
    {
        if (fighter == null)
        {
            return;
        }

        if (fighter._pTypeFighter >= GameDefines.EFighters.NUM_FIGHTERS)
        {
			return;
        }

        if (_fighters == null)
        {
            return;
        }

        if (!_fighters.ContainsKey(fighter._pTypeFighter))
        {
            return;
        }

        for (int ii = 0; ii < _fighters[fighter._pTypeFighter].Count; ii++)
        {
            if (_fighters[fighter._pTypeFighter][ii] == null)
            {
                continue;
            }

            if (_fighters[fighter._pTypeFighter][ii]._ownerIdActorFighter == fighter._pIdActorFighter)
            {
                return;
            }
        }

        _dummyData = new FighterData();
        _dummyData._ownerIdActorFighter = fighter._pIdActorFighter;
        _dummyData._fighterObj = fighter.gameObject;
        _dummyData._fighterScript = fighter;

        _dummyData.StartUse();
        
        _fighters[fighter._pTypeFighter].Add(_dummyData);

        _dummyData = null;
    }


    /// <summary>
    /// Destroys every pooled fighter object, in use or free, blanks each record and empties every
    /// list. The lists stay in the dictionary, so the pool can be refilled.
    /// </summary>
    public void ClearFighterPool()
    {
        foreach (KeyValuePair<GameDefines.EFighters, List<FighterData>> keyValPair in _fighters)
        {
            if (keyValPair.Value == null)
            {
				continue;
            }
                
            foreach (FighterData data in keyValPair.Value)
            {
                if (data == null)
                {
					continue;
                }
                
                if (data._fighterObj != null)
                {
                    GameObject.Destroy(data._fighterObj);
                }
			
				data.ResetAll();
            }
            
            keyValPair.Value.Clear();
        }
    }


    /// <summary>
    /// Scans the list in order and puts the first free record with both object and script into
    /// _dummyData. An empty list, or one with only taken or broken records, returns false and
    /// leaves _dummyData untouched.
    /// </summary>
    private bool FindExistingFighterOfType(GameDefines.EFighters type)
    {
        _dummyList = _fighters[type];
        if (_dummyList == null)
        {
            return false;
        }

        if (_dummyList.Count == 0)
        {
            return false;
        }

        for (int ii = 0; ii < _dummyList.Count; ++ii)
        {
            if (_dummyList[ii] == null)
            {
                continue;
            }

            if (_dummyList[ii].IsInUse())
            {
                continue;
            }
            
            if (_dummyList[ii]._fighterObj != null && _dummyList[ii]._fighterScript != null)
            {
                _dummyData = _dummyList[ii];
                _dummyList = null;

                return true;
            }
        }

        _dummyList = null;
        return false;
    }


    /// <summary>
    /// Loads the prefab by the path listed in GameDefines.GlobalDefines._fighters, instantiates it
    /// and adds it to the list as a free record kept across scene loads. If the prefab fails to
    /// load, _dummyData is left as an empty record that is not in the list. If the instance lacks
    /// ActorFighter, the instance is destroyed and _dummyData becomes null.
    /// </summary>
    private void CreateFighterOfTypeFromData(GameDefines.EFighters type, bool logCreation = false)
    {
		if (type >= GameDefines.EFighters.NUM_FIGHTERS)
        {
			return;
        }

        if (logCreation)
        {
		    Debug.LogWarning("Fighter POOL - creating a fighter during gameplay: " + type.ToString());
		}
		
        _dummyData = new FighterData();

        Object _fighterPrefab = Resources.Load(GameDefines.GlobalDefines._fighters[(int)type]._prefabFighter);
        if (_fighterPrefab == null)
        {
            if (logCreation)
            {
                Debug.LogWarning("PoolFighter::CreateFighterOfTypeFromData - " + GameDefines.GlobalDefines._fighters[(int)type]._prefabFighter + " resource was null");
            }

            return;
        }

        _dummyData._fighterObj = Object.Instantiate(_fighterPrefab) as GameObject;
        if (_dummyData._fighterObj != null)
        {
            _dummyData._fighterScript = _dummyData._fighterObj.GetComponent<ActorFighter>();

            if (_dummyData._fighterScript == null)
            {
                if (logCreation)
                {
                    Debug.LogWarning("PoolFighter::CreateFighterOfTypeFromData - SETUP ISSUE this fighter's prefab does not have an actorFighter script component, it needs one.... Type: " + type.ToString());
                }

                Object.Destroy(_dummyData._fighterObj);
                _dummyData = null;

                return;
            }

            _fighters[type].Add(_dummyData);
            Object.DontDestroyOnLoad(_dummyData._fighterObj);
        }
        else
        {
            Debug.LogWarning("PoolFighter::CreateFighterOfTypeFromData - could not create the Fighter from prefab. Prefab Name: " + GameDefines.GlobalDefines._fighters[(int)type]._prefabFighter);
        }
    }

    #endregion PoolFighter
}
