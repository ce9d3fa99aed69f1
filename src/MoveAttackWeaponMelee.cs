/*
 * Runs one melee weapon swing for a fighter. Start checks that the owner can use its held melee
 * weapon, raises the swing animator flag and arms the hit manager with that weapon's stats.
 * UpdatePlaying watches the base layer until the attack clip has played through, then flags
 * completion. OnFinishAndAbort clears the flag, disarms hits, drops buffered attack inputs and
 * takes away the weapon once it has no hits left.
 */
using UnityEngine;
using GameDefines;

public class MoveAttackWeaponMelee : MoveFighter
{
    public const int    MOVE_PRIORITY       = 2;
    public const uint   MOVE_STATIC_HASH    = 137857490U; // MoveAttackWeaponMelee.GetHash32();

    /// <summary>
    /// Reset by Start and set only by UpdatePlaying once the attack clip has played through.
    /// </summary>
    private bool _complete;
    private ActorWeaponMelee _weapon;

    public MoveAttackWeaponMelee( MovementSystemFighter movementSystem ):
        base( movementSystem )
    {
    }
	public override int _pPriority{ get{ return ( MOVE_PRIORITY ); }}
    public override uint _pHashId{ get{ return (MOVE_STATIC_HASH); }}
    public override bool _pAllowsInput { get { return ( false ); } }
    public override bool _pCanAbort { get { return ( true ); } }
    public override bool _pAllowsMovement { get { return ( false ); } }
    public override bool _pAllowsOrientation { get { return ( true ); } }
    public override bool _pHasCompleted { get { return ( _complete ); } }
    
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
        if ( _actorFighterOwner._pHasWeaponMelee == false ) { goto ErrorReturn; }
        
        _complete = false;
		if ( base.Start() == true )
        {
            // The earlier _pHasWeaponMelee check is what the cast relies on; _weapon is kept so
            // OnFinishAndAbort can read the hits it has left.
            _weapon = (ActorWeaponMelee)_actorFighterOwner._pWeapon;
            if ( _weapon == null ) { goto ErrorReturn; }

            if ( _pHasAnimatorValid == true )
            {
                _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_MELEE_SWING, true );
            }
            
            // Arms hits with the weapon's damage type, damage, impulse and _pNumPickUps;
            // StopAttacking in OnFinishAndAbort is the matching call that ends it.
            _pHitManager.StartAttacking( _weapon._pDamageType, _weapon._pDamage, _weapon._pImpulse, _weapon._pNumPickUps );
            
            return ( true );
        }
		
ErrorReturn:
        return ( false );
    }
    protected override void OnFinishAndAbort()
    {
        if ( _pHasAnimatorValid == true )
        {
            _pAnimator.SetBool( GlobalDefines.ANIM_PARAM_BOOL_MELEE_SWING, false );
        }

        if ( _pHasHitManagerValid == true )
        {
            _pHitManager.StopAttacking();
        }

        if ( _pHasInputValid == true )
        {
            // Attack presses buffered during the swing are discarded here rather than carried into
            // whatever move follows.
            _pInput.ClearBuffedInputsOfType( EInput.ATTACK );
        }

        // A weapon whose hit count has reached zero or below is removed after the swing, whether
        // the move finished or was aborted.
        if ( ( _pHasOwnerValid == true ) &&
             ( _weapon._pNumHitsLeft <= 0 ) )
        {
            _actorFighterOwner.RemoveWeapon();
        }

        _weapon = null;
        
        base.OnFinishAndAbort();
    }
    protected override void UpdatePlaying()
    {
        base.UpdatePlaying();

        if ( _pHasCompleted == true ) { goto SystemEnd; }
		if ( _pSystemsCheckFull == false ) { goto SystemEnd; }

        // Completion needs the base layer to be settled in the attack state, not mid-transition,
        // with normalized time at 1 or more; e.g. 0.98 keeps the move running and 1.02 ends it.
        if ( ( _pAnimator.IsInTransition( GlobalDefines.ANIM_LAYERINDEX_BASE ) == false ) &&
             ( _pMoveSysFighter.IsInAnimatorState( GlobalDefines.ANIM_STATE_BASE_ATTACKWEAPON ) == true ) )
        {
            if ( _pAnimator.GetCurrentAnimatorStateInfo( GlobalDefines.ANIM_LAYERINDEX_BASE ).normalizedTime >= 1f )
            {
                _complete = true;
            }
        }
        
SystemEnd:
		return;
    }
}
