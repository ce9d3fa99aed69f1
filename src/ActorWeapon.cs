using UnityEngine;
using System.Collections.Generic;
using LitJson;

//============================================================================
// Gameplay actor - a specific weapon a player or enemy can use
//
// UPDATED: added 'idActorOwner' member across all Weapons - for cases where
// weapons shot across the game, and one needs to know who shot it!
//============================================================================
public class ActorWeapon : ActorBaseProject
{
    //============================================================================
    // members
    //============================================================================

    // static vars ==============================================================
    private static int NEXT_ID_ACTOR_WEAPON = 0;             // next available unique actor id
    /// <summary>
    /// Shared by all weapon types and loaded on first use. It is retried while null, so a missing
    /// file or bad parse is attempted again on each lookup.
    /// </summary>
    private static JsonData _dataWeaponAll = null;           // data read in for this ActorType, for the linked Json data file    
    private static List<ActorWeapon>     _weapons =          // all the spawned ActorWeapon objects in the scene; cached for quicker access
        new List<ActorWeapon>();

    const string JSON_FILENAME_WEAPON = "DataWeapons";
    const int PICKUPS_DEFAULT = 2;
    const float IMPULSE_DEFAULT = 2.0f;
    const float DAMAGE_DEFAULT = 2.0f;    

    // public nonstatic vars ==============================================================
    public bool                         _renderDebugInfoWeapon;                                 // renders debug info around the ActorItem, if true
    public Transform                    _attachMarker;                // where the weapon attaches to the char
    public GameDefines.EWeaponType      _type;                         // the type of this actor, from all those defined in the game


    // private nonstatic vars ==============================================================    
    protected int                       _idWeapon;                  // this item's unique id
    protected int                       _damageType;                // the type of damage infliced
    protected EAllegiance               _allegiance;                // who controls this weapon
    /// <summary>
    /// Reset to -1 in ReturnActor. Ranged weapons pass it to every projectile they fire.
    /// </summary>
    protected int                       _idActorOwner   = -1;       // Id of the actor who owns this weapon - useful for projectiles - '-1' if it is not owned

    /// <summary>
    /// These defaults stay in force when the weapon's JSON entry lacks the matching key.
    /// </summary>
    protected int                       _pickUps        = PICKUPS_DEFAULT;          // number of pickups dropped when discarded/destroyed
    protected float                     _impulse        = IMPULSE_DEFAULT;          // force exerted on a hit character
    protected float                     _damage         = DAMAGE_DEFAULT;           // cost to health


    //============================================================================
    // public accessors
    //============================================================================
    public static List<ActorWeapon> _pListActorWeapon{ get { return _weapons; } }                // the full list of all ActorWeapon's present in the scene currently
    public int                      _pIdActorWeapon { get { return _idWeapon; } }                // gets this instance's idPickup, a unique id for the item
    public int                      _pNumPickUps    { get { return _pickUps; } }
    public int                      _pDamageType    { get { return _damageType; } }
    public float                    _pImpulse       { get { return _impulse; } }
    public float                    _pDamage        { get { return _damage; }}        
    public GameDefines.EWeaponType  _pWeaponType    { get { return _type; } }        
    public virtual bool             _pIsMeleeWeapon { get { return false; } }
    public override EAllegiance     _pAllegiance    { get { return _allegiance; } }


    //============================================================================
    // 
    //============================================================================
    public static bool FindActorWeapon(int idActorWeapon, ref ActorWeapon foundWeapon)
    {
        foreach (ActorWeapon item in _pListActorWeapon)
        {
            if (item == null)
            {
                continue;
            }

            if (item._pIdActor == idActorWeapon)
            {
                foundWeapon = item;
                return true;
            }
        }
        return false;
    }

    //============================================================================
    // 
    //============================================================================
    public static bool DoesActorIdBelongToActorWeapon(int idActor)
    {
        foreach (ActorWeapon item in _pListActorWeapon)
        {
            if (item == null)
            {
                continue;
            }

            if (item._pIdActor == idActor)
            {
                return true;
            }
        }
        return false;
    }    

    //============================================================================
    // Releases all weapons
    //============================================================================
    public static void ReturnAllWeapons()
    {
        if (_pListActorWeapon == null)
        {
            return;
        }

        for (int i = 0; i < _pListActorWeapon.Count; ++i)
        {
            if (_pListActorWeapon[i] == null)
            {
                continue;
            }

            if (_pListActorWeapon[i]._inUse)
            {
                _pListActorWeapon[i].ReturnActor();
            }
        }
    }

