/*
 * Carries a fighter off and back onto the arena for a tag-team swap. MoveSwapOut sends the fighter
 * toward its team's swap position at a fixed speed while spinning it, and marks the player side as
 * having tagged. On finish it stops the fighter fighting, resets its brain behaviours and halts
 * its movement. MoveSwapIn drops the fighter straight down to the map floor, at a speed chosen so
 * the fall takes a configurable time. It ends once the fighter has arrived and the swap-in clip
 * has played through, or sooner if a counter sees the fighter stop moving. Both moves set
 * _pIsSwapping for their duration and clear controller movement when they start.
 */
using UnityEngine;
using GameDefines;

public class MoveSwapOut : MoveFighter
{
    public const int    MOVE_PRIORITY       = 6;
    public const uint   MOVE_STATIC_HASH    = 4170476576U; // MoveSwapOut.GetHash32();
    
    private const float SPEED_MOVE_UP_DEFAULT = 25f;
    private const float RANGE_ARRIVAL = 0.25f;
    private const float SPEED_ROTATION = 400f;
    private const string SFX_SWAP_SWITCH = "SWAP_Switch";

    private bool _complete;
    private float _speedAscent = SPEED_MOVE_UP_DEFAULT;
    private Vector3 _destination = Vector3.zero;

    public MoveSwapOut( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }

	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); } }
    /// <summary>
    /// A move whose owner is no longer valid reports itself as complete.
    /// </summary>
    public override bool _pHasCompleted { get { if ( _pHasOwnerValid == false ) { return ( true ); } return ( _complete ); } }
    
	public override void InitialiseData()
	{
		base.InitialiseData();
        
SystemEnd:
		return;
	}
	public override bool Start()
	{
        if ( _pHasOwnerValid == false ) { goto ErrorReturn; }

        _complete = false;

        if ( ManagerPositions._pInstance == null ) { goto ErrorReturn; }
        if ( _actorFighterOwner._pBrain == null ) { goto ErrorReturn; }
        
		if ( base.Start() == true )
        {
            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_SWAP_OUT, true );
            }

            _actorFighterOwner._pIsSwapping = true;

            // Player fighters head to the player swap position; every other allegiance goes to the
            // enemy position.
            _destination = ( _actorFighterOwner._pBrain._pAllegiance == EAllegiance.PLAYER ) ? ManagerPositions._pInstance._pTeamPosSwapPlayer :
                                                                                               ManagerPositions._pInstance._pTeamPosSwapEnemy;
            
            if ( _actorFighterOwner._pBrain._pAllegiance == EAllegiance.PLAYER )
            {
                GlobalDefines._taggedTeamMate = true;
            }
            
            if ( _pHasControllerValid == true )
            {
                _pController.ClearAllMovement();
            }

            if ( SFXTriggerManager.Instance != null )
            {
                SFXTriggerManager.Instance.Fire( SFX_SWAP_SWITCH, null );
            }
            
            return ( true );
        }
    
ErrorReturn:
        return ( false );
    }
    protected override void OnFinishAndAbort()
    {
        if ( _pHasAnimatorValid == true )
        {
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_SWAP_OUT, false );
        }

        if ( _actorFighterOwner != null )
        {
            // Finishing or aborting the swap-out takes the fighter out of the fight and clears its
            // swapping flag before the base cleanup runs.
            _actorFighterOwner._pIsFighting = false;
            _actorFighterOwner._pIsSwapping = false;

            if ( _actorFighterOwner._pBrain != null )
            {
                _actorFighterOwner._pBrain.RevertToDefaultBehaviours();
            }
            
            _actorFighterOwner.StopAllMovement();
        }
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();

        if ( _pHasOwnerValid == false ) { goto SystemEnd; }
        
        // Completion is recomputed every update from the distance to the destination, using
        // RANGE_ARRIVAL of 0.25 units.
        _complete = GlobalDefines.IsApproximately( _destination, _actorFighterOwner._pPosition, RANGE_ARRIVAL );

SystemEnd:
		return;
    }
    protected override void FixedUpdatePlaying()
    {
        base.FixedUpdatePlaying();
    
        // MoveTowards never overshoots the destination; at 25 units per second and a 0.02 s fixed
        // step, the fighter covers 0.5 units per step.
        _actorFighterOwner._pPosition = Vector3.MoveTowards( _actorFighterOwner._pPosition, _destination, ( _speedAscent * Time.fixedDeltaTime ) );
        // Transform.Rotate takes degrees, so the fighter spins 400 degrees per second about its up
        // axis while travelling.
        _actorFighterOwner.transform.Rotate( Vector3.up, SPEED_ROTATION * Time.fixedDeltaTime );
    }
}

public class MoveSwapIn : MoveFighter
{
    public const int    MOVE_PRIORITY       = 6;
    public const uint   MOVE_STATIC_HASH    = 630675429U; // MoveSwapIn.GetHash32();

