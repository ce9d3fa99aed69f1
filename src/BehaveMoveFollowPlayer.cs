/*
 * Runs a two-state machine on the path-traversal base class. Waiting stops movement; following
 * plans a path from the fighter to the player's current position, which the base class walks.
 * Waiting switches to following when the fighter is fighting and the player is at least 2.5 units
 * away or at least 1 unit higher or lower. Following replans when the player has moved 4 units
 * since planning or traversal ended in error. It returns to waiting when the path completes or the
 * fighter is within 2 units at nearly the same height.
 */
using UnityEngine;

/// <summary>
/// Handles moving a character towards the position they currently think is where the player is.
/// </summary>
public class BehaveMoveFollowPlayer : BehaveMoveToDestTraversePath
{
    private enum STATE
    {
        MFP_WAITING = 0,
        MFP_FOLLOWING,
        NUM_STATES
    }

    private const float TEMP_HEIGHTDIFF = 2.0f;
    /// <summary>
    /// Following starts at 2.5 units and stops at 2, so a fighter near the boundary does not flip
    /// states every frame.
    /// </summary>
    private const float DIST_TO_FOLLOW = 2.5f;
    private const float DIST_TO_STOP = 2.0f;
    private const float HEIGHT_TO_FOLLOW = 1.0f;
    private const float HEIGHT_TO_IGNORE = 0.1f;
    /// <summary>
    /// This is a squared value: 16 means the player has moved 4 units from the planned target.
    /// </summary>
    private const float DIST_PLAYER_MOVED_TO_REPLAN_SQARD = 16.0f;

    private STATE _stateCurrent = STATE.MFP_WAITING;
    private float _timerBehaviour = 0.0f;
    private float _timerState = 0.0f;

    private float _distToPlayer = 0.0f;
    private float _heightDiffToPlayer = 0.0f;
    private Vector3 _posPlayerCurrent = Vector3.zero;
    private Vector3 _posPlayerAtPathPlan = Vector3.zero;

    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.MOVE_FOLLOW_PLAYER; }
    }

    private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }

    public BehaveMoveFollowPlayer()
    {
    }

    public override void InitialiseData()
    {
        SwitchToState(STATE.MFP_WAITING);
        base.InitialiseData();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (_pShouldUpdate == false) { return; }

        if (!_pOwnerActorFighter._pIsFighting && _stateCurrent != STATE.MFP_WAITING)
        {
            SwitchToState(STATE.MFP_WAITING);
            return;
        }

        // update timer
        _posPlayerCurrent = GameDefines.GlobalDefines._pPlayerPos;
        _distToPlayer = (_posPlayerCurrent - _ourPosCurrent).magnitude;
        // The vertical gap is checked separately because a player 1 unit directly above is only 1
        // unit away in 3D, under the follow distance.
        _heightDiffToPlayer = Mathf.Abs(_posPlayerCurrent.y - _ourPosCurrent.y);

        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;

        switch (_stateCurrent)
        {
            case STATE.MFP_WAITING: UpdateWaiting(); break;
            case STATE.MFP_FOLLOWING: UpdateFollowing(); break;
            default: break;
        }
    }

    private void SwitchToState(STATE stateNew)
    {
        // Exit state
        switch (_stateCurrent)
        {
            case STATE.MFP_WAITING: break;
            case STATE.MFP_FOLLOWING: break;
            default: break;
        }

        // Start New State
        _timerState = 0.0f;
        _stateCurrent = stateNew;
        switch (_stateCurrent)
        {
            case STATE.MFP_WAITING: StopMovement(); break;
            case STATE.MFP_FOLLOWING: 
                // The snapshot is taken before planning so UpdateFollowing can measure how far the
                // player has moved since.
                _posPlayerAtPathPlan = _posPlayerCurrent;
                CreateMovementTowardsPlayer(); break;
            default: break;
        }
    }

    protected override void OnPause()
    {
        base.OnPause();
        // Pausing only stops movement and keeps the current state; unpausing then resets to
        // waiting.
        StopMovement();
    }

    protected override void OnUnPause()
    {
        base.OnUnPause();
        SwitchToState(STATE.MFP_WAITING);
    }

    private void UpdateWaiting()
    {
        if (!_pOwnerActorFighter._pIsFighting) { return; }

        // if we are too far away, follow them.
        if (_distToPlayer >= DIST_TO_FOLLOW) { SwitchToState(STATE.MFP_FOLLOWING); return; }
        // if we are too high up, move to them.
        if (_heightDiffToPlayer >= HEIGHT_TO_FOLLOW) { SwitchToState(STATE.MFP_FOLLOWING); return; }
    }

    private void UpdateFollowing()
    {
        // Checked first, so a completed or failed path is handled before the replan and arrival
        // tests.
        if(_pIsFinishedPathTraversal)
        {
            // if it says it's finished, but it isn't...
            if (_pIsFinishedInError) // error - recreate path finder.
            {
                SwitchToState(STATE.MFP_FOLLOWING);
                return;
            }
            SwitchToState(STATE.MFP_WAITING);
            return;
        }

        // check to see if the player has moved a particular distance away.
        if ((_posPlayerAtPathPlan - _posPlayerCurrent).sqrMagnitude >= DIST_PLAYER_MOVED_TO_REPLAN_SQARD) 
        {
            // Example: a path planned at (0,0,0) with the player now at (3,0,3) gives 18, which is
            // at least 16, so a new path is planned.
            SwitchToState(STATE.MFP_FOLLOWING); 
            return; 
        }

        // stop if we have reached them, nearly.
        if (_distToPlayer <= DIST_TO_STOP && GameDefines.GlobalDefines.IsApproximately(_heightDiffToPlayer, 0.0f, HEIGHT_TO_IGNORE))
        {
            // Example: at 1.8 units with a 0.05 height gap the fighter stops; at the same distance
            // with a 0.5 gap it keeps following until the path ends.
            SwitchToState(STATE.MFP_WAITING);
            return;
        }
    }

    private void CreateMovementTowardsPlayer()
    {
        PathFinder pathMethod = null;
        if (PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref pathMethod) && pathMethod != null)
        {
            // The path targets the player's position at the time of planning; later movement is
            // covered by the replan check.
            pathMethod.SetUp(ref _path, _ourPosCurrent, _posPlayerCurrent, _heightDiffMax, 300);
            ((PathFinderInDir)pathMethod)._pDirection = (_posPlayerCurrent - _ourPosCurrent).normalized;
            MoveToDestUsingPathFinder(pathMethod);
            return;
        }
        Debug.LogWarning("BehaveMoveFollowPlayer::CreateMovementTowardsPlayer - Creation of pathfinder failed.");
        // Falling back to waiting lets UpdateWaiting retry next frame while the player is still
        // far away or at a different height.
        SwitchToState(STATE.MFP_WAITING);
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
        base.OnGUI(width, ref textPos, ref style);
        GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25), _stateCurrent.ToString(), style);
        textPos.y += 25.0f;
    }
}
