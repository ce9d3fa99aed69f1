/*
 * Keeps a per-type pool of effect objects cloned from Resources prefabs, reached through one
 * lazily created instance. Objects are made up front by PreMakeInstance or on demand by
 * GetInstance. While idle they sit inactive under a holder object that survives scene loads. They
 * are handed out by GetInstance or FireInstance and returned by FreeInstance, which matches the id
 * on their FxInstance script. Lookups and creations pass their result through the shared _tempData
 * field, so each caller reads it straight after FindExistingInstance or CreateInstanceFromData and
 * then clears it.
 */
using GameDefines;
using UnityEngine;
using System.Collections.Generic;

public class PoolFx
{
    private static readonly string 	NAME_FX_POOL_HOLDER	= "xxxUnusedFxs";
	/// <summary>
	/// Default count per type for PreMakeInstance.
	/// </summary>
	private const int NUM_OF_EACH_TYPE_INITIAL = 10;

    //  singleton setup ========================================== ↓
    public static PoolFx _pInstance
    {
        get
        {
            // Built on first access, so the holder object below is not created until the pool is
            // first used.
            if ( _instance == null )
            {
                _instance = new PoolFx();
            }
            return _instance;
        }
    }
    private static PoolFx _instance;
    //  singleton setup ========================================== ↑

    private PoolFx()
    {
        // One empty list per type from TEXT_IMPACT up to but not including NUM_FXS, so later
        // _fxs[type] lookups for those types find a list.
        _fxs = new Dictionary<EFxType, List<FxData>>((int)EFxType.NUM_FXS);
        for ( EFxType type = EFxType.TEXT_IMPACT; type < EFxType.NUM_FXS; type += 1 )
        {
            List<FxData> list = new List<FxData>();
            _fxs.Add( type, list );
        }

        _fxPoolObj = new GameObject( NAME_FX_POOL_HOLDER );
        // Idle pooled objects are parented here, so keeping the holder across scene loads keeps
        // the idle pool too.
        GameObject.DontDestroyOnLoad( _fxPoolObj );
    }
    ~PoolFx()
    {
        _fxs = null;
        GameObject.Destroy( _fxPoolObj );
    }
    //............................................................//
    
    public static EFxType GetTypeFromString( string type )
    {
        // Names must match exactly; any other string falls to the default.
        switch ( type )
        {
            case "TEXT_IMPACT" :            return EFxType.TEXT_IMPACT;
            case "LIGHTNING_RED" :          return EFxType.LIGHTNING_RED;
            case "LIGHTNING_BLUE" :         return EFxType.LIGHTNING_BLUE;
            case "TEXT_LIGHTNING" :         return EFxType.TEXT_LIGHTNING;
			case "EXPLOSION_ALL" :          return EFxType.EXPLOSION_ALL;
			case "EXPLOSION_ALL_SMALL" :    return EFxType.EXPLOSION_ALL_SMALL;
			case "BUILDUP_GENERIC" :        return EFxType.BUILDUP_GENERIC;
			case "TEXT_EXPLOSION" :         return EFxType.TEXT_EXPLOSION;
			case "TEXT_SPEED" :             return EFxType.TEXT_SPEED;
            case "TEXT_IMPACT_BOOMER" :     return EFxType.TEXT_IMPACT_BOOMER;
            case "TEXT_SMASH" :             return EFxType.TEXT_SMASH;
            case "IMPACT_GROUNDSMASH" :     return EFxType.IMPACT_GROUNDSMASH;
            case "TEXT_SPLASH" :            return EFxType.TEXT_SPLASH;
            case "TEXT_LASER" :             return EFxType.TEXT_LASER;
            case "TEXT_GUN" :               return EFxType.TEXT_GUN;
            case "TEXT_COLD" :              return EFxType.TEXT_COLD;
            case "MUZZLE_GUN" :             return EFxType.MUZZLE_GUN;
            case "MUZZLE_COLD" :            return EFxType.MUZZLE_COLD;
            case "IMPACT_BAD" :             return EFxType.IMPACT_BAD;
            case "IMPACT_GOOD" :            return EFxType.IMPACT_GOOD;
            case "TEXT_KO" :                return EFxType.TEXT_KO;

            default :
                // NUM_FXS serves as the invalid result; PreMakeInstance and GetInstance do nothing
                // for it.
                return EFxType.NUM_FXS;
        }        
        
    }

