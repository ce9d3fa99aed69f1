/*
 * Keeps a lazily created, shared pool of laser objects with one list per laser type. It also maps
 * type names to types, and types to prefab names. Lasers are made ahead in batches by
 * PreMakeInstance, handed out by GetInstance and returned by FreeInstance, which matches on the
 * laser script's own id. As in the fighter pool, the private find and create steps leave their
 * result in the shared field _tempData, which the public caller reads and then resets to null. A
 * new laser is stopped straight after creation, so it starts free and hidden, with its positions
 * reset.
 */
using UnityEngine;
using System.Collections.Generic;


public class PoolLaser
{
	/// <summary>
	/// Record tying one pooled laser object to its ActorLaser. It holds no owner id, so the flag
	/// alone decides whether it is taken.
	/// </summary>
	internal class LaserData
	{
        internal ActorLaser _laserScript = null;
        internal GameObject _laserObj = null;

		private bool _inUse = false;
		
		
		public LaserData() {}
		

		~LaserData()
		{
			ResetAll();
		}
		

		internal void ResetAll()
		{
			_inUse = false;
            _laserScript = null;
            _laserObj = null;
		}


		/// <summary>
		/// Detaches the laser from the holder and calls Initialise on its script; the object is not
		/// reactivated here.
		/// </summary>
		internal void StartUse()
		{
			_inUse = true;

            if (_laserObj != null)
            {
                // Disconnect
                _laserObj.transform.parent = null;
            }
            
            if (_laserScript != null)
            {
                _laserScript.Initialise();
            }
		}
		
		
		/// <summary>
		/// Hides and unparents the object and resets the script's start and end positions, so the
		/// next user starts from a blank laser.
		/// </summary>
		internal void StopUse()
		{
			_inUse = false;

            if (_laserObj != null)
            {
                _laserObj.SetActive(false);
                
                // Disconnect the Parent. When Pool is cleared, these GOs are destroyed.
                // Destroying the Parent is not enough, you still need to destroy all child objects also.
                _laserObj.transform.parent = null;
            }
            
            if (_laserScript != null)
            {
                _laserScript.ResetStartAndEndPositions();
            }
		}
		

		internal bool IsInUse()
		{
			return _inUse;
		}
	}
    
	
    /// <summary>
    /// Default batch size used by PreMakeInstance.
    /// </summary>
    private const int NUM_OF_EACH_TYPE_INITIAL = 10;
	private static readonly string NAME_LASER_POOL_HOLDER = "xxxUnusedLasers";
    private static PoolLaser _instance = null;
	
    /// <summary>
    /// Scratch record passed from FindExistingInstance or CreateInstanceFromData to the public
    /// caller; it is reset to null after each use.
    /// </summary>
    private LaserData _tempData = null;
    private GameObject _laserPoolObj = null;
 
    private List<LaserData> _tempList = null;

    /// <summary>
    /// One list per laser type, filled in the constructor so every type below NUM_LASERS has a key.
    /// </summary>
    private Dictionary<GameDefines.ELaserType, List<LaserData>> _lasers = null;
	
	

    public static PoolLaser _pInstance
    {
		get {
			if (_instance == null)
			{
				_instance = new PoolLaser();
			}
			
			return _instance;
		}
	}


