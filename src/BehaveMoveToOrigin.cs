using UnityEngine;

/// <summary>
/// This defines the move to origin behaviour - moves back to map origin when there are no
/// enemies near by.
/// </summary>
public class BehaveMoveToOrigin : BehaveMoveToDestTraversePath
{
    #region States
    /////////////////////////////////////////////////////////
    // STATES
    /////////////////////////////////////////////////////////
    // Defines the different states the behaviour can be in.
    /////////////////////////////////////////////////////////

    enum STATE
    {
        /// <summary>
        /// This enum, _stateCurrent and the timers are separate from the base class's private
        /// members of the same names; both state machines run side by side.
        /// </summary>
        MTO_WAITING,
        MTO_MOVING,
        NUM_STATES
    };
    #endregion

    #region Member Vars
    /////////////////////////////////////////////////////////
    // Member variables
    /////////////////////////////////////////////////////////
    // The member variables not inherited, those that are
    // transient only for the behaviour and don't need
    // to persist or be configurable.
    /////////////////////////////////////////////////////////
    STATE _stateCurrent; // The current state the behaviour is in.
    float _timerBehaviour; // A timer of how long the behaviour has been active.
    float _timerState; // A timer of how long the behaviour has been in the current state for.
    /// <summary>
    /// Distance from the world origin, y included. It is compared with DIST_TO_STOP both to start
    /// and to stop moving, so there is one threshold.
    /// </summary>
    float _distToOrigin; // How far away we are from the origin of map.
    #endregion

    #region Private Methods
    /////////////////////////////////////////////////////////
    // Private Methods
    /////////////////////////////////////////////////////////
    // These methods are specific to this class.
    /////////////////////////////////////////////////////////
    const float DIST_TO_STOP = 2.5f; // Distance from origin within which we stop moving.
    #endregion

    /// <summary>
    /// Unique identifier for this behaviour type.
    /// </summary>
    public override int _pBehaviourType
    {
        get { return (int)EBehaviourFsmMove.MOVE_TO_ORIGIN; }
    }

    /// <summary>
    /// Alias for owner actor so we don't keep casting to a fighter.
    /// </summary>
    ActorFighter _pOwnerActorFighter
    {
        // Throws if the owner actor is not an ActorFighter.
        get { return (ActorFighter)_pOwnerActor; }
    }

    /// <summary>
    /// Called when the behaviour is initialised.
    /// </summary>
    public override void InitialiseData()
    {
        // On first initialisation the base state is still idle, so StopMovement here does nothing.
        SwitchToState(STATE.MTO_WAITING);

        // Behaviour base class should always be the last initialisation to take place, that way the behaviour will
        // be enabled (on this update!).
        base.InitialiseData();
    }