    private static string GetPrefabNameFromType( EFxType type )
    {
        switch ( type)
        {
            case EFxType.TEXT_IMPACT :                          return "Fx_Text_Impact";
            case EFxType.LIGHTNING_RED :                        return "Fx_Lightning_Red";
            case EFxType.LIGHTNING_BLUE :                       return "Fx_Lightning_Blue";
            case EFxType.TEXT_LIGHTNING :                       return "Fx_Text_Lightning";
			case EFxType.EXPLOSION_ALL :                        return "Fx_Explosion_All";
			case EFxType.EXPLOSION_ALL_SMALL :                  return "Fx_Explosion_All_Small";
			case EFxType.BUILDUP_GENERIC :                      return "Fx_BuildUp_Generic";
			case EFxType.TEXT_EXPLOSION :                       return "Fx_Text_Explosion";
			case EFxType.TEXT_SPEED :                           return "Fx_Text_Speed";
            case EFxType.TEXT_IMPACT_BOOMER :                   return "Fx_Text_Impact_Boomer";
            case EFxType.TEXT_SMASH :                           return "Fx_Text_Smash";
            case EFxType.IMPACT_GROUNDSMASH :                   return "Fx_Impact_GroundSmash";
            case EFxType.TEXT_SPLASH :                          return "Fx_Text_Splash";
            case EFxType.TEXT_LASER :                           return "Fx_Text_Laser";
            case EFxType.TEXT_GUN :                             return "Fx_Text_Gun";
            case EFxType.TEXT_COLD :                            return "Fx_Text_Cold";
            case EFxType.MUZZLE_GUN :                           return "Fx_Muzzle_Gun";
            case EFxType.MUZZLE_COLD :                          return "Fx_Muzzle_Cold";
            case EFxType.IMPACT_BAD :                           return "Fx_Impact_Bad";
            case EFxType.IMPACT_GOOD :                          return "Fx_Impact_Good";
            case EFxType.TEXT_KO :                              return "Fx_Text_KO";

            default :
                // Types with no prefab mapping give the shared invalid string.
                return GlobalDefines._cInvalidString;
        }
    }

    //............................................................//

    public void PreMakeInstance( EFxType type, int numToMake = NUM_OF_EACH_TYPE_INITIAL )
    {   if ( type >= EFxType.NUM_FXS )
        {   return;   }

        // Each pass adds one object on top of any already pooled; a failed creation leaves
        // _tempData null and that pass adds nothing.
        for ( int i = 0; i < numToMake; i++ )
    	{
    			CreateInstanceFromData( type );

    			if ( _tempData != null && _tempData._fxObj != null )
    			{
    					_tempData._fxObj.SetActive( false );
    					// CreateInstanceFromData has already hidden and detached the object; here
    					// it is parked under the holder at its origin.
    					_tempData._fxObj.transform.parent = _fxPoolObj.transform;
    					_tempData._fxObj.transform.localPosition = Vector3.zero;
    			}
    			_tempData = null;
    	}
    }

    /// <summary>
    /// Takes an idle or new instance, places it at the world position, activates it, turns it
    /// toward the active camera position and starts a random effect. Unknown types or failed
    /// creation do nothing.
    /// </summary>
    public void FireInstance( EFxType type, Vector3 position )
    {	GetInstance( type, out _dummyFx );

    	if ( _dummyFx == null )
    	{		return;		}

    	_dummyFx.gameObject.transform.position = position;
    	_dummyFx.gameObject.SetActive( true );

    	_dummyFx.FaceTowards( GlobalDefines._pActiveCameraPos );
    	_dummyFx.FireRandomFx();
    }


    /// <summary>
    /// Reuses the first idle entry that has both object and script, or else creates one. fxScript
    /// stays null for out-of-range types or failed creation. The object comes back detached but
    /// still inactive, so the caller must activate it, as FireInstance does.
    /// </summary>
    public void GetInstance( EFxType type, out FxInstance fxScript )
    {
    	fxScript = null;
    	if ( type >= EFxType.NUM_FXS )
    	{   return;   }

    	if ( !	FindExistingInstance( type ) )
    	{
    			CreateInstanceFromData( type );
    	}

    	if ( _tempData != null )
    	{
    			fxScript = _tempData._fxScript;
    			fxScript._type = type;
    			_tempData.StartUse();
    	}

    	_tempData = null;
    }


    public void FreeInstance( EFxType type, int idFx )
    {	//	sanity checks
        // Types whose numeric value is at or past the number of lists are ignored.
        if ( _fxs.Count <= (int)type )
        {   return;   }

        _tempList = _fxs[type];
    	// Only in-use entries are checked, and every one whose script id equals idFx is stopped,
    	// hidden and moved back under the holder at its origin.
    	foreach( FxData data in _tempList )
    	{
    			if ( data == null )
    			{   continue;   }
    			if ( !data.IsInUse() )
    			{   continue;   }
    			if ( data._fxScript == null )
    			{   continue;   }
    			if ( data._fxObj == null )
    			{   continue;   }

    		if ( idFx == data._fxScript._pIdFx )
    		{
    				data.StopUse();
    				if ( _fxPoolObj != null )
    				{
    							data._fxObj.transform.parent = _fxPoolObj.transform;
    				}
    				data._fxObj.transform.localPosition = Vector3.zero;
    		}
    	}
    	_tempList = null;
    }