    /// <summary>
    /// Number of updates with an unchanged position that force the swap-in to complete.
    /// </summary>
    private const int NUM_SAFTEY_CATCHES    = 5;
    private const float RANGE_ARRIVAL       = 0.15f;
    private const string SFX_SWAP_LAND = "SWAP_Land";

    private bool _complete;
    private int _safteyCount;
    /// <summary>
    /// Default landing time in seconds; InitialiseData replaces it when the actor data holds a
    /// "Swap_LandTime" entry.
    /// </summary>
    private float _timeToLand = 0.5f;
    private float _speedDescent = 1f;
    private Vector3 _destination = Vector3.zero;
    private Vector3 _lastPosition = Vector3.zero;

    public MoveSwapIn( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }

	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); } }
    public override bool _pHasCompleted { get { if ( _pHasOwnerValid == false ) { return ( true ); } return ( _complete ); } }
    
	public override void InitialiseData()
	{
		base.InitialiseData();

        if ( _pHasOwnerValid == true )
        {
            if ( _actorFighterOwner._pDataActor != null )
            {
                LitJson.JsonData data = _actorFighterOwner._pDataActor.TryGet( "Swap_LandTime" );
                // A missing entry keeps the 0.5 second default.
                if ( data != null )
                {
                    _timeToLand = (float)data;
                }
            }
        }
        
SystemEnd:
		return;
	}
	public override bool Start()
	{
        if ( _pHasOwnerValid == false ) { goto ErrorReturn; }

        _complete = false;
        _safteyCount = 0;
        
        if ( ManagerPositions._pInstance == null ) { goto ErrorReturn; }
        if ( _actorFighterOwner._pBrain == null ) { goto ErrorReturn; }
        if ( _actorFighterOwner._pMapData == null ) { goto ErrorReturn; }
        
		if ( base.Start() == true )
        {
            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_SWAP_IN, true );
            }

            _actorFighterOwner._pIsSwapping = true;

            _destination = _actorFighterOwner._pPosition;
            // The destination is directly below the current position, at the map's minimum height.
            _destination.y = _actorFighterOwner._pMapData._yMin;
            _lastPosition = _actorFighterOwner._pPosition;

            float distance = ( _actorFighterOwner._pPosition - _destination ).magnitude;
            // The speed is chosen so the descent takes _timeToLand; e.g. 5 units above the floor
            // with 0.5 s gives 10 units per second, while a fighter already on the floor gets 0.
            _speedDescent = ( distance / _timeToLand );
            
            if ( _pHasControllerValid == true )
            {
                _pController.ClearAllMovement();
            }
            
            return ( true );
        }
    
ErrorReturn:
        return ( false );
    }
    protected override void OnFinishAndAbort()
    {
        if ( _pHasAnimatorValid == true )
        {
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_SWAP_IN, false );
        }

        if ( _actorFighterOwner != null )
        {
            _actorFighterOwner._pIsSwapping = false;
        }

        // The landing sound fires on both finish and abort.
        if ( SFXTriggerManager.Instance != null )
        {
            SFXTriggerManager.Instance.Fire( SFX_SWAP_LAND, null );
        }
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();

        if ( _pHasAnimatorValid == false ) { goto SystemEnd; }
        if ( _pHasMoveSysValid == false ) { goto SystemEnd; }

        _actorFighterOwner._pPosition = Vector3.MoveTowards( _actorFighterOwner._pPosition, _destination, ( _speedDescent * Time.deltaTime ) );

        // Squared distances avoid a square root, since 0.15 squared is 0.0225; arriving is not
        // enough on its own, because the swap-in clip must also have played through.
        if ( ( ( _actorFighterOwner._pPosition - _destination ).sqrMagnitude <= ( RANGE_ARRIVAL * RANGE_ARRIVAL ) ) &&
             ( _pMoveSys.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_SWAP_IN ) == true ) )
        {
            if ( _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).normalizedTime >= 1f )
            {
                _complete = true;
            }
        }
        
        // The count is reset only in Start, so five updates without movement in total, such as
        // during a zero-speed descent, end the move even if the clip has not finished.
        if ( _actorFighterOwner._pPosition == _lastPosition )
        {
            ++_safteyCount;

            if ( _safteyCount >= NUM_SAFTEY_CATCHES )
            {
                Debug.LogWarning( "MoveSwapIn - EXITING WITH SAFTEY CATCH" );
                _complete = true;
            }
        }

        // Stored after the checks, so the next update compares against this update's final
        // position.
        _lastPosition = _actorFighterOwner._pPosition;
        
SystemEnd:
		return;
    }
    protected override void FixedUpdatePlaying()
    {
        base.FixedUpdatePlaying();

    }
}
