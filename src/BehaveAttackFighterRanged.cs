/*
 * Presses the owner fighter's ATTACK input whenever the player is inside a forward cone and a
 * randomised countdown has run out, then rolls a new countdown. Each update first measures the
 * distance and flat direction to the player. UpdateAttacking then applies its gates in order: the
 * crumple cool-down from the AI event manager, then the angle, then a closeness delay. That delay
 * holds attacks back until three seconds have built up while the player is within four units.
 */
using UnityEngine;

public class BehaveAttackFighterRanged : BehaveBase
{
    private const float TIME_BETWEEN_ATTACK_MIN = 0.5f;
    private const float TIME_BETWEEN_ATTACK_MAX = 3.0f;
    private const float TIME_TO_WAIT_FOR_DISTANCE = 3.0f;
    private const float DIST_TO_ATTACK_MIN = 4.0f;    

    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.ATTACK_RANGED; }
    }

    private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }

    private float _timerBehaviour = 0.0f;

    private float _distToPlayer = 0.0f;
    private float _angleToPlayer = 0.0f;
    private float _timerAttack = 0.0f;
    private float _timerAttackDelay = 0.0f;

    /// <summary>
    /// Half-angle in degrees. Vector3.Angle returns 0 to 180, so 45 allows 45 degrees either side
    /// of forward. AttackAngleMax in brain data overrides it.
    /// </summary>
    private float _angleAttack = 45.0f;

    private Vector3 _dirToPlayer = Vector3.zero;

    public BehaveAttackFighterRanged()
    {
        // ResetTimer reads the difficulty singleton, so that instance must exist before this
        // behaviour is constructed.
        ResetTimer();
    }

    public override void InitialiseData()
    {
        if (_pShouldUpdate == false) { return; }
        // get attack angle.
        _dummyData = _pOwnerBrain._pDataBrain.TryGet("AttackAngleMax");
        if (_dummyData != null)
        {
            _angleAttack = (float)_dummyData;          
        }
    }

    protected override void OnUpdate()
    {
        if (_pShouldUpdate == false ) { return; }

        if (_pOwnerBrain == null) { return; }
        _timerBehaviour += Time.deltaTime;
        
        // Update the functionality
        DataGather();
        UpdateAttacking();
    }
    protected override void OnFixedUpdate() { }
    protected override void OnLateUpdate() { }

    protected override void OnShutdown() { }
    protected override void OnPause() { }

    protected override void OnUnPause() { }

    private void ResetTimer()
    {
        // The upper bound is 3 scaled by difficulty and clamped to [0.5, 3]. A multiplier of 0.5
        // gives a roll between 0.5 and 1.5 seconds, and a multiplier of 0 pins it to 0.5.
        _timerAttack = Random.Range(TIME_BETWEEN_ATTACK_MIN, Mathf.Clamp(TIME_BETWEEN_ATTACK_MAX * ManagerDifficulty._pInstance._pMultiplier, TIME_BETWEEN_ATTACK_MIN, TIME_BETWEEN_ATTACK_MAX));
        _timerAttackDelay = 0.0f;
    }

    private void DataGather()
    {
        _dirToPlayer = GameDefines.GlobalDefines._pPlayerPos - _ourPosCurrent;
        _distToPlayer = _dirToPlayer.magnitude;
        // The distance above keeps the height difference; only the direction used for the angle is
        // flattened.
        _dirToPlayer.y = 0.0f;
        _dirToPlayer.Normalize();
        _angleToPlayer = Vector3.Angle(_pOwnerActor._pForward, _dirToPlayer);
    }

    private void UpdateAttacking()
    {
        // The countdown runs even while the gates below block, so an attack can fire on the first
        // frame they all pass.
        _timerAttack -= Time.deltaTime;
        if (ManagerAiEvents._pInstance._pIsInCrumpleCoolDown) { return; }

        if ( _angleToPlayer > _angleAttack ) { return; }
        if ( _distToPlayer < DIST_TO_ATTACK_MIN ) 
        { 
            _timerAttackDelay += Time.deltaTime; 
            if ( _timerAttackDelay < TIME_TO_WAIT_FOR_DISTANCE ) { return; }
        }
        else { _timerAttackDelay -= Time.deltaTime; }

        if (_timerAttack <= 0.0f )
        {
            RequestAttack();
        }
    }

    public void RequestAttack()
    {
        if (_pOwnerActorFighter == null) { return; }
        if (_pOwnerActorFighter._pInput == null) { return; }
        _pOwnerActorFighter._pInput.SetInput(EInput.ATTACK, 1.0f);
        ResetTimer();
    }

    public override void OnDrawGizmos() { }
    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) { }
}
