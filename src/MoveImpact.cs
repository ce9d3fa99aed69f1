/*
 * Plays a short hit reaction while keeping the fighter pulled down toward the floor. Start raises
 * the impact animator flag. UpdatePlaying first waits for the animator to reach the impacts state,
 * then completes the move on the first update after it has left that state. Every update also
 * lowers the fighter by 18 units per second while it is above the map's minimum height.
 */
using UnityEngine;
using GameDefines;

public class MoveImpact : MoveFighter
{
    public const int    MOVE_PRIORITY       = 6;
    public const uint   MOVE_STATIC_HASH    = 3401725396U; // MoveImpact.GetHash32();

    /// <summary>
    /// Set once the impacts state is reached and kept until the next Start; without it, the move
    /// would count as complete before the animation had even begun.
    /// </summary>
    private bool _hasFinishedBlendInto;
    private bool _hasCompleted;

    private Vector3 _dummyVector = Vector3.zero;

    public MoveImpact( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }
	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); }}
    public override bool _pHasCompleted { get { return ( _hasCompleted ); } }
    
	public override void InitialiseData()
	{
		base.InitialiseData();
        
SystemEnd:
		return;
	}
	public override bool Start()
	{
        if ( _pHasOwnerValid == false ) { goto ErrorReturn; }
		if ( _pSystemsCheckFull == false ) { goto ErrorReturn; }
        if ( _pMoveSysFighter._pIsJumping == true ) { goto ErrorReturn; }
        
        _hasFinishedBlendInto = false;
        _hasCompleted = false;
		if ( base.Start() == true )
        {
            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_IMPACT, true );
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
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_IMPACT, false );
        }
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();

        if ( _pHasOwnerValid == false ) { goto SystemEnd; }
        if ( _pHasMoveSysValid == false ) { goto SystemEnd; }
        
        if ( _hasFinishedBlendInto == false )
        {
            // Once true this is no longer re-evaluated, so a later exit from the state is what
            // ends the move.
            _hasFinishedBlendInto = _pMoveSys.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_IMPACTS );
        }
        
        if ( ( _hasFinishedBlendInto == true ) &&
             ( _pMoveSys.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_IMPACTS ) == false ) )
        {
            _hasCompleted = true;
        }

        // The fall here uses frame time in UpdatePlaying rather than fixed time, and it keeps
        // applying after completion until the move is finished.
        if ( _pHasControllerValid == true )
        {
            if ( _pController._pMapData != null )
            {
                _dummyVector = _actorOwner._pPosition;
                
                if ( _pController._pMapData._yMin < _actorFighterOwner._pPosition.y )
                {
                    _dummyVector.y -= ( ( 1.5f * 12f ) * Time.deltaTime );
                }

                _actorFighterOwner._pPosition = _dummyVector;
                _dummyVector = Vector3.zero;
            }
        }

SystemEnd:
		return;
    }
}