    /// <summary>
    /// Maps an exact, case-sensitive type name to its enum value. Any other string, null included,
    /// falls to the default and returns the NUM_LASERS sentinel, which PreMakeInstance and
    /// GetInstance reject as out of range.
    /// </summary>
    public static GameDefines.ELaserType GetTypeFromString(string type)
    {
        switch (type)
        {
			case "DEV_LASR":	
			{
				return GameDefines.ELaserType.DEV_LASR;
			}
			case "DOUBLE_RED":
			{
				return GameDefines.ELaserType.DOUBLE_RED;
			}
			case "DOUBLE_RED_FAST":
			{
				return GameDefines.ELaserType.DOUBLE_RED_FAST;
			}
			case "DOUBLE_RED_LARGE":
			{
				return GameDefines.ELaserType.DOUBLE_RED_LARGE;
			}
			case "DOUBLE_RED_LARGE_FAST":
			{
				return GameDefines.ELaserType.DOUBLE_RED_LARGE_FAST;
			}
			case "DOUBLE_RED_WIDE":
			{
				return GameDefines.ELaserType.DOUBLE_RED_WIDE;
			}
			case "DOUBLE_RED_WIDE_FAST":
			{
				return GameDefines.ELaserType.DOUBLE_RED_WIDE_FAST;
			}
			case "DOUBLE_YELLOW":
			{
				return GameDefines.ELaserType.DOUBLE_YELLOW;
			}
			case "DOUBLE_YELLOW_FAST":
			{
				return GameDefines.ELaserType.DOUBLE_YELLOW_FAST;
			}
			case "SINGLE_ORANGE_WIDE":
			{
				return GameDefines.ELaserType.SINGLE_ORANGE_WIDE;
			}
			case "SINGLE_ORANGE_WIDE_FAST":
			{
				return GameDefines.ELaserType.SINGLE_ORANGE_WIDE_FAST;
			}
			case "SINGLE_RED":
			{
				return GameDefines.ELaserType.SINGLE_RED;
			}
			case "SINGLE_RED_FAST":
			{
				return GameDefines.ELaserType.SINGLE_RED_FAST;
			}
			case "SINGLE_MASSIVE_COLUMN_RED":
			{
				return GameDefines.ELaserType.SINGLE_MASSIVE_COLUMN_RED;
			}
			case "SINGLE_MASSIVE_COLUMN_RED_FAST":
			{
				return GameDefines.ELaserType.SINGLE_MASSIVE_COLUMN_RED_FAST;
			}
			case "SINGLE_SPECIAL_RED":
			{
				return GameDefines.ELaserType.SINGLE_SPECIAL_RED;
			}
			case "SINGLE_SPECIAL_YELLOW":
			{
				return GameDefines.ELaserType.SINGLE_SPECIAL_YELLOW;
			}
			case "DOUBLE_SPECIAL_RED":
			{
				return GameDefines.ELaserType.DOUBLE_SPECIAL_RED;
			}
			case "DOUBLE_SPECIAL_YELLOW":
			{
				return GameDefines.ELaserType.DOUBLE_SPECIAL_YELLOW;
			}

			default:	{	return GameDefines.ELaserType.NUM_LASERS;	}
		}
    }


    /// <summary>
    /// Most _FAST types share their base type's prefab, for example DOUBLE_RED_FAST loads
    /// Laser_Double_Red. The massive column pair is the only one with a separate prefab for each
    /// type. Unknown types return _cInvalidString.
    /// </summary>
    private static string GetPrefabNameFromType(GameDefines.ELaserType type)
    {
        switch (type)
        {
			case GameDefines.ELaserType.DEV_LASR:	
			{
				return "LaserDev";	
			}
		
			// RED DOUBLE
			case GameDefines.ELaserType.DOUBLE_RED:
			case GameDefines.ELaserType.DOUBLE_RED_FAST:
			{
				return "Laser_Double_Red";	
			}
			
			// RED DOUBLE LARGE
			case GameDefines.ELaserType.DOUBLE_RED_LARGE:
			case GameDefines.ELaserType.DOUBLE_RED_LARGE_FAST:
			{
				return "Laser_Double_Red_Large";	
			}		

			// RED DOUBLE WIDE
			case GameDefines.ELaserType.DOUBLE_RED_WIDE:
			case GameDefines.ELaserType.DOUBLE_RED_WIDE_FAST:
			{
				return "Laser_Double_Red_Wide";	
			}
		
			// YELLOW DOUBLE
			case GameDefines.ELaserType.DOUBLE_YELLOW:
			case GameDefines.ELaserType.DOUBLE_YELLOW_FAST:
			{
				return "Laser_Double_Yellow";	
			}
		
			// ORANGE SINGLE WIDE
			case GameDefines.ELaserType.SINGLE_ORANGE_WIDE:
			case GameDefines.ELaserType.SINGLE_ORANGE_WIDE_FAST:
			{
				return "Laser_Single_Orange_Wide";	
			}

			// RED SINGLE
			case GameDefines.ELaserType.SINGLE_RED:
			case GameDefines.ELaserType.SINGLE_RED_FAST:
			{
				return "Laser_Single_Red";	
			}
			// RED SINGLE MASSIVE COLUMN
			case GameDefines.ELaserType.SINGLE_MASSIVE_COLUMN_RED:
			{
				return "Laser_Single_Massive_Column_Red";	
			}
			case GameDefines.ELaserType.SINGLE_MASSIVE_COLUMN_RED_FAST:
			{
				return "Laser_Single_Massive_Column_Red_Fast";	
			}
			
			// SPECIAL
			case GameDefines.ELaserType.SINGLE_SPECIAL_RED:
			{
				return "Laser_Single_Special_Red";	
			}
			case GameDefines.ELaserType.SINGLE_SPECIAL_YELLOW:
			{
				return "Laser_Single_Special_Yellow";	
			}
			case GameDefines.ELaserType.DOUBLE_SPECIAL_RED:
			{
				return "Laser_Double_Special_Red";	
			}
			case GameDefines.ELaserType.DOUBLE_SPECIAL_YELLOW:
			{
				return "Laser_Double_Special_Yellow";	
			}

			default:	{	return GameDefines.GlobalDefines._cInvalidString;	}
		}
    }


