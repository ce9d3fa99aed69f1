/*
 * Runs a pooled special attack made of timed damage elements, each of which can spawn a
 * projectile, an area-damage effect and a laser taken from their pools.
 * LookUpDataForActorTypeClass reads the element list and sound group for this type, once per
 * instance, from one JSON resource that all instances share. SetUpForUse places and activates the
 * actor. StartAttack records the target and starts playback, and Update then advances each waiting
 * element's delay timer and engages it when the delay is reached. The attack counts as finished
 * once no element is left undone. Reset returns timers and flags to their start values so a pooled
 * instance can play again, and ReturnActor hands the instance back to its pool.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

//============================================================================
// Gameplay actor - a special attack
//
//============================================================================
public class ActorSpecialAttack : ActorMapLimited
{
    //============================================================================
    // members
    //============================================================================

    // static vars ==============================================================
    private static int NEXT_ID_ACTOR_SPECIALATTACK = 0;               // next available unique actor id
    /// <summary>
    /// Parsed JSON for every special attack type, shared by all instances. It is loaded the first
    /// time a lookup finds it null. If the resource is missing or fails to parse it stays null, so
    /// the next instance that looks up its data tries the load again.
    /// </summary>
    private static JsonData _dataSpecialAttacksAll = null;            // data read in for this ActorType, for the linked Json data file    
    /// <summary>
    /// Registry of live instances: Awake adds each one and OnDestroy removes it. Every loop over it
    /// skips null entries.
    /// </summary>
    private static List<ActorSpecialAttack>     _specialAttacks =     // all the spawned ActorSpecialAttack objects in the scene; cached for quicker access
        new List<ActorSpecialAttack>();

    /// <summary>
    /// Passed to Resources.Load, so the TextAsset must sit under a Resources folder with this name
    /// and no extension.
    /// </summary>
    const string JSON_FILENAME_SPECIALATTACKS = "DataSpecialAttacks";

    // constant data from the json file
    const string JSNNODE_AUTOTRACK_DEST         = "AutoTrackDest";
    const string JSNNODE_AUTOTRACK_ORIG         = "AutoTrackOrigin";
    const string JSNNODE_DELAY_START            = "DelayStart";
    const string JSNNODE_DELAY_END              = "DelayEnd";
    /// <summary>
    /// Key of the per-type array of element objects; every other key listed here is read from each
    /// entry of that array.
    /// </summary>
    const string JSNNODE_ELEMENTS               = "Elements";
    const string JSNNODE_FREE_FLIGHT            = "FreeFlight";
    const string JSNNODE_POS_ANCHOR             = "PosAnchor";
    const string JSNNODE_POS_DEST               = "PosDest";
    /// <summary>
    /// Each of the three type keys holds a type name string that the matching pool's
    /// GetTypeFromString converts, and one element may name any combination of the three.
    /// </summary>
    const string JSNNODE_TYPE_PROJECTILE        = "TypeProjectile";
    const string JSNNODE_TYPE_AREA_DAMAGE       = "TypeAreaDamage";
    const string JSNNODE_TYPE_LASER             = "TypeLaser";        

    /// <summary>
    /// Anchor names from the JSON are searched for under an "Anchors" child, so a PosAnchor value
    /// of "Left" resolves through transform.Find("Anchors/Left").
    /// </summary>
    const string PREFIX_ANCHOR_CHILD            = "Anchors/";

    // public nonstatic vars ==============================================================
    public bool                                 _renderDebugInfoSpecialAttack;                  // renders debug info around the ActorItem, if true
    /// <summary>
    /// Its ToString value is the key of this type's JSON entry, and it also selects the pool slot
    /// in ReturnActor. Values at or above NUM_SPECIALATTACKS skip the data lookup entirely.
    /// </summary>
    public GameDefines.ESpecialAttackType       _type;                                          // the type of this actor, from all those defined in the game
    public bool                                 _closeRange;            
    public bool                                 _lookAtOrigin;

    // private nonstatic vars ==============================================================
    private int                     _idSpecialAttack;           // this item's unique id
    /// <summary>
    /// Set before the resource is loaded, so a failed load is not retried by this instance.
    /// </summary>
    private bool                    _hasLookedUpData;           // whether this actor type has looked up data in the json file yet
    /// <summary>
    /// Set by StartAttack and cleared by Reset; Update does nothing while it is false.
    /// </summary>
    private bool                    _isPlaying;                 // whether the attack is being fired
    /// <summary>
    /// Set by Update once no element is left undone, or at once by StartAttack when there are no
    /// elements; Reset clears it.
    /// </summary>
    private bool                    _isFinished;                // whether the attack has finished playing
    /// <summary>
    /// Reused holder for each field read from an element entry during the lookup loop.
    /// </summary>
    private JsonData                _dummyData2;                // placeholder var
    /// <summary>
    /// Stays null unless the lookup finds an Elements array, and a null list makes StartAttack mark
    /// the attack finished straight away.
    /// </summary>
    private List<AttackElement>     _elements;                  // details of all the damage elements thta make up an attack
    /// <summary>
    /// Stays at its default when the JSON has no SoundGroup key; StartAttack fires no sound in that
    /// case.
    /// </summary>
    private string                  _soundGroup = GameDefines.GlobalDefines._cEmptyString;
    /// <summary>
    /// Set by StartAttack or _pTargetPos, and read by Update at the moment each element engages.
    /// </summary>
    private Vector3                 _targetPos = Vector3.zero;
    /// <summary>
    /// Given to every spawned item. SetUpForUse sets it and Reset puts it back to NEUTRAL.
    /// </summary>
    private EAllegiance             _allegiance = EAllegiance.NEUTRAL;


    // data structures ==============================================================
    //============================================================================
    // Eelement
    //============================================================================
    [System.Serializable]
    public class AttackElement
    {
        // public vars ==============================================================
        public Transform                                _anchorPos;
        /// <summary>
        /// Optional second anchor. When set, a projectile that is not in free flight triggers at
        /// its position, and a laser aims at it instead of at the target.
        /// </summary>
        public Transform                                _destPos;
        /// <summary>
        /// When true, a projectile is given no trigger position and only gets its trigger delay.
        /// </summary>
        public bool                                     _freeFlight;
        /// <summary>
        /// Copied onto the laser only; projectiles and area damage ignore both tracking flags.
        /// </summary>
        public bool                                     _autoTrackDest;
        public bool                                     _autoTrackOrigin;
        /// <summary>
        /// Seconds that _timer must reach before the element engages. For example, 0.5 at 60 frames
        /// per second engages after about 30 Updates.
        /// </summary>
        public float                                    _delay;
        /// <summary>
        /// Used as the projectile's trigger delay, and only for projectiles.
        /// </summary>
        public float                                    _delayFinish;
        [HideInInspector]
        public float                                    _timer;
        [HideInInspector]
        public bool                                     _started;
        [HideInInspector]
        public bool                                     _done;

        // private vars ==============================================================
        private int                                     _numItemsToWaitFor;
        /// <summary>
        /// Latest instances taken from the pools, overwritten on every engage.
        /// </summary>
        private ActorLaser                              _dummyLaser;
        private ActorProjectile                         _dummyProjectile;
        private ActorAreaDamage                         _dummyAreaDamage;
        private Vector3                                 _dummyVector = Vector3.zero;

        /// <summary>
        /// The NUM_* values act as "none", and the _pHas* properties below test against them, so an
        /// element reads as having a kind only when its JSON set that type.
        /// </summary>
        public GameDefines.EProjectileType              _projectileType     = GameDefines.EProjectileType.NUM_PROJECTILES;
        public GameDefines.EAreaDamageType              _areaDamageType     = GameDefines.EAreaDamageType.NUM_AREA_DAMAGES;
        public GameDefines.ELaserType                   _laserType          = GameDefines.ELaserType.NUM_LASERS;

        public bool                                     _pHasProjectile     { get { return (_projectileType != GameDefines.EProjectileType.NUM_PROJECTILES); } }
        public bool                                     _pHasAreaDamage     { get { return (_areaDamageType != GameDefines.EAreaDamageType.NUM_AREA_DAMAGES); } }
        public bool                                     _pHasLaser          { get { return (_laserType != GameDefines.ELaserType.NUM_LASERS); } }


        //============================================================================
        public void EngageElement( Vector3 targetPos, EAllegiance allegiance )
        {
            // Marking the element started stops Update from advancing its timer or engaging it
            // again.
            _started = true;
            _done = false;

            // Counted from zero on each engage; every item that is actually spawned adds one.
            _numItemsToWaitFor = 0;

            // Every item is spawned at the anchor, so the method returns before spawning anything
            // when no anchor was found.
            if (_anchorPos == null)
            {
                Debug.LogWarning("ActorSpecialAttack::AttackElement::EngageElement - _anchorPos not set");
                return;
            }

            if (_pHasProjectile)
            {
                // The pool may give back null, for example when no instance is available; that
                // item is then skipped and not counted.
                PoolProjectile._pInstance.GetInstance( _projectileType, out _dummyProjectile );
                if (_dummyProjectile != null)
                {
                    _dummyProjectile.SetUpForUse(_anchorPos, _anchorPos.forward, allegiance, -1);
                    // Completion of this item is reported by its explosion.
                    _dummyProjectile._onExplode += OnItemDone;                
                    _numItemsToWaitFor++;

                    // Worked example: with no dest anchor, an anchor at (2,5,3) and a target y of
                    // 0, the trigger point is (2,0,3), straight below the anchor at the target's
                    // height.
                    if (!_freeFlight)
                    {                         
                        if (_destPos != null)
                        {
                            _dummyVector = _destPos.position;
                        }
                        else
                        {
                            _dummyVector = _anchorPos.position;
                            _dummyVector.y = targetPos.y;
                        }

                        _dummyProjectile._pTriggerPos = _dummyVector;
                    }

                    // The trigger delay is set whether or not the projectile is in free flight.
                    _dummyProjectile._pDelayTrigger = _delayFinish;
                }
            }

            if (_pHasAreaDamage)
            {
                PoolAreaDamage._pInstance.GetInstance( _areaDamageType, out _dummyAreaDamage );
                if (_dummyAreaDamage != null)
                {                    
                    // The direction points from the anchor toward the camera, flattened to the
                    // horizontal. Example: camera (0,10,-10) and anchor (0,2,0) give (0,8,-10),
                    // then (0,0,-10) after y is zeroed, then (0,0,-1) after normalising.
                    _dummyVector = GameDefines.GlobalDefines._pActiveCameraPos - _anchorPos.position;
                    _dummyVector.y = 0f;
                    _dummyVector.Normalize();
                    _dummyAreaDamage.SetUpForUse(_anchorPos, _dummyVector, allegiance, -1);

                    _dummyAreaDamage._onFinish += OnItemDone;
                    _numItemsToWaitFor++;
                }
            }

            if (_pHasLaser)
            {
                PoolLaser._pInstance.GetInstance( _laserType, out _dummyLaser );
                if (_dummyLaser != null)
                {
                    // Unit direction from the anchor to the dest anchor, or else to the target.
                    // Example: anchor (0,1,0) and target (3,1,4) give (0.6,0,0.8).
                    if (_destPos != null)
                    {
                        _dummyVector = (_destPos.position - _anchorPos.position).normalized;
                    }
                    else
                    {
                        _dummyVector = (targetPos - _anchorPos.position).normalized;
                    }

                    _dummyLaser.SetUpForUse(_anchorPos, _dummyVector, allegiance, -1);
                    _dummyLaser._pAutoTrackTargetDest   = _autoTrackDest;
                    _dummyLaser._pAutoTrackTargetOrig   = _autoTrackOrigin;
                    _dummyLaser._onFinish               += OnItemDone;
                    _numItemsToWaitFor++;
                }
            }

            // check for cases where the elements added don't actually exist yet in the pool - i.e. no instance to create...
            // - if this is the case (_numItemsToWaitFor==0) we just mark this element as done
            if (_numItemsToWaitFor == 0)
            {
                Done();
            }
        }

        //============================================================================
        public void OnItemDone()
        {
            // The count is decremented before the test, so with two items the first callback
            // leaves 1 and the second reaches 0 and calls Done.
            if (--_numItemsToWaitFor <= 0)
            {
                Done();
            }
        }

        //============================================================================
        public void Done()
        {
            // Clearing _started while setting _done puts the element in the state Update skips.
            _started    = false;
            _done       = true;
        }
    }

    //============================================================================
    // public accessors
    //============================================================================
    public static List<ActorSpecialAttack>  _pListActorSpecialAttack { get { return _specialAttacks; } }                // the full list of all ActorSpecialAttack's present in the scene currently
    /// <summary>
    /// Returns this class's own counter id, not the base _pIdActor that the lookup methods below
    /// compare.
    /// </summary>
    public int                              _pIdActorSpecialAttack  { get { return _idSpecialAttack; } }                // gets this instance's idPickup, a unique id for the item
    public bool                             _pIsPlaying             { get { return _isPlaying; } }
    public bool                             _pIsFinished            { get { return _isFinished; } }
    /// <summary>
    /// Write-only; Update passes the current value to each element as it engages, so a change here
    /// affects elements that have not engaged yet.
    /// </summary>
    public Vector3                          _pTargetPos             { set { _targetPos = value; } }
    public GameDefines.ESpecialAttackType   _pSpecialAttackType     { get { return (_type); } }


    //============================================================================
    // 
    //============================================================================
    public static bool FindActorSpecialAttack(int idActorSpecialAttack, ref ActorSpecialAttack foundSpecialAttack)
    {
        // Linear scan comparing the base actor id. foundSpecialAttack is left unchanged when
        // nothing matches.
        foreach (ActorSpecialAttack item in _pListActorSpecialAttack)
        {
            if (item == null)
            {
                continue;
            }

            if (item._pIdActor == idActorSpecialAttack)
            {
                foundSpecialAttack = item;
                return true;
            }
        }
        return false;
    }

    //============================================================================
    // 
    //============================================================================
    public static bool DoesActorIdBelongToActorSpecialAttack(int idActor)
    {
        // Same scan as FindActorSpecialAttack, reporting only whether a match exists.
        foreach (ActorSpecialAttack item in _pListActorSpecialAttack)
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
    // return all
    //============================================================================
    public static void ReturnAllSpecialAttacks()
    {
        if (_pListActorSpecialAttack == null)
        {
            return;
        }

        for (int i = 0; i < _pListActorSpecialAttack.Count; ++i)
        {
            if (_pListActorSpecialAttack[i] == null)
            {
                continue;
            }

            // Only instances still in use are handed back through their ReturnActor.
            if (_pListActorSpecialAttack[i]._inUse)
            {
                _pListActorSpecialAttack[i].ReturnActor();
            }
        }
    }

    //============================================================================
    // Awake here
    //============================================================================
    protected override void Awake()
    {
        // The base Awake runs before registration.
        base.Awake();

        // add this actor to the list of scene specialAttacks for ease of access during runtime
        if (_specialAttacks.Contains(this) == false)
        {
            // The Contains check gives each instance exactly one id. Ids count up from 0 in the
            // order instances wake.
            _specialAttacks.Add(this);
            _idSpecialAttack = NEXT_ID_ACTOR_SPECIALATTACK++;
        }        
    }


    //============================================================================
    // Update
    //============================================================================
    protected override void Update()
    {
        // The base update runs every frame, even while this attack is idle.
        base.Update();

        if (_inUse == false)
        {
            return;
        }

        if (_isPlaying == false)
        {
            return;
        }

        if (_isFinished)
        {
            return;
        }

        if (_elements == null)
        {
            return;
        }

        // Starts as true; any non-null element that is not done clears it, and null entries count
        // as done. An empty list therefore finishes on the first Update that reaches this point.
        bool allElementsDone = true;
        for (int i = 0; i < _elements.Count; i++)
        {
            if (_elements[i] == null)
            {
                continue;
            }

            if (_elements[i]._done)
            {
                continue;
            }
            allElementsDone = false;

            if (_elements[i]._started == false)
            {
                // The timer only runs while the element waits. A delay of 0 engages on the first
                // Update after StartAttack.
                _elements[i]._timer += Time.deltaTime;
                if (_elements[i]._timer >= _elements[i]._delay)
                {
                    _elements[i].EngageElement(_targetPos, _allegiance);
                }
            }
        }

        // Elements engaged this frame are not done yet, so the attack is finished only on a later
        // frame after every item has reported back.
        _isFinished = allElementsDone;
    }    

    //============================================================================
    // OnDestroy
    //============================================================================
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Keeps the static registry free of destroyed instances.
        _specialAttacks.Remove( this );
    }

    //============================================================================
    // Initialise
    //============================================================================
    public override void Initialise()
    {
        base.Initialise();
    }

    //============================================================================
    // StartAttack
    //============================================================================
    public void StartAttack( Vector3 targetPos)
    {
        // Playback starts here; elements begin counting their delays on the next Update.
        _isPlaying  = true;
        _targetPos  = targetPos;

        // With no elements nothing could ever mark the attack done, so _pIsFinished reports true
        // at once.
        if (_elements == null)
        {
            _isFinished = true;
        }

        // The sound is fired only when a group was read from the JSON and the manager exists.
        if (_soundGroup != GameDefines.GlobalDefines._cEmptyString && SFXTriggerManager.Instance != null)
            SFXTriggerManager.Instance.Fire( _soundGroup, null );

        // Moves the actor onto the target while keeping its current facing. The anchors are found
        // as children of this transform, so the spawn points move with it.
        Teleport( _targetPos, transform.forward );
    }

    //============================================================================
    // return to owning pool
    //============================================================================
    public override void ReturnActor()
    {
        // Clearing the in-use flag first stops Update from doing any more work, whichever return
        // path follows.
        _inUse = false;

        // Falls back to the base return when no special attack pool exists.
        if (PoolSpecialAttack._pInstance == null)
        {
            base.ReturnActor();
            return;
        }

        // The pool finds the instance by its type and this class's own id.
        PoolSpecialAttack._pInstance.FreeInstance(_type, _idSpecialAttack);
    }

    //============================================================================
    // SetUpForUse
    //============================================================================
    public void SetUpForUse( Transform target, EAllegiance allegiance )
    {
        // Placed at the target facing world forward, then turned by a random 0 to 360 degrees
        // about its up axis, which rotates the whole anchor layout.
        Teleport( target.position, Vector3.forward ); 
        transform.Rotate( Vector3.up, Random.Range(0f, 360f) );

        // Stored here and handed to each element when it engages.
        _allegiance = allegiance;
        gameObject.SetActive( true );
    }

    //============================================================================
    // Reset
    //============================================================================
    public void Reset()
    {
        // Reset does not touch _targetPos or the looked-up data, so a reused instance keeps its
        // elements and sound group.
        _allegiance = EAllegiance.NEUTRAL;

        _isPlaying  = false;
        _isFinished = false;

        // reset the elements
        if (_elements != null)
        {
            for (int i = 0; i < _elements.Count; i++)
            {
                if (_elements[i] == null)
                {
                    continue;
                }

                // Returning every element to waiting lets the next StartAttack replay the full
                // sequence with the original delays.
                _elements[i]._timer = 0f;
                _elements[i]._started = false;
                _elements[i]._done  = false;
            }
        }
    }

    //============================================================================
    // Cache any expensive/slow effects needed for this attack, usually so at the level
    // initilisation stage
    //============================================================================
    public void PremakeInstanceEffects()
    {
        // Nothing is pre-made when the lookup found no elements.
        if (_elements == null)
        {
            return;
        }

        for (int i = 0; i < _elements.Count; i++)
        {
            if (_elements[i] == null)
            {
                continue;
            }

            if (_elements[i]._pHasProjectile)
            {
                // One instance is requested per element and per kind, so two elements with the
                // same projectile type make two requests.
                PoolProjectile._pInstance.PreMakeInstance( _elements[i]._projectileType, 1 );
            }

            if (_elements[i]._pHasAreaDamage)
            {
                PoolAreaDamage._pInstance.PreMakeInstance( _elements[i]._areaDamageType, 1 );
            }

            if (_elements[i]._pHasLaser)
            {
                PoolLaser._pInstance.PreMakeInstance( _elements[i]._laserType, 1 );
            }
        }
    }



    //============================================================================
    //============================================================================
    protected override void UpdateInCameraView()
    {
        // Without an active camera the visibility flags keep their previous values.
        if (GameDefines.GlobalDefines._pActiveCamera == null)
        {
            return;
        }

        // Part: just need (any) part of it visible
        _dummyVec1 = transform.position;
        // Only the transform's pivot point is tested against the viewport.
        _isInCameraViewPart = GameDefines.GlobalDefines._pActiveCamera.IsInViewport(ref _dummyVec1);

        // Full: need the whole thing visible - only implement this if it is needed!
        // - for SpecialAttack, will assume it doesnt need this, so will set 'full'=='part'
        _isInCameraViewFull = _isInCameraViewPart;
    }

    //============================================================================
    // 
    //============================================================================
    protected override void LookUpDataForActorTypeClass()
    {
        // The lookup runs at most once per instance.
        if (_hasLookedUpData)
        {
            return;
        }

        // The return comes before the flag is set, so an out-of-range type is checked again on
        // each call.
        if ((int)_type >=(int)GameDefines.ESpecialAttackType.NUM_SPECIALATTACKS)
        {
            return;
        }

        // Setting the flag before the load means this instance does not repeat a load that failed.
        _hasLookedUpData = true;

        // check if the json file is loaded yet
        if (_dataSpecialAttacksAll == null)
        {
            // Resources.Load returns null when no such asset exists; the shared data then stays
            // null.
            TextAsset dataFile = Resources.Load( JSON_FILENAME_SPECIALATTACKS, typeof(TextAsset) ) as TextAsset;
            if (dataFile == null)
            {
                return;
            }

            _dataSpecialAttacksAll = Extensions.LoadJson( dataFile.text );

            if (_dataSpecialAttacksAll == null)
            {
                return;
            }
        }

        // work out the part of the json file we need: _typeActorDescription
        _dataActor = _dataSpecialAttacksAll.TryGet( _type.ToString() );
        // Entries are keyed by the enum member name, so each member needs a matching key in the
        // JSON file.
        if (_dataActor == null)
        {
            Debug.LogWarning( "ActorPickUp::ActorSpecialAttack - no data for this type in file, it'll only have default values: " + _type.ToString() );
            return;
        }

        // work out the details of each element in the attack
        _dummyData = _dataActor.TryGet( JSNNODE_ELEMENTS );
        // When Elements is missing or not an array, _elements stays null and StartAttack finishes
        // the attack at once.
        if (_dummyData != null && _dummyData.IsArray == true)
        {
            // Null entries are skipped, so the list can be shorter than the JSON array and its
            // indices need not match the array's.
            _elements = new List<AttackElement>(_dummyData.Count);

            for (int i = 0; i < _dummyData.Count; i++)
            {
                if (_dummyData[i] == null)
                {
                    continue;
                }

                // A new element starts with no types, no anchors, zero delays and all flags false;
                // only keys present in the entry change these.
                AttackElement dummyElement = new AttackElement();

                // work out all the variables for this element
                _dummyData2 = _dummyData[i].TryGet(JSNNODE_TYPE_PROJECTILE);
                if (_dummyData2 != null)
                {
                    dummyElement._projectileType = PoolProjectile.GetTypeFromString( (string)_dummyData2 );
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_TYPE_AREA_DAMAGE);
                if (_dummyData2 != null)
                {
                    dummyElement._areaDamageType = PoolAreaDamage.GetTypeFromString( (string)_dummyData2 );
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_TYPE_LASER);
                if (_dummyData2 != null)
                {
                    dummyElement._laserType = PoolLaser.GetTypeFromString( (string)_dummyData2 );
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_POS_ANCHOR);
                // An empty name is ignored. A name with no matching child makes transform.Find
                // return null, leaving the anchor unset.
                if (_dummyData2 != null && (string)_dummyData2 != GameDefines.GlobalDefines._cEmptyString)
                {
                    dummyElement._anchorPos = transform.Find(PREFIX_ANCHOR_CHILD + (string)_dummyData2);
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_POS_DEST);
                if (_dummyData2 != null && (string)_dummyData2 != GameDefines.GlobalDefines._cEmptyString)
                {
                    dummyElement._destPos = transform.Find(PREFIX_ANCHOR_CHILD + (string)_dummyData2);
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_FREE_FLIGHT);
                if (_dummyData2 != null)
                {
                    dummyElement._freeFlight = (bool)_dummyData2;
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_AUTOTRACK_DEST);
                if (_dummyData2 != null)
                {
                    dummyElement._autoTrackDest = (bool)_dummyData2;
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_AUTOTRACK_ORIG);
                if (_dummyData2 != null)
                {
                    dummyElement._autoTrackOrigin = (bool)_dummyData2;
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_DELAY_START);
                if (_dummyData2 != null)
                {
                    // A missing DelayStart leaves the delay at 0, so the element engages on the
                    // first Update of playback.
                    dummyElement._delay = (float)_dummyData2;
                }

                _dummyData2 = _dummyData[i].TryGet(JSNNODE_DELAY_END);
                if (_dummyData2 != null)
                {
                    dummyElement._delayFinish = (float)_dummyData2;
                }

                // An element that names no type is still added. When it engages with an anchor it
                // spawns nothing and is marked done at once.
                _elements.Add(dummyElement);
            }
        }



        // get the audio
        _dummyData = _dataActor.TryGet( "SoundGroup" );
        // The sound group name is read directly from the type entry, not from an element.
        if (_dummyData != null)
        {
            _soundGroup = (string)_dummyData;
        }

        // collider's not needed - a special attack will spawn lots of particles/colliders of its own
    }

    //============================================================================
    // callback for editor to display collision info
    //============================================================================
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if (_renderDebugInfoSpecialAttack == false)
        {
            return;
        }
    }
};
