using UnityEngine;
using System.Collections.Generic;
using LitJson;

//============================================================================
// Gameplay actor - weapons that rely on melee attacks, frame by frame
//
//============================================================================
public class ActorWeaponMelee : ActorWeapon
{
    /// <summary>
    /// Default used when the JSON entry has no NumHitsMax.
    /// </summary>
    const int NUM_HITS_MAX_DEFAULT = 4;                     // max num of hits this weapon can register
    const float HEALTH_LOST_MAX_DEFAULT = 25f;              // amount of health lost in total

    public List<HitBox>         _hitBoxesAttack;            // the attack hitbox prefabs
    
    private readonly Color      _colourAttack = new Color(1f, 0f, 0f, 0.5f);

    private int                 _numHitsLeft;               // how many attacks weapon can make
    private bool                _hasLookedUpData;           // whether this actor type has looked up data in the json file yet
       
    private int                 _numHitsMax = NUM_HITS_MAX_DEFAULT;                     // maximum num hits a weapon can make
    /// <summary>
    /// Default of 25, replaced by HealthLostMax when present.
    /// </summary>
    private float               _healthLostOwnerMax = HEALTH_LOST_MAX_DEFAULT;          // damage that will be applied to owner from weapon - derivded from damage max and num hits a weapon can make

    const string JSNNODE_NUM_HITS_MAX   = "NumHitsMax";
    const string JSNNODE_HEALTH_LOST_MAX = "HealthLostMax";

    
    // PUBLIC ACCESSORS
    //============================================================================
    public int                  _pNumHitsLeft       { get { return _numHitsLeft; } }
    public override bool        _pIsMeleeWeapon     { get { return true; } }
    

    //============================================================================
    // Awake here
    //============================================================================
    protected override void Awake()
    {
        base.Awake();

        // setup the hitboxes is they are available
        if (_hitBoxesAttack != null)
        {
            Gizmos.color = _colourAttack;
            for (int i = 0; i < _hitBoxesAttack.Count; ++i)
            {
                if (_hitBoxesAttack[i] == null)
                {
                    continue;
                }

                // Tags every attack hitbox as coming from a weapon.
                _hitBoxesAttack[i]._pAttackSubType = EAttackBoxSubType.WEAPON;
            }
        }
    }

    //============================================================================
    // Initialise
    //============================================================================
    public override void Initialise()
    {          
        base.Initialise();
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

        // Refilled on every SetUpForUse, so a reused weapon starts with a full count.
        _numHitsLeft = _numHitsMax;

        base.SetUpForUse( ref origin, allegiance, idActorHolder );
    }

    //============================================================================
    //============================================================================
    public void RegisterHit()
    {
        --_numHitsLeft;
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

        // Set before the base lookup, so a failed load is not retried for this weapon.
        _hasLookedUpData = true;

        // Must run first because it fills _dataActor, which the reads below depend on.
        base.LookUpDataForActorTypeClass();

        if (_dataActor == null)
        {
            return;
        }

        // get the HEALTH LOST amount
        _dummyData = _dataActor.TryGet( JSNNODE_HEALTH_LOST_MAX );
        if (_dummyData != null)
        {
            _healthLostOwnerMax = (float)_dummyData;
        }

        // get the NUM HITS amount
        _dummyData = _dataActor.TryGet( JSNNODE_NUM_HITS_MAX );
        if (_dummyData != null)
        {
            _numHitsMax = (int)_dummyData;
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

        if (_hitBoxesAttack != null)
        {            
            Gizmos.color = _colourAttack;
            for (int i = 0; i < _hitBoxesAttack.Count; ++i)
            {
                if (_hitBoxesAttack[i] == null)
                {
                    continue;
                }

                if (_hitBoxesAttack[i]._centre == null)
                {
                    continue;
                }
                Gizmos.DrawSphere( _hitBoxesAttack[i]._centre.position, _hitBoxesAttack[i]._radius );
            }
        }
    }
};