    //============================================================================
    // Awake here
    //============================================================================
    protected override void Awake()
    {
        base.Awake();

        // add this actor to the list of scene weaponss for ease of access during runtime
        if (_weapons.Contains(this) == false)
        {
            _weapons.Add(this);
            _idWeapon = NEXT_ID_ACTOR_WEAPON++;
        }
    }

    //============================================================================
    // SetUpForUse
    //============================================================================
    public virtual void SetUpForUse( ref Transform origin, EAllegiance allegiance, int idActorHolder )
    {
        if (origin == null)
        {
            return;
        }

        AttachWeaponToMarker( ref origin );
        _allegiance = allegiance;

        _idActorOwner = idActorHolder;

        gameObject.SetActive( true );
    }

    //============================================================================
    // Initialise
    //============================================================================
    public override void Initialise()
    {          
        base.Initialise();
    }

    //============================================================================
    // return to owning pool
    //============================================================================
    public override void ReturnActor()
    {
        _inUse          = false;
        _allegiance     = EAllegiance.NEUTRAL;

        _idActorOwner   = -1;               // clear value
        
        if (PoolWeapon._pInstance == null)
        {
            base.ReturnActor();
            return;
        }

        PoolWeapon._pInstance.FreeInstance(_type, _idWeapon);
    }

    //============================================================================
    // Update
    //============================================================================
    protected override void Update()
    {
        base.Update();        
    }

    //============================================================================
    // OnDestroy
    //============================================================================
    protected override void OnDestroy()
    {
        base.OnDestroy();

        _weapons.Remove( this );
    }

    //============================================================================
    //============================================================================
    protected override void UpdateInCameraView()
    {
        if (GameDefines.GlobalDefines._pActiveCamera == null)
        {
            return;
        }

        // Part: just need (any) part of it visible
        _dummyVec1 = transform.position;
        _isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVec1);

        // Full: need the whole thing visible - only implement this if it is needed!
        // - for weapons, will assume it doesnt need this, so will set 'full'=='part'
        _isInCameraViewFull = _isInCameraViewPart;
    }

    //============================================================================
    // 
    //============================================================================
    protected override void LookUpDataForActorTypeClass()
    {
        if ((int)_type >=(int)GameDefines.EWeaponType.NUM_WEAPONS)
        {
            return;
        }

        // check if the json file is loaded yet
        if (_dataWeaponAll == null)
        {
            TextAsset dataFile = Resources.Load( JSON_FILENAME_WEAPON, typeof(TextAsset) ) as TextAsset;
            if (dataFile == null)
            {
                return;
            }

            _dataWeaponAll = Extensions.LoadJson( dataFile.text );

            if (_dataWeaponAll == null)
            {
                return;
            }
        }

        // work out the part of the json file we need: _typeActorDescription
        _dataActor = _dataWeaponAll.TryGet( _type.ToString() );
        if (_dataActor == null)
        {
            Debug.LogWarning( "ActorWeapon::LookUpDataForActorTypeClass - no data for this type in file, it'll only have default values: " + _type.ToString() );
            return;
        }

        // get the damage amount
        _dummyData = _dataActor.TryGet( "DamageAmount" );
        if (_dummyData != null)
        {
            _damage = (float)_dummyData;
        }

        // get the impulse amount
        _dummyData = _dataActor.TryGet( "ImpulseAmount" );
        if (_dummyData != null)
        {
            _impulse = (float)_dummyData;
        }

        // get the DAMAGE TYPE
        _dummyData = _dataActor.TryGet( "DamageType" );
        if (_dummyData != null)
        {
            _damageType = (int)_dummyData;
        }

        // get DROP PICKUP number
        _dummyData = _dataActor.TryGet( "DropPickUp" );
        if (_dummyData != null)
        {
            _pickUps = (int)_dummyData;
        }
    }

    //============================================================================
    // callback for editor to display collision info
    //============================================================================
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (_renderDebugInfoWeapon == false)
        {
            return;
        }
    }

    //============================================================================
    //============================================================================
    private void AttachWeaponToMarker( ref Transform destination )
    {
        if (destination == null)
        {
            return;
        }

        // Without a marker the weapon is not moved or parented, but SetUpForUse still activates
        // it.
        if (_attachMarker == null)
        {
            return;
        }

        // match rotation
        transform.rotation = destination.rotation;

        // translate
        transform.position = destination.position;

        // adjust offset into camera space - i.e offset+centre
        transform.position += (transform.position - _attachMarker.position);

        // attach
        transform.parent = destination;
    }
};