    private PoolLaser()
    {
        _lasers = new Dictionary<GameDefines.ELaserType, List<LaserData>>((int)GameDefines.ELaserType.NUM_LASERS);
        // Walks the enum from DEV_LASR up to the sentinel, giving each type an empty list; the
        // holder object is kept across scene loads like the lasers.
        for (GameDefines.ELaserType type = GameDefines.ELaserType.DEV_LASR; type < GameDefines.ELaserType.NUM_LASERS; type++)
        {
            List<LaserData> laserList = new List<LaserData>();

            _lasers.Add(type, laserList);
        }

        _laserPoolObj = new GameObject(NAME_LASER_POOL_HOLDER);
        Object.DontDestroyOnLoad(_laserPoolObj);
    }


    /// <summary>
    /// Releases the dictionary and destroys the holder. Unlike the fighter pool's finalizer, it
    /// does not call ClearPool first.
    /// </summary>
    ~PoolLaser()
    {
        _lasers = null;
        
        GameObject.Destroy(_laserPoolObj);
    }
    
	
    /// <summary>
    /// Creates numToMake lasers of the type, ten by default, and calls ReturnActor on each one
    /// built with its script. Each new laser is already stopped and free, so the batch only grows
    /// the pool.
    /// </summary>
    public void PreMakeInstance(GameDefines.ELaserType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL)
    {
        if (type >= GameDefines.ELaserType.NUM_LASERS)
        {
            return;
        }

		for (int ii = 0; ii < numToMake; ii++)
		{
		    CreateInstanceFromData(type);

			if (_tempData != null && _tempData._laserObj != null && _tempData._laserScript != null)
			{
				_tempData._laserScript.ReturnActor();
			}
			
			_tempData = null;
		}
    }
    
    
    /// <summary>
    /// Hands out a free laser through the out parameter, creating one when none is free. The
    /// requested type is written to the script before StartUse, so the script carries the type it
    /// was taken as. If the prefab lacks ActorLaser, laserScript stays null.
    /// </summary>
    public void GetInstance(GameDefines.ELaserType type, out ActorLaser laserScript)
    {
        laserScript = null;

        if (type >= GameDefines.ELaserType.NUM_LASERS)
        {
			return;
        }

		if (!FindExistingInstance(type))
		{
		    // We still need one to use!
		    CreateInstanceFromData(type);
    	}
    	
    	if (_tempData != null)
    	{
        	laserScript = _tempData._laserScript;
        	laserScript._type = type;
		
        	_tempData.StartUse();
        }

        _tempData = null;
    }