    /// <summary>
    /// Called every update after OnUpdate for a given logic step.
    /// Ticked by the update handler.
    /// </summary>
    protected override void OnUpdate()
    {
        // The base update runs first, so path progress and the finished flags are current before
        // this state machine reads them.
        base.OnUpdate();

        if (_pShouldUpdate == false)
        {
            return;
        }

        // Abort if owner is no longer fighting.
        if (_pOwnerActorFighter._pIsFighting == false && _stateCurrent != STATE.MTO_WAITING)
        {
            // Entering waiting stops the owner through StopMovement.
            SwitchToState(STATE.MTO_WAITING);
            return;
        }

        // Update owner distance to origin.
        _distToOrigin = _ourPosCurrent.magnitude;

        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;
        switch (_stateCurrent)
        {
            case STATE.MTO_WAITING:
                UpdateWaiting();
                break;

            case STATE.MTO_MOVING:
                UpdateMoving();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Switches between the different internal states, calling appropriate Enter/Exit methods.
    /// </summary>
    /// <param name="stateNew">The new state to move into</param>
    void SwitchToState(STATE stateNew)
    {
        // Exit old state.
        switch (_stateCurrent)
        {
            // Do nothing behaviour.
            case STATE.MTO_WAITING:
                break;

            // Moving towards origin.
            case STATE.MTO_MOVING:
                break;

            default:
                break;
        }

        // Reset state timer.
        _timerState = 0.0f;

        // Set new state.
        _stateCurrent = stateNew;

        // Enter new state.
        switch (_stateCurrent)
        {
            // Initial behaviour state.
            case STATE.MTO_WAITING:
                // Stops the owner and sends the base machine to idle, which returns its finders.
                StopMovement();
                break;

            // We've started a new move order, we need to create a new path to move us towards the origin.
            case STATE.MTO_MOVING:
                // Every entry, including re-entry from moving, starts a new pathfind from the
                // current position.
                CreateMovementTowards();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// This is called when the behaviour is paused.  Just stops attempting to move towards origin.
    /// </summary>
    protected override void OnPause()
    {
        // The base call asks the pathfind to stop. Switching to waiting then calls StopMovement,
        // which drops the base straight to idle and returns the finders in the same call.
        base.OnPause();
        SwitchToState(STATE.MTO_WAITING);
    }

    /// <summary>
    /// Called when the behaviour is unpaused, simply wait for logic to start being processed again.
    /// </summary>
    protected override void OnUnPause()
    {
        base.OnUnPause();
        // Movement resumes through UpdateWaiting once the owner is fighting and outside
        // DIST_TO_STOP.
        SwitchToState(STATE.MTO_WAITING);
    }

    /// <summary>
    /// Update function for when we are waiting to move into a new state.
    /// </summary>
    void UpdateWaiting()
    {
        if (_pOwnerActorFighter._pIsFighting == false)
        {
            return;
        }

        // Only move towards the origin when not close to origin.
        if (_distToOrigin > DIST_TO_STOP)
        {
            SwitchToState(STATE.MTO_MOVING);
            return;
        }
    }

    /// <summary>
    /// Behaviour update function for when the behaviour is moving towards the origin.  This is where we check for
    /// successfully reaching the origin or retry after a failed traversal.
    /// </summary>
    void UpdateMoving()
    {
        // Finshed traversal, switch back to waiting.
        if (_pIsFinishedPathTraversal == true)
        {
            // Retry if we finished in error, otherwise return to waiting.
            if (_pIsFinishedInError == true)
            {
                // There is no retry limit here; every failed traversal starts a new pathfind.
                SwitchToState(STATE.MTO_MOVING);
                return;
            }
            SwitchToState(STATE.MTO_WAITING);
            return;
        }

        // Stop once owner is within range of the origin.
        if (_distToOrigin <= DIST_TO_STOP)
        {
            // Checked after the traversal flags, so coming within range ends movement even while a
            // path is still being followed.
            SwitchToState(STATE.MTO_WAITING);
            return;
        }
    }

    /// <summary>
    /// Creates a pathfind that will move us towards the origin.
    /// </summary>
    void CreateMovementTowards()
    {
        PathFinder pathFinder = null;
        if (PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref pathFinder) == true && pathFinder != null)
        {
            // The destination is the world origin, matching _distToOrigin. The direction set next
            // is the unnormalised vector to the origin.
            pathFinder.SetUp(ref _path, _ourPosCurrent, Vector3.zero, _heightDiffMax, 300);

            // Point nodes in direction towards the origin.
            ((PathFinderInDir)pathFinder)._pDirection = -_ourPosCurrent;

            // Start moving towards origin.
            MoveToDestUsingPathFinder(pathFinder);
        }
        else
        {
            Debug.LogWarning("BehaveMoveToOrigin::CreateMovementTowardsPlayer - Creation of pathfinder failed.");
            // This runs while entering MOVING, so the nested switch leaves the behaviour waiting,
            // and UpdateWaiting tries again on the next update if still out of range.
            SwitchToState(STATE.MTO_WAITING);
        }
    }

    #region Debug
    /// <summary>
    /// Debug draw method to visualise what the behaviour is currently doing.
    /// Ticked by the gizmos handler.
    /// </summary>
    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
    }

    /// <summary>
    /// Debug and research GUI that allows us to debug during gameplay and develop new functionality quickly.
    /// </summary>
    /// <param name="width">The width of the debug boxes</param>
    /// <param name="textPos">Position to draw text in</param>
    /// <param name="style">The debug text style to use</param>
    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
        // Call super.
        base.OnGUI(width, ref textPos, ref style);

        // Our behaviour state, against a DARK background.
        GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25), _stateCurrent.ToString(), style);
        // Advances by the box height so later GUI boxes are drawn below this one.
        textPos.y += 25;
    }
    #endregion
}
