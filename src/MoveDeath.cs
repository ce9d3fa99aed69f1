/*
 * Plays a fighter's death with a slow-motion effect. Start reads the knockback data from the hit
 * manager, raises the death animator flag and drops the global time scale to 0.1. UpdatePlaying
 * ramps the time scale back to 1 and ends the move once the landing clip is 80 percent played.
 * Meanwhile, FixedUpdatePlaying slides, turns and drops the body until the landing state is
 * reached. OnFinishAndAbort restores normal time, spawns a KO text effect near the fighter and
 * tells the owner it has died.
 */
using UnityEngine;
using GameDefines;

public class MoveDeath : MoveFighter
{
    public const int    MOVE_PRIORITY       = 8;
    public const uint   MOVE_STATIC_HASH    = 4147786790U; // MoveDeath.GetHash32();
    
    private const float ANG_VEL_TURN_RAD_BASE       = ( 180f * GlobalDefines.DEG_2_RAD );
    /// <summary>
    /// Inverse of the 1.5 seconds, measured by _timeSinceStartReal, that the slow-motion ramp
    /// takes.
    /// </summary>
    private const float TIME_SLOW_MO_INV            = ( 2.0f / 3.0f );
    private const float TIMESCALE_START             = 0.1f;
    private const float TIMESCALE_START_PFX         = 0.85f;

    private bool _hasCompleted;
    private float _impulseSpeed;
    private float _angVelTurnRad = ANG_VEL_TURN_RAD_BASE;
    private Vector3 _dirOfDamage = Vector2.zero;
    private float _timescale = 1f;

    private bool _shouldUpdatePosAndOri = true;
    private Vector3 _dummyVector = Vector2.zero;

    public MoveDeath( MovementSystemFighter movementSystem ):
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

        _impulseSpeed = _pHitManager._pImpulseOfLastCrumple;

        _dirOfDamage = _pHitManager._pDirOfDamage;
        _dirOfDamage.y = 0f;
        _dirOfDamage.Normalize();
        
        // Same turn rate rule as a crumple: 180 degrees per second times the impulse, never less
        // than 1.
        _angVelTurnRad = ( ANG_VEL_TURN_RAD_BASE * Mathf.Max( 1f, _impulseSpeed ) );
		if ( base.Start() == true )
        {
            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_DEATH, true );
            }

            _timescale = TIMESCALE_START;
            // The global time scale set here affects every system using scaled time until
            // UpdatePlaying raises it or OnFinishAndAbort restores 1.
            Time.timeScale = _timescale;
            
            return ( true );
        }
    
ErrorReturn:
        return ( false );
    }
    protected override void OnFinishAndAbort()
    {
        if ( _pHasAnimatorValid == true )
        {
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_DEATH, false );
        }

        _dummyVector = _actorFighterOwner._pTargetPos;
        // Places the text 10 percent of the way from the target position toward the active camera,
        // reusing TIMESCALE_START as the fraction, then lifts it half a unit; e.g. target (0,1,0)
        // with camera (0,1,-10) gives (0,1.5,-1).
        _dummyVector = _dummyVector - ( ( _dummyVector - GlobalDefines._pActiveCameraPos ) * TIMESCALE_START );
        _dummyVector.y += 0.5f;
        PoolFx._pInstance.FireInstance( EFxType.TEXT_KO, _dummyVector );

        if ( _pHasOwnerValid == true )
        {
            _actorFighterOwner.OnDeath( false );
        }
        
        // Time scale returns to 1 whether the move finished or was aborted.
        Time.timeScale = 1f;
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();
        
        if ( _pHasOwnerValid == false ) { goto SystemEnd; }
        // While the pause screen is active the ramp is skipped, so Time.timeScale is left as it
        // is.
        if ( GlobalDefines._pPauseScreenActive == true ) { goto SystemEnd; }
        
        // A linear ramp from 0.1 at the start to 1 after 1.5 seconds; e.g. at 0.75 s it is 0.1 +
        // 0.9 × 0.5 = 0.55, and the clamp holds it at 1 after that.
        _timescale = TIMESCALE_START + ( ( 1f - TIMESCALE_START ) * ( _timeSinceStartReal * TIME_SLOW_MO_INV ) );
        _timescale = Mathf.Clamp( _timescale, TIMESCALE_START, 1f );
        Time.timeScale = _timescale;
        
        // The ramp sits above this check, so it keeps running after completion until the move is
        // actually finished.
        if ( _hasCompleted == true ) { goto SystemEnd; }
        if ( _pHasMoveSysValid == false ) { goto SystemEnd; }
        if ( _pHasAnimatorValid == false ) { goto SystemEnd; }

        if ( _pMoveSys.IsBlendingOrInAnimatorState( GlobalDefines.ANIM_STATE_BASE_DEATH_INTO ) == true )
        {
            // The death flag is cleared as soon as the entry state is reached or blending in, so
            // it is held only long enough to start the sequence.
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_DEATH, false );
        }

        if ( _pMoveSys.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_DEATH_LAND ) == true )
        {
            // Completion at 0.8 ends the move before the landing clip has fully played.
            if ( _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).normalizedTime >= 0.8f )
            {
                _hasCompleted = true;
            }
        }
        
SystemEnd:
		return;
    }
    protected override void FixedUpdatePlaying()
    {
        base.FixedUpdatePlaying();

        if ( _hasCompleted == true ) { goto SystemEnd; }
        if ( _pHasOwnerValid == false ) { goto SystemEnd; }
        if ( _pHasMoveSysValid == false ) { goto SystemEnd; }
        if ( GlobalDefines._pPauseScreenActive == true ) { goto SystemEnd; }
        
        // Sliding and turning stop once the landing state is entered or being blended into.
        _shouldUpdatePosAndOri = ( _pMoveSys.IsBlendingOrInAnimatorState( GlobalDefines.ANIM_STATE_BASE_DEATH_LAND ) == false );
        if ( _shouldUpdatePosAndOri == true )
        {
            _actorOwner._pForward = Vector3.RotateTowards( _actorOwner._pForward, -_dirOfDamage, ( _angVelTurnRad * Time.fixedDeltaTime ), 0f );
            
            _dummyVector = _actorOwner._pPosition;
            
            _dummyVector += ( _dirOfDamage * ( _impulseSpeed * Time.fixedDeltaTime ) );
            
            if ( _pHasControllerValid == true )
            {
                if ( _pController._pMapData != null )
                {
                    if ( _pController._pMapData._yMin < _actorFighterOwner._pPosition.y )
                    {
                        // The same 18 units per second fall as a crumple, applied only while above
                        // the map floor.
                        _dummyVector.y -= ( ( 1.5f * 12f ) * Time.fixedDeltaTime );
                    }
                }
            }
            
            _actorFighterOwner._pPosition = _dummyVector;
            _dummyVector = Vector3.zero;
        }
        
SystemEnd:
		return;
    }
}