    /// <summary>
    /// Rejects a type whose index is at or past the number of lists. For a valid type, stops the
    /// first laser whose script id equals idLaser and parks it at local zero under the holder. An
    /// id that matches nothing changes nothing.
    /// </summary>
    public void FreeInstance(GameDefines.ELaserType type, int idLaser)
    {
        if (_lasers.Count <= (int)type)
        {
            return;
        }

        _tempList = _lasers[type];

        foreach (LaserData lData in _tempList)
        {
            if (lData == null)
            {
				continue;
            }
            
            if (lData._laserScript == null)
            {
                continue;
            }

            if (lData._laserObj == null)
            {
                continue;
            }

            if (idLaser == lData._laserScript._pIdActorLaser)
            {
            	lData.StopUse();
                
                if (_laserPoolObj != null)
                {
                    // StopUse has just unparented the object; this puts it back under the
                    // persistent holder.
                    lData._laserObj.transform.parent = _laserPoolObj.transform;
                }
                
                lData._laserObj.transform.localPosition = Vector3.zero;

                return;
            }
        }

        _tempList = null;
    }


    /// <summary>
    /// Destroys every pooled laser object, in use or free, blanks each record and empties every
    /// list. The lists remain, so PreMakeInstance can refill them.
    /// </summary>
    public void ClearPool()
    {
        foreach (KeyValuePair<GameDefines.ELaserType, List<LaserData>> keyValPair in _lasers)
        {
            if (keyValPair.Value == null)
            {
				continue;
            }
            
            foreach (LaserData lData in keyValPair.Value)
            {
                if (lData == null)
                {
					continue;
                }
                
                if (lData._laserObj != null)
                {
                    GameObject.Destroy(lData._laserObj);
                }
			
				lData.ResetAll();
            }
            
            keyValPair.Value.Clear();
        }
    }


    /// <summary>
    /// Scans the type's list in order and hands the first free laser with both object and script to
    /// the caller through _tempData. False means the caller has to create one.
    /// </summary>
    private bool FindExistingInstance(GameDefines.ELaserType laser)
    {
        _tempList = _lasers[laser];

        foreach (LaserData lData in _tempList)
        {
            if (lData == null)
            {
				continue;
            }

            if (lData.IsInUse())
            {
                continue;
            }
            
            if (lData._laserObj != null && lData._laserScript != null)
            {
                _tempData = lData;
                return true;
            }
        }

        _tempList = null;
        return false;
    }
    
    
    /// <summary>
    /// Loads the prefab named by GetPrefabNameFromType and instantiates it. On success it adds the
    /// laser to the type's list, keeps it across scene loads and stops it. A prefab without
    /// ActorLaser is destroyed and _tempData becomes null. logCreation only adds a warning.
    /// </summary>
    private void CreateInstanceFromData(GameDefines.ELaserType type, bool logCreation = false)
    {
        if (logCreation)
        {
		    Debug.LogWarning("LASER POOL - creating laser during gameplay: " + type.ToString() + "  - " + type);
		}
        
        _tempData = new LaserData();

        Object _laserPrefab = Resources.Load(GetPrefabNameFromType(type));

        _tempData._laserObj = Object.Instantiate(_laserPrefab) as GameObject;

        if (_tempData._laserObj != null)
        {
            _tempData._laserScript = _tempData._laserObj.GetComponent<ActorLaser>();
            if (_tempData._laserScript == null)
            {
                Debug.LogWarning("PoolLaser::CreateInstanceFromData - SETUP ISSUE this laser prefab does not have a laser script component, it needs one.... Type: " + type.ToString());

                Object.Destroy(_tempData._laserObj);
                _tempData = null;

                return;
            }

			_lasers[type].Add(_tempData);
			Object.DontDestroyOnLoad(_tempData._laserObj);

            // Hides the new instance and resets its positions, so a fresh laser looks the same as
            // a returned one until StartUse.
            _tempData.StopUse();
        }
        else
        {
            Debug.LogWarning("PoolLaser::CreateInstanceFromData - could not create the laser from Prefab. Prefab Name: " + GetPrefabNameFromType(type));
        }
    }
}
