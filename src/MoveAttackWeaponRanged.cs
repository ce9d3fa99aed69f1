/*
 * Runs one ranged weapon shot, first turning the fighter toward its target when needed. Start
 * measures the flat angle between the current facing and the direction to the target. It then
 * picks the plain fire animation or, for 40 degrees or more, the orienting variant. While the
 * animator is in the orient state, UpdatePlaying turns the fighter at a rate that spreads the
 * angle over that state's length, and the move completes once the fire state has played through.
 * OnFinishAndAbort clears both fire flags and removes the weapon once its shots are spent.
 */
using UnityEngine;
using GameDefines;

public class MoveAttackWeaponRanged : MoveFighter
{
    public const int    MOVE_PRIORITY       = 2;
    public const uint   MOVE_STATIC_HASH    = 1585824982U; // MoveAttackWeaponRanged.GetHash32();
    
    /// <summary>
    /// Threshold in radians, compared with _angleToRotateRad in Start to choose the orienting
    /// animation.
    /// </summary>
    private const float ANGLE_TO_WARRENT_ORIENTATION_STAGE_RAD              = ( 40f * GlobalDefines.DEG_2_RAD );

    private bool _hasCompleted;
    private float _angleToRotateRad;
    /// <summary>
    /// 98989896 is a marker meaning the turn rate has not yet been worked out for this shot; Start
    /// resets it and the first orient-state update replaces it.
    /// </summary>
    private float _angVelRadPerSec = 98989896f;
    private Vector3 _dirToRotateTo = Vector3.forward;
    private ActorWeaponRanged _weapon;

    public MoveAttackWeaponRanged( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }
	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); }}
    public override bool _pAllowsInput { get { return ( false ); } }
    /// <summary>
    /// The shot cannot be aborted, and it blocks both movement and orientation input for its whole
    /// length.
    /// </summary>
    public override bool _pCanAbort { get { return ( false ); } }
    public override bool _pAllowsMovement { get { return ( false ); } }
    public override bool _pAllowsOrientation { get { return ( false ); } }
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
        if ( _actorFighterOwner._pCanUseWeapons == false ) { goto ErrorReturn; }
        if ( _actorFighterOwner._pHasWeaponRanged == false ) { goto ErrorReturn; }
        if ( _pMoveSysFighter._pIsJumping == true ) { goto ErrorReturn; }
        
        _hasCompleted = false;
		if ( base.Start() == true )
        {
            _weapon = (ActorWeaponRanged)_actorFighterOwner._pWeapon;
            if ( _weapon == null ) { goto ErrorReturn; }

            if ( _actorFighterOwner._pHasTargetValid == true )
            {
                _dirToRotateTo = _actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat;
                // Vector3.Angle returns unsigned degrees from 0 to 180, converted to radians next;
                // e.g. a target 90 degrees to the side gives about 1.571 rad, above the 0.698 rad
                // threshold, so the orienting animation plays.
                _angleToRotateRad = Vector3.Angle( _dirToRotateTo, _actorFighterOwner._pForward );
                _angleToRotateRad *= GlobalDefines.DEG_2_RAD;
            }
            else
            {
                // With no valid target the fighter keeps its facing, and a zero angle always
                // selects the plain fire animation.
                _dirToRotateTo = _actorFighterOwner._pForward;
                _angleToRotateRad = 0f;
            }
            
            if ( _pHasAnimatorValid == true )
            {
                if ( _angleToRotateRad >= ( ANGLE_TO_WARRENT_ORIENTATION_STAGE_RAD ) )
                {
                    _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_FIRE_GUN_ORI, true );
                }
                else
                {
                    _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_FIRE_GUN, true );
                }
            }

            _angVelRadPerSec = 98989896f;
            
            return ( true );
        }
    
ErrorReturn:
        return ( false );
    }
    protected override void OnFinishAndAbort()
    {
        if ( _pHasAnimatorValid == true )
        {
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_FIRE_GUN_ORI, false );
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_FIRE_GUN, false );
        }

        // Once the shot count reaches zero or below, the weapon is taken from the fighter.
        if ( ( _pHasOwnerValid == true ) &&
             ( _weapon._pNumShotsLeft <= 0 ) )
        {
            _actorFighterOwner.RemoveWeapon();
        }

        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();
        
        if ( _pSystemsCheckFull == false ) { goto SystemEnd; }

        // Only the fire state can end the move; the orient state only turns the fighter.
        if ( ( _pMoveSysFighter.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_ATTACKSHOOT_FIRE ) == true ) )
        {
            if ( _pAnimator.IsInTransition( GlobalDefines.ANIM_LAYERINDEX_BASE ) == false )
            {
                if ( _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).normalizedTime >= 1f )
                {
                    _hasCompleted = true;
                }
            }
        }
        else if ( _pMoveSysFighter.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_ATTACKSHOOT_ORIENT ) == true )
        {
            if ( _angVelRadPerSec == 98989896f )
            {
                if ( _angleToRotateRad == 0f )
                {
                    _angVelRadPerSec = 0f;
                }
                else
                {
                    // The turn rate is the full angle divided by the orient clip's length, so the
                    // turn ends with the clip; e.g. 1.571 rad over a 0.5 s clip gives about 3.14
                    // rad per second.
                    _angVelRadPerSec = _angleToRotateRad / _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).length;
                }
            }
        
            // RotateTowards with a magnitude delta of 0 only changes direction, by at most rate
            // times frame time in each update.
            _actorOwner._pForward = Vector3.RotateTowards( _actorOwner._pForward, _dirToRotateTo, ( _angVelRadPerSec * Time.deltaTime ), 0f );
        }
        
SystemEnd:
		return;
    }
}
