/*
 * Keeps a fighter away from the player with a two-state machine layered on the path-traversal base
 * class. In the waiting state it does nothing until the fighter is fighting and within four units
 * of the player. It then switches to moving, which plans a path to a point eight units from the
 * player on the fighter's side, and the base class walks that path. When traversal finishes it
 * returns to waiting, or replans if the base reports an error. Leaving the fight, pausing or
 * unpausing all drop back to waiting, which stops movement.
 */
using UnityEngine;

public class BehaveMoveAvoidPlayer : BehaveMoveToDestTraversePath
{
    private enum STATE
    {
        MAP_WAITING = 0,
        MAP_MOVING,
        NUM_STATES
    }

    private const float DIST_TO_AVOID = 4.0f;
    private const float DIST_TO_AIM_FOR = 8.0f;
    

    private STATE _stateCurrent = STATE.MAP_WAITING;
    private float _timerBehaviour = 0.0f;
    private float _timerState = 0.0f;

    private float _distToPlayer = 0.0f;
    private Vector3 _posPlayerCurrent = Vector3.zero;
    private Vector3 _posToMoveTo = Vector3.zero;

    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.MOVE_AVOID_PLAYER; }
    }

    private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }

    public BehaveMoveAvoidPlayer()
    {
    }

    public override void InitialiseData()
    {
        // Entering MAP_WAITING stops movement before the base class initialises its own data.
        SwitchToState(STATE.MAP_WAITING);
        base.InitialiseData();
    }

    protected override void OnUpdate()
    {
        // The base class update is called before this class's early-outs, on every frame.
        base.OnUpdate();

        if (_pShouldUpdate == false) { return; }

        if (!_pOwnerActorFighter._pIsFighting && _stateCurrent != STATE.MAP_WAITING)
        {
            SwitchToState(STATE.MAP_WAITING);
            return;
        }

        // update timer
        _posPlayerCurrent = GameDefines.GlobalDefines._pPlayerPos;
        // The distance includes the height difference, so a player above or below within four
        // units also triggers avoidance.
        _distToPlayer = (_posPlayerCurrent - _ourPosCurrent).magnitude;

        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;

        switch (_stateCurrent)
        {
            case STATE.MAP_WAITING: UpdateWaiting(); break;
            case STATE.MAP_MOVING: UpdateMoving(); break;
            default: break;
        }
    }

    /// <summary>
    /// The exit cases do nothing. Entering a state resets the state timer, and re-entering
    /// MAP_MOVING from itself plans a fresh path.
    /// </summary>
    private void SwitchToState(STATE stateNew)
    {
        // Exit state
        switch (_stateCurrent)
        {
            case STATE.MAP_WAITING: break;
            case STATE.MAP_MOVING: break;
            default: break;
        }

        // Start New State
        _timerState = 0.0f;
        _stateCurrent = stateNew;
        switch (_stateCurrent)
        {
            case STATE.MAP_WAITING: StopMovement(); break;
            case STATE.MAP_MOVING: CreateMovementAway(); break;
            default: break;
        }
    }

    protected override void OnPause()
    {
        base.OnPause();
        SwitchToState(STATE.MAP_WAITING);
    }

    protected override void OnUnPause()
    {
        base.OnUnPause();
        SwitchToState(STATE.MAP_WAITING);
    }

    private void UpdateWaiting()
    {
        if (!_pOwnerActorFighter._pIsFighting) { return; }
    
        // If we are too close to the player, move away.
        if (_distToPlayer <= DIST_TO_AVOID) { SwitchToState(STATE.MAP_MOVING); return; }
    }

    private void UpdateMoving()
    {
        if (_pIsFinishedPathTraversal)
        {
            // if it says it's finished, but it isn't...
            if (_pIsFinishedInError) // error - recreate path finder.
            {
                SwitchToState(STATE.MAP_MOVING);
                return;
            }
            SwitchToState(STATE.MAP_WAITING);
            return;
        }
    }

    private void CreateMovementAway()
    {
        // get the opposite direction to the player.
        _posToMoveTo = (_ourPosCurrent - _posPlayerCurrent).normalized;
        // Aims eight units from the player along the player-to-fighter direction: a fighter at
        // (1,0,0) with the player at the origin gives (8,0,0). If both positions match, the
        // normalised vector is zero and the target is the player's own position.
        _posToMoveTo = _posPlayerCurrent + _posToMoveTo * DIST_TO_AIM_FOR;

        PathFinder pathMethod = null;
        if (PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref pathMethod) && pathMethod != null)
        {
            pathMethod.SetUp(ref _path, _ourPosCurrent, _posToMoveTo, _heightDiffMax, 300);
            ((PathFinderInDir)pathMethod)._pDirection = (_posPlayerCurrent - _ourPosCurrent).normalized;
            MoveToDestUsingPathFinder(pathMethod);
            return;
        }
        Debug.LogWarning("BehaveMoveAvoidPlayer::CreateMovementTowardsPlayer - Creation of pathfinder failed.");
        // Falling back to waiting lets UpdateWaiting retry the path next frame if the player is
        // still within range.
        SwitchToState(STATE.MAP_WAITING);
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
        base.OnGUI(width, ref textPos, ref style);
        GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25), _stateCurrent.ToString(), style);
        // Moves the shared text cursor down by the box height for the next debug line.
        textPos.y += 25.0f;
    }
}