    public void ClearPool()
    {
    	// Destroys every pooled object, idle or in use, and empties each list; the lists and the
    	// holder remain, so the pool can be refilled.
    	foreach( KeyValuePair<EFxType, List<FxData>> kvp in _fxs )
    	{
    			if ( kvp.Value == null )
    			{   continue;   }
    			foreach ( FxData fx in kvp.Value )
    			{
    					if ( fx == null )
    					{   continue;   }

    					if ( fx._fxObj != null )
    					{
    								GameObject.Destroy( fx._fxObj );
    					}
    					fx.ResetAll();
    			}

    			kvp.Value.Clear();
    	}
    }


    //............................................................//

    internal class FxData
    {
    		/// <summary>
    		/// Set together by CreateInstanceFromData; lookups skip entries missing either one.
    		/// </summary>
    		internal FxInstance 	_fxScript;
    		internal GameObject 	_fxObj;
    		/// <summary>
    		/// True between StartUse and StopUse; only entries with this false are reused.
    		/// </summary>
    		bool					_inUse;

    		public FxData()
    		{
    		}
    		~FxData()
    		{
    				ResetAll();
    		}
    		internal void ResetAll()
    		{
    				_inUse      = false;
    				_fxScript	= null;
    				_fxObj		= null;
    		}
    		/// <summary>
    		/// Detaches the object from the holder so it can be placed in the world and
    		/// reinitialises the script; activation is left to the caller.
    		/// </summary>
    		internal void StartUse()
    		{
    				_inUse = true;
    				if ( _fxObj != null ) 
    				{
    						_fxObj.transform.parent = null;
    				}
    				if ( _fxScript != null )
    				{
    						_fxScript.Initialise();
    				}
   		}
    		/// <summary>
    		/// Marks the entry idle, sets the script's _pReturnOnFinish flag, hides the object and
    		/// detaches it. Callers wanting it under the holder reparent it afterwards, as
    		/// PreMakeInstance and FreeInstance do.
    		/// </summary>
    		internal void StopUse()
    		{
    				_inUse = false;

    				if ( _fxScript != null )
    				{
    						_fxScript._pReturnOnFinish = true;
    				}

    				if ( _fxObj != null )
    				{
    						_fxObj.SetActive( false );
    						_fxObj.transform.parent = null;
    				}
    		}

    		internal bool IsInUse()
    		{
    				return 	_inUse;
    		}

    }

    /// <summary>
    /// Hand-off slot: FindExistingInstance and CreateInstanceFromData leave their result here, and
    /// the caller clears it after use.
    /// </summary>
    private FxData 				_tempData;
    /// <summary>
    /// Reused out target for FireInstance's call to GetInstance.
    /// </summary>
    private FxInstance 			_dummyFx;
    private GameObject 			_fxPoolObj;

    private List<FxData>      _tempList;


    //........... Dictionary for all fx containers ............//
    private Dictionary< EFxType, List<FxData> > _fxs;
    //.........................................................//



    //............................................................//

    private bool FindExistingInstance( EFxType fx )
    {
    		// Callers reject out-of-range types first, so this lookup finds a list.
    		_tempList = _fxs[fx];
    		foreach( FxData data in _tempList )
    		{
    				if ( data == null )
    				{	continue;	}

    				if ( data.IsInUse() )
    				{   continue;   }

    				// The first idle, complete entry in creation order wins.
    				if ( data._fxObj != null && data._fxScript != null )
    				{
    						_tempData = data;
    						return true;
    				}
    		}
    		_tempList = null;

    		return false;
    }

    private void CreateInstanceFromData( EFxType type, bool logCreation = false )
    {

        if ( logCreation )
        {   Debug.LogWarning( "FX POOL - creating fx during gameplay: " + type.ToString() + "  - " + type );   }

    		_tempData = new FxData();

    		// The prefab name comes from GetPrefabNameFromType; the cast yields null when the
    		// clone is not a GameObject.
    		_tempData._fxObj 		= GameObject.Instantiate( Resources.Load( GetPrefabNameFromType( type ) ) ) as GameObject;	

    		if ( _tempData._fxObj != null )
    		{
    				_tempData._fxScript = _tempData._fxObj.GetComponent<FxInstance>();

    				// A prefab without FxInstance is destroyed and not pooled, leaving _tempData
    				// null so callers get nothing.
    				if ( _tempData._fxScript == null )
    				{
    						Debug.LogWarning( "PoolFx::CreateInstanceFromData - SETUP ISSUE this fx prefab does not have a fx script component, it needs one.... Type: " + type.ToString() );
    						GameObject.Destroy( _tempData._fxObj );
    						_tempData = null;
    				}
    				else
    				{
        				// Only complete entries join the list. They are kept across scene loads
        				// because in-use objects are detached from the holder. StopUse then makes
        				// the new clone start idle.
        				_fxs[type].Add( _tempData );
        				GameObject.DontDestroyOnLoad( _tempData._fxObj );
        				_tempData.StopUse();
    				}
    		}
    		else
    		{
    				Debug.LogWarning( "PoolFx::CreateInstanceFromData - could not create the fx from Prefab. Prefab Name: " + GetPrefabNameFromType( type ));
    		}
    }

}
