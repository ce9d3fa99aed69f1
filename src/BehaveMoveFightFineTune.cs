/*
 * Makes small, slow adjustments to a fighter's position once it is close to the player. It steers
 * the fighter to a point beside the player, at the middle of its ideal range, on the left or right
 * as seen from the camera. InitialiseData reads the distances from brain data and then enters the
 * moving state. Each moving update finishes the behaviour if the fighter has stopped fighting, is
 * at least the finish distance away, or is at a different height. Otherwise it recomputes the
 * ideal point and issues a move order whose speed drops near that point. The fighter stays on its
 * current side of the player unless the map link toward that point is invalid, in which case it
 * takes the other side.
 */
using UnityEngine;

public class BehaveMoveFightFineTune : BehaveBase
{
    private enum STATE
    {
        MFFT_MOVING = 0,
        MFFT_FINISHED,
        NUM_STATES
    }

    private const float SPEED_MOVEMENT_MAX = 0.5f;
    private const float HEIGHT_TOLLERANCE = 0.15f;
    private const float LENGTH_TOLLERANCE = 0.1f;
    private const float DEBUG_SPHERE_RADIUS = 0.2f;

    private const string JSNNODE_DIST_IDEAL_MIN = "FightDistMin";

    private STATE _stateCurrent = STATE.MFFT_MOVING;
    private float _timerBehaviour = 0.0f;
    private float _timerState = 0.0f;

    private float _distToPlayer = 0.0f;
    /// <summary>
    /// These are default values. MovementDistToFineTune, FightDistMin and FightDistMax from brain
    /// data replace them when present.
    /// </summary>
    private float _distToFinish = 5.0f;
    private float _distIdealMin = 0.85f;
    private float _distIdealMax = 1.5f;
    /// <summary>
    /// With the defaults 0.85 and 1.5, the range is 0.65 and the mid-range is 1.175; the ideal
    /// point sits at mid-range from the player.
    /// </summary>
    private float _pDistMidRange { get { return _distIdealMin + (_distIdealMax - _distIdealMin) * 0.5f; } }
    private float _pDistRange { get { return _distIdealMax - _distIdealMin; } }

