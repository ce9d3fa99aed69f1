/*
 * Fires pooled projectiles from a weapon's muzzle, using values for its type that are read once
 * per instance from the shared weapon JSON. LookUpDataForActorTypeClass extends the base lookup
 * with a shot count, projectile type, sound group and muzzle flash effects, which it takes from
 * the effects pool and parents to the muzzle. SetUpForUse refills the shot count before the base
 * attaches the weapon. Fire spawns one projectile carrying the weapon's damage, impulse, pickups,
 * damage type and owner id, then decrements the count, and OnDestroy gives the flash effects back
 * to their pool.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

//============================================================================
// Gameplay actor - weapons that fire projectiles
//
//============================================================================
public class ActorWeaponRanged : ActorWeapon
{
    /// <summary>
    /// Used when the JSON entry has no NumShotsMax.
    /// </summary>
    const int NUM_SHOTS_MAX_DEFAULT = 4;           // maximum num of shots this weapon can make

    const string JSNNODE_NUM_SHOTS_MAX  = "NumShotsMax";
    const string JSNNODE_BULLET_PROJECTILE = "BulletProjectile";
    const string JSNNODE_BULLET_MUZZLEFLASH = "MuzzleFlashFx";

    /// <summary>
    /// Optional. Fire falls back to the weapon's own transform and keeps it as the muzzle from then
    /// on.
    /// </summary>
    public Transform        _muzzle;                            // the point that projectiles are fired from - sometimes a seperate transform can make things easier to setup than the weapon's origin spot
    
    /// <summary>
    /// Refilled to _numShotsMax by SetUpForUse and lowered by one on each Fire that spawns a
    /// projectile; Fire itself does not test it.
    /// </summary>
    private int             _numShotsLeft;                      // how many shots weapon can fire
    /// <summary>
    /// The base lookup has no such guard, so this flag makes the whole ranged lookup run at most
    /// once per instance.
    /// </summary>
    private bool            _hasLookedUpData;                   // whether this actor type has looked up data in the json file yet
    /// <summary>
    /// Created during the lookup, and only when _muzzle was already set at that time.
    /// </summary>
    private List<FxInstance>
                            _muzzleFlashFx;                     // the fx when the weapon fires
    
    int                     _numShotsMax = NUM_SHOTS_MAX_DEFAULT;                  // maximum num shots a weapon can make
    private string          _soundGroup = GameDefines.GlobalDefines._cEmptyString;
    /// <summary>
    /// Projectile used when the JSON entry has no BulletProjectile.
    /// </summary>
    private GameDefines.EProjectileType
                            _projectileType = GameDefines.EProjectileType.SHOOTER_BULLET;

    // PUBLIC ACCESSORS
    public int                  _pNumShotsLeft      { get { return _numShotsLeft; } }
    

    //============================================================================
    // Awake here
    //============================================================================
    protected override void Awake()
    {
        base.Awake();
    }

    //============================================================================
    // Initialise
    //============================================================================
    public override void Initialise()
    {          
        base.Initialise();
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
        // free up any muzzle flash instances we made, they are no longer valid
        if (_muzzleFlashFx != null)
        {
            // Walking backwards lets RemoveAt run without shifting entries that have not been
            // visited yet; the effects are freed before the base teardown.
            for (int i = _muzzleFlashFx.Count-1; i >= 0; --i)
            {
                if (_muzzleFlashFx[i] != null)
                {
                    PoolFx._pInstance.FreeInstance(_muzzleFlashFx[i]._pFxType, _muzzleFlashFx[i]._pIdFx);
                }
                _muzzleFlashFx.RemoveAt(i);
            }
        }

        base.OnDestroy();
    }

    //============================================================================
    // SetUpForUse
    //============================================================================
    public override void SetUpForUse( ref Transform origin, EAllegiance allegiance, int idActorHolder )
    {
        if (origin == null)
        {
            return;
        }

        // The shots are refilled before the base call attaches and activates the weapon.
        _numShotsLeft    = _numShotsMax;

        base.SetUpForUse( ref origin, allegiance, idActorHolder );
    }

    //============================================================================
    //============================================================================
    public void Fire(Vector3 forward)
    {
        if (_muzzle == null)
        {
            _muzzle     = this.transform;
        }

        ActorProjectile dummy = null;
        // If the pool has no instance, Fire returns with no effects, no sound and no shot used.
        PoolProjectile._pInstance.GetInstance( _projectileType, out dummy );
        if (dummy == null)
        {
            return;
        }

        // The owner id lets the projectile report which actor fired it.
        dummy.SetUpForUse( _muzzle, forward, _pAllegiance, _idActorOwner );
        // The weapon's current stats are copied onto each projectile at the moment it is fired.
        dummy._pDamage = _damage;
        dummy._pImpulse = _impulse;
        dummy._pNumPickUpsDropped = _pickUps;
        dummy._pDamageType = _damageType;        

        if (_muzzleFlashFx != null)
        {
            for (int i = 0; i < _muzzleFlashFx.Count; ++i)
            {
                // Every flash effect fires on every shot.
                _muzzleFlashFx[i].FireRandomFx();
            }
        }

        // The sound group is fired whenever the manager exists, including when the default group
        // is still set.
        if (SFXTriggerManager.Instance != null)
            SFXTriggerManager.Instance.Fire( _soundGroup, null );

        --_numShotsLeft;
    }

    //============================================================================
    // 
    //============================================================================
    protected override void LookUpDataForActorTypeClass()
    {
        if (_hasLookedUpData)
        {
            return;
        }

        if ((int)_type >=(int)GameDefines.EWeaponType.NUM_WEAPONS)
        {
            return;
        }

        _hasLookedUpData = true;

        // The base lookup fills damage, impulse, damage type and pickups first, and the null check
        // that follows covers its failure paths.
        base.LookUpDataForActorTypeClass();

        if (_dataActor == null)
        {
            return;
        }

        // get the NUM SHOTS amount
        _dummyData = _dataActor.TryGet( JSNNODE_NUM_SHOTS_MAX );
        if (_dummyData != null)
        {
            _numShotsMax = (int)_dummyData;
        }

        // get the PROJECTILE TYPE
        _dummyData = _dataActor.TryGet( JSNNODE_BULLET_PROJECTILE );
        if (_dummyData != null)
        {
            _projectileType = PoolProjectile.GetTypeFromString( (string)_dummyData );
        }

        // get the audio
        _dummyData = _dataActor.TryGet( "SoundGroup" );
        if (_dummyData != null)
        {
            _soundGroup = (string)_dummyData;
        }

        // get any muzzle flash effects
        _dummyData = _dataActor.TryGet( JSNNODE_BULLET_MUZZLEFLASH );
        // Effects are built only from a non-empty array.
        if (_dummyData != null && _dummyData.IsArray == true && _dummyData.Count > 0)
        {            
            if (_muzzle != null)
            {
                _muzzleFlashFx = new List<FxInstance>(_dummyData.Count);

                FxInstance dummyFx = null;
                for (int i = 0; i < _dummyData.Count; ++i)
                {
                    if (_dummyData[i] == null)
                    {
                        continue;
                    }

                    // Each array entry is turned into an effect type through its string form.
                    PoolFx._pInstance.GetInstance( PoolFx.GetTypeFromString(_dummyData[i].ToString()), out dummyFx );
                    if (dummyFx != null)
                    {
                        // Kept out of the pool after playing, so the same instances can fire on
                        // every shot while they stay parented to the muzzle.
                        dummyFx._pReturnOnFinish = false;
                        dummyFx.transform.position = _muzzle.position;
                        dummyFx.transform.forward = _muzzle.forward;
                        dummyFx.transform.parent = _muzzle;
                        dummyFx.gameObject.SetActive(true);

                        _muzzleFlashFx.Add(dummyFx);
                        dummyFx = null;
                    }
                }
            }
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
};
