/*
 * Decides when an AI fighter asks the fight manager for a team swap, or presses SWAP during an
 * active enemy super. Points come from two events subscribed in InitialiseData and removed in
 * OnShutdown. A pickup by another actor adds one point and the owner's own pickup removes one.
 * Damage to the owner's allegiance adds the amount, and damage to others removes half of it. Each
 * update clamps the points to the swap threshold and, when full, registers a request for the team
 * and starts again from zero.
 */
using UnityEngine;

public class BehaveMiscFighterSwap : BehaveBase
{
    private const int POINTS_FOR_PICKUP = 1;
    private const int POINTS_BEFORE_SWAP_DEFAULT = 40;
    private const float CHANGE_OF_SPECIAL_MIN = 0.65f;
    private const float CHANGE_OF_SPECIAL_MAX = 1.0f;

    private const float SPECIAL_BAR_FOR_SPECIAL_MAX = 0.75f;
    private const float SPECIAL_BAR_FOR_SPECIAL_MIN = 0.2f;

    private const string JSNNODE_POINTS_BEFORE_SWAP = "PointsBeforeSwap";

    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.MISC_FIGHTER_SWAP; }
    }

    private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }

    /// <summary>
    /// The bar threshold grows with difficulty: a multiplier of 0 gives 0.2, 0.5 gives 0.475, and 1
    /// gives 0.75.
    /// </summary>
    private float _pSpecialBarForMove { get { return SPECIAL_BAR_FOR_SPECIAL_MIN + (SPECIAL_BAR_FOR_SPECIAL_MAX - SPECIAL_BAR_FOR_SPECIAL_MIN) * ManagerDifficulty._pInstance._pMultiplier; } }
    private bool _pShouldStartSpecialMove 
    { 
        get 
        {
            // Rolls a fresh random number on every read. The chance rises from 0.65 at inverse
            // multiplier 0 to 1.0 at 1; for example, 0.5 gives 0.825.
            return Random.Range(0.0f, 1.0f) < CHANGE_OF_SPECIAL_MIN + (CHANGE_OF_SPECIAL_MAX - CHANGE_OF_SPECIAL_MIN) * ManagerDifficulty._pInstance._pMultiplierInv;
        } 
    }

    private int _pointsCurrent = 0;
    private int _pointsBeforeSwap = POINTS_BEFORE_SWAP_DEFAULT;
    private bool _thoughtAboutSpecialMove = false;

    public BehaveMiscFighterSwap()
    {
    }

    public override void InitialiseData()
    {
        if (_pShouldUpdate == false) { return; }

        // set up the points needed before requesting a swap.
        _dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_POINTS_BEFORE_SWAP);
        if (_dummyData != null)
        {
            _pointsBeforeSwap = (int)_dummyData;
        }
        _pointsCurrent = 0;

        // OnShutdown removes both handlers. The damage event is static on ActorBase, so damage to
        // any actor reaches this handler.
        ManagerFight._pInstance._onCollectedPickUp += OnCollectedPickUp;
        ActorBase._onTakeDamageAnyActor += OnTakeDamageAnyActor;
    }

    public void OnCollectedPickUp(int actorIdBase)
    {
        if (_pOwnerActorFighter == null) { return; }
        if (_pOwnerActorFighter._pIsFighting == false) { return; }
        _pointsCurrent += (_pOwnerActor._pIdActor == actorIdBase ? -POINTS_FOR_PICKUP : POINTS_FOR_PICKUP );
    }

    public void OnTakeDamageAnyActor(int actorIdBase, float amount, EAllegiance allegiance)
    {
        if (_pOwnerActorFighter == null) { return; }
        if (_pOwnerActorFighter._pIsFighting == false) { return; }

        // The int cast truncates toward zero: 3 damage to another allegiance gives -1, and 1
        // damage gives 0.
        _pointsCurrent += (int)((_pOwnerActor._pAllegiance != allegiance ? -amount * 0.5f : amount ));
    }

    protected override void OnUpdate()
    {
        if (_pShouldUpdate == false) { return; }

        if (_pOwnerActor._pIsPlayer) { return; }
        if ( GameDefines.GlobalDefines._pTutorialActive ) { return; }

        if (_pOwnerBrain == null) { return; }
        if (_pOwnerActorFighter == null) { return; }

        // Points only build up during a fight; outside one they are discarded every frame.
        if (_pOwnerActorFighter._pIsFighting == false) { _pointsCurrent = 0; return; }

        // clamp. Going over the top might confuse it.
        _pointsCurrent = Mathf.Clamp(_pointsCurrent, 0, _pointsBeforeSwap);

        // If there are no other team members left, don't do anything.
        if (ManagerFight._pInstance.GetNumTeamMembers(_pOwnerBrain._pAllegiance) <= 1) { return; }

        // DO A SPECIAL MOVE IF ONE IS APPLICABLE
        if (ManagerFight._pInstance.IsSuperActive(EAllegiance.ENEMY) && (_thoughtAboutSpecialMove == false))
        {
            // While the enemy super is active and no decision has been made, this re-checks each
            // frame. Once the normalised bar is at or below the threshold, the flag is set, so at
            // most one roll is made until the super ends.
            if (ManagerFight._pInstance.GetSuperValueForTeamNormalised(EAllegiance.ENEMY) <= _pSpecialBarForMove) 
            {
                _thoughtAboutSpecialMove = true;
                if (_pOwnerActorFighter._pInput != null && _pShouldStartSpecialMove)
                {
                    _pOwnerActorFighter._pInput.SetInput(EInput.SWAP, 1.0f);
                }
            }
        }
        else
        {
            // Clearing the flag when the super ends lets the next super get its own roll. The swap
            // request below also runs while the super is active but already decided.
            if (ManagerFight._pInstance.IsSuperActive(EAllegiance.ENEMY) == false) { _thoughtAboutSpecialMove = false; }

            // request if points are maxed out.
            if (_pointsCurrent >= _pointsBeforeSwap)
            {
                ManagerFight._pInstance.RegisterSwapRequest(_pOwnerBrain._pAllegiance);
                _pointsCurrent = 0;
            }
        }
    }

    protected override void OnFixedUpdate() { }
    protected override void OnLateUpdate() { }

    protected override void OnShutdown() 
    {
        _pointsCurrent = 0;
        ManagerFight._pInstance._onCollectedPickUp -= OnCollectedPickUp;
        ActorBase._onTakeDamageAnyActor -= OnTakeDamageAnyActor;
    }
    protected override void OnPause() 
    {
        // Event handlers stay subscribed while paused.
        _pointsCurrent = 0;
    }

    protected override void OnUnPause() { }

    public override void OnDrawGizmos() { }

    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
        GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25), "CurrentPoints: " + _pointsCurrent + "/" + _pointsBeforeSwap, style);
        textPos.y += 25.0f;
    }


}