    private Vector3 _idealPosition = Vector3.zero;
    private Vector3 _vecUsToPlayer = Vector3.zero;
    private Vector3 _vecCameraToPlayerFlat = Vector3.zero;
    private Vector3 _vecPlayerRightFromCam = Vector3.zero;
    private Vector3 _dummyVec = Vector3.zero;

    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.MOVE_FIGHT_FINE_TUNE; }
    }

    private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }
    private bool _pRangeIsFine { get { return _distToPlayer >= _distIdealMin && _distToPlayer <= _distIdealMax; } }

    public BehaveMoveFightFineTune()
    {
    }

    public override void InitialiseData()
    {
        if (_pShouldUpdate == false) { return; }
        // Returning here skips SwitchToState, so no initial move order is issued, and the state
        // stays at its initial MFFT_MOVING.
        if (_pOwnerBrain._pDataBrain == null) { return; }
        // set up the distance to keep to the player.
        _dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_DIST_IDEAL_MIN);
        if (_dummyData != null) { _distIdealMin = (float)_dummyData; }
        _dummyData = _pOwnerBrain._pDataBrain.TryGet("FightDistMax");
        if (_dummyData != null) { _distIdealMax = (float)_dummyData; }
        // distance to complete at
        _dummyData = _pOwnerBrain._pDataBrain.TryGet("MovementDistToFineTune");
        if (_dummyData != null) { _distToFinish = (float)_dummyData; }

        SwitchToState(STATE.MFFT_MOVING);
    }

    protected override void OnUpdate()
    {
        if (_pShouldUpdate == false) { return; }

        // MFFT_FINISHED is terminal here; only InitialiseData switches back to moving.
        if (!_pOwnerActorFighter._pIsFighting && _stateCurrent != STATE.MFFT_FINISHED)
        {
            SwitchToState(STATE.MFFT_FINISHED);
            return;
        }

        // update timer
        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;
        switch (_stateCurrent)
        {
            case STATE.MFFT_MOVING: UpdateMoving(); break;
            default: break;
        }
    }

    protected override void OnFixedUpdate() { }
    protected override void OnLateUpdate() { }

    protected override void OnShutdown() { }
    protected override void OnPause() { }

    protected override void OnUnPause() { }

    private void SwitchToState(STATE stateNew)
    {
        // Exit state
        switch (_stateCurrent)
        {
            case STATE.MFFT_MOVING: break;
            default: break;
        }
        // Start New State
        _timerState = 0.0f;
        _stateCurrent = stateNew;
        switch (_stateCurrent)
        {
            case STATE.MFFT_MOVING:
                FindIdealPosition();
                if (_pHasOwner)
                {
                    float distSqr = (_idealPosition - _ourPosCurrent).sqrMagnitude;
                    float speed = SPEED_MOVEMENT_MAX;
                    // Speed scales with squared distance inside one range length. With a range of
                    // 0.65 (squared 0.4225), a distSqr of 0.1 gives 0.5 * 0.1 / 0.4225, about
                    // 0.118. At or beyond 0.65 units the full 0.5 is used.
                    if(distSqr < _pDistRange * _pDistRange)
                    {
                        speed = SPEED_MOVEMENT_MAX * (distSqr / (_pDistRange * _pDistRange));
                    }

                    _pOwnerBrain.IssueMoveOrder(_idealPosition, speed);
                }
                break;
            case STATE.MFFT_FINISHED: Finish(); break;
            default: break;
        }
    }

    private void UpdateMoving()
    {
        if (!_pHasOwner) { return; }
        // Holds the offset from the player to the fighter; its 3D length also serves as the
        // distance.
        _vecUsToPlayer = _ourPosCurrent - GameDefines.GlobalDefines._pPlayerPos;
        _distToPlayer = _vecUsToPlayer.magnitude;
        // If we're too far away, stop.
        if (_distToPlayer >= _distToFinish)
        {
            SwitchToState(STATE.MFFT_FINISHED);
            return;
        }
        // if we're on a different height to the player, don't try.
        if (!GameDefines.GlobalDefines.IsApproximately(_vecUsToPlayer.y, 0.0f, HEIGHT_TOLLERANCE))
        {
            SwitchToState(STATE.MFFT_FINISHED);
            return;
        }
        FindIdealPosition();
        // While the brain has not reached its destination, the order is reissued each frame with a
        // recomputed point and speed.
        if (!_pOwnerBrain._pIsAtCurrentDestination)
        {
            float distSqr = (_idealPosition - _ourPosCurrent).sqrMagnitude;
            float speed = SPEED_MOVEMENT_MAX;
            if (distSqr < _pDistRange * _pDistRange)
            {
                speed = SPEED_MOVEMENT_MAX * (distSqr / (_pDistRange * _pDistRange));
            }

            _pOwnerBrain.IssueMoveOrder(_idealPosition, speed);
        }
        else { _pOwnerBrain.StopAllMovement(false); }
    }

    private void FindIdealPosition()
    {
        // default!
        _idealPosition = _ourPosCurrent;
        // Without a level map or any camera, the ideal point stays at the fighter's own position.
        if (!LevelMap._pHasInstance) { return; }
        // get the direction from the player far we should go.
        if (GameDefines.GlobalDefines._pActiveCamera == null)
        {
            if (GameDefines.GlobalDefines._pActiveCameraDebug == null) { return; }
            _dummyVec = GameDefines.GlobalDefines._pActiveCameraDebug.gameObject.transform.position;
        }
        else { _dummyVec = GameDefines.GlobalDefines._pActiveCamera._pCameraPos; }
        _vecCameraToPlayerFlat = GameDefines.GlobalDefines._pPlayerPos - _dummyVec;
        _vecCameraToPlayerFlat.y = 0.0f;
        _vecCameraToPlayerFlat.Normalize();
        // Normalised in place; UpdateMoving recomputes it each frame before this runs. On the
        // first call from InitialiseData it is still zero, so the dot product below is 0 and the
        // else branch picks the camera's right side.
        _vecUsToPlayer.Normalize();

        // half are larger and split, so check for interfering walls
        // NOTE: this only works when the camera is top down XZ.
        _vecPlayerRightFromCam = Vector3.Cross(Vector3.up, _vecCameraToPlayerFlat);
        // Cross(up, forward) gives the camera's right in XZ; a camera looking along +Z gives
        // (1,0,0). A negative dot means the fighter is on the camera's left, so it is kept there.
        // For example, with the player at the origin, a mid-range of 1.175 and the fighter at
        // (-1,0,0.5), the result is (-1.175,0,0).
        if (Vector3.Dot(_vecPlayerRightFromCam, _vecUsToPlayer) < 0.0f)
        {
            _idealPosition = GameDefines.GlobalDefines._pPlayerPos + _vecPlayerRightFromCam * -_pDistMidRange;
            Vector3 dirToTarget = (_idealPosition - _ourPosCurrent).normalized;
            // If the owner's map data marks the link nearest the direction to the target as
            // invalid, the point is mirrored to the other side without a second check.
            int linkIndex = LevelMap._pInstance.GetLinkIndexClosestToDirection(ref dirToTarget);
            if (!((ActorFighter)_pOwnerActor)._pMapData._linkValid[linkIndex])
            {
                _idealPosition = GameDefines.GlobalDefines._pPlayerPos + _vecPlayerRightFromCam * _pDistMidRange;
            }
        }
        else
        {
            _idealPosition = GameDefines.GlobalDefines._pPlayerPos + _vecPlayerRightFromCam * _pDistMidRange;
            Vector3 dirToTarget = (_idealPosition - _ourPosCurrent).normalized;
            int linkIndex = LevelMap._pInstance.GetLinkIndexClosestToDirection(ref dirToTarget);
            if (!((ActorFighter)_pOwnerActor)._pMapData._linkValid[linkIndex])
            {
                _idealPosition = GameDefines.GlobalDefines._pPlayerPos + _vecPlayerRightFromCam * -_pDistMidRange;
            }
        }
    }

    /// <summary>
    /// Debug drawing: magenta shows the player and the flat camera direction, and green shows the
    /// fighter and its offset from the player. Cyan marks the ideal point and the camera-right
    /// line. Translucent yellow and red spheres show the minimum and maximum range.
    /// </summary>
    public override void OnDrawGizmos()
    {
        float lineDist = 8.0f;
        // player
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(GameDefines.GlobalDefines._pPlayerPos, DEBUG_SPHERE_RADIUS);
        Gizmos.DrawLine(GameDefines.GlobalDefines._pPlayerPos, GameDefines.GlobalDefines._pPlayerPos + _vecCameraToPlayerFlat * lineDist);
        // us
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(_ourPosCurrent , DEBUG_SPHERE_RADIUS);
        Gizmos.DrawLine(GameDefines.GlobalDefines._pPlayerPos, GameDefines.GlobalDefines._pPlayerPos + _vecUsToPlayer * lineDist);
        //target
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(_idealPosition, DEBUG_SPHERE_RADIUS);
        Gizmos.DrawLine(GameDefines.GlobalDefines._pPlayerPos, GameDefines.GlobalDefines._pPlayerPos + _vecPlayerRightFromCam * lineDist * 2.0f);
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(_idealPosition, DEBUG_SPHERE_RADIUS);
        // ranges for countering
        Color sphere = Color.yellow;
        sphere.a = 0.25f;
        Gizmos.color = sphere;
        Gizmos.DrawSphere(GameDefines.GlobalDefines._pPlayerPos, _distIdealMin);
        sphere = Color.red;
        sphere.a = 0.25f;
        Gizmos.color = sphere;
        Gizmos.DrawSphere(GameDefines.GlobalDefines._pPlayerPos, _distIdealMax);
    }

    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
    }
}
