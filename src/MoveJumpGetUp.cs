/*
 * Plays an in-air crumple and its recovery. Start refuses while the fighter is jumping; otherwise
 * it raises the air-crumple animator flag. UpdatePlaying marks the move complete as soon as the
 * animator is in, or blending into, the base movement state, and OnFinishAndAbort clears the flag
 * again.
 */
using UnityEngine;
using GameDefines;

public class MoveJumpGetUp : MoveFighter
{
    public const int    MOVE_PRIORITY       = 3;
    public const uint   MOVE_STATIC_HASH    = 3793731306U; // MoveJumpGetUp.GetHash32();

    private bool _hasCompleted;

    public MoveJumpGetUp( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }
	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); } }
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
        
        _hasCompleted = false;
		if ( base.Start() == true )
        {
            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_AIRCRUMPLE, true );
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
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_AIRCRUMPLE, false );
        }
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();
        
        if ( _hasCompleted == true ) { goto SystemEnd; }
        if ( _pHasOwnerValid == false ) { goto SystemEnd; }
        if ( _pHasMoveSysValid == false ) { goto SystemEnd; }

        // Completion is tied to the return to ordinary movement, so the move lasts as long as the
        // animator takes to get there; once set, it stays set until the next Start.
        if ( _pMoveSys.IsBlendingOrInAnimatorState( GlobalDefines.ANIM_STATE_BASE_MOVEMENT ) == true )
        {
            _hasCompleted = true;
        }
        
SystemEnd:
		return;
    }
}
