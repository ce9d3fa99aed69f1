using GameDefines;
using UnityEngine;

/// <summary>
/// This defines the move to pickup behaviour; moves towards a pickup so it can be collected.
/// </summary>
public class BehaveMoveToPickUp : BehaveMoveToDestTraversePath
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
        /// Entering waiting clears _pickUp, so SetPickUp must be called after entering it and
        /// before the next update, or UpdateWaiting finishes.
        /// </summary>
        MTP_WAITING_FOR_PICKUP,
        MTP_MOVING,
        /// <summary>
        /// Terminal state: entering it calls Finish, and OnUpdate has no case for it.
        /// </summary>
        MTP_FINISHED,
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
    /// Reset each time MOVING is entered, including replans, so only damage since the latest
    /// attempt ends the move.
    /// </summary>
    float _lifeAtMoveStart; // Our health when starting a movement.
    ActorPickUp _pickUp; // The pickup we are currently aiming to pick up.  If this becomes null mid-move our movement will be cancelled.
    Vector3 _dummyVector = Vector3.zero; // Handy vector to avoid lots of allocation.
    #endregion

    #region Private Methods
    /////////////////////////////////////////////////////////
    // Private Methods
    /////////////////////////////////////////////////////////
    // These methods are specific to this class.
    /////////////////////////////////////////////////////////
    int _attemptsAtThisPickUp; // Number of times we've attempted to move towards a given pickup.
    /// <summary>
    /// _attemptsAtThisPickUp rises before each pathfind, so with 5 a pickup gets at most 5
    /// pathfinds before the behaviour finishes.
    /// </summary>
    const int ATTEMPTS_BEFORE_QUIT = 5; // How many times to attempt to get to a pickup before giving up and waiting again.

    /// <summary>
    /// Returns true if the behaviour currently has a pickup to move towards.
    /// </summary>
    bool _pHasPickUp
    {
        // A non-null pickup that is no longer in use counts as none.
        get { return (_pickUp != null && _pickUp._pIsInUse == true) ? true : false;  }
    }
    #endregion

    /// <summary>
    /// Unique identifier for this behaviour type.
    /// </summary>
    public override int _pBehaviourType
    {
        get { return (int)EBehaviourCore.MOVE_TOWARDS_PICKUP; }
    }

    /// <summary>
    /// Should we attempt a replan if our pathfind fails?
    /// </summary>
    bool _pShouldAttemptReplan
    {
        get { return (_attemptsAtThisPickUp < ATTEMPTS_BEFORE_QUIT) ? true : false; }
    }

    /// <summary>
    /// Alias for owner actor so we don't keep casting to a fighter.
    /// </summary>
    ActorFighter _pOwnerActorFighter
    {
        get { return (ActorFighter)_pOwnerActor; }
    }

    /// <summary>
    /// Called when the behaviour is initialised.
    /// </summary>
    public override void InitialiseData()
    {
        SwitchToState(STATE.MTP_WAITING_FOR_PICKUP);

        // Behaviour base class should always be the last initialisation to take place, that way the behaviour will
        // be enabled (on this update!).
        base.InitialiseData();
    }

    /// <summary>
    /// Sets the pickup this behaviour is aiming to recover.
    /// </summary>
    /// <param name="pickUp">The pickup to set as our target.</param>
    public void SetPickUp(ref ActorPickUp pickUp)
    {
        // A null pickup is ignored and the current target is kept.
        if (pickUp == null)
        {
            return;
        }

        // We want to get our new pathfind started if we've already got an old one.
        if (_stateCurrent != STATE.MTP_WAITING_FOR_PICKUP)
        {
            // Entering waiting clears _pickUp and stops movement, so the new pickup must be stored
            // after this switch.
            SwitchToState(STATE.MTP_WAITING_FOR_PICKUP);
        }

        // Reset attempts at this pickup.
        _attemptsAtThisPickUp = 0;

        // Actually set the new pickup we're aiming for.
        _pickUp = pickUp;
    }

    /// <summary>
    /// Called every update after OnUpdate for a given logic step.
    /// Ticked by the update handler.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (_pShouldUpdate == false || _pOwnerActorFighter._pIsFighting == false)
        {
            // Switches only once. When already finished, the update falls through to the state
            // switch, which has no work for that state.
            if (_stateCurrent != STATE.MTP_FINISHED)
            {
                SwitchToState(STATE.MTP_FINISHED);
                return;
            }
        }

        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;
        switch (_stateCurrent)
        {
            case STATE.MTP_WAITING_FOR_PICKUP:
                UpdateWaiting();
                break;

            case STATE.MTP_MOVING:
                UpdateMoving();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// This is called when the behaviour is turned off.  Release any objects we were aiming for and shut down any in progress movements.
    /// </summary>
    protected override void OnShutdown()
    {
        base.OnShutdown();
        // The base call asks any pathfind to stop; dropping the target then makes _pHasPickUp read
        // false.
        _pickUp = null;
    }

    /// <summary>
    /// This is called when the behaviour is paused.  Pause any in progress movements.
    /// </summary>
    protected override void OnPause()
    {
        base.OnPause();
    }

    /// <summary>
    /// Called when the behaviour is unpaused, simply wait for logic to start being processed again.
    /// </summary>
    protected override void OnUnPause()
    {
        base.OnUnPause();

        // If we are currently aiming for a pickup that still exists then we can continue,
        // if we don't have a pickup we'll be unable to move towards anything, so we end
        // prematurely.
        if (_pHasPickUp == true)
        {
            // Goes straight to moving, which starts a new pathfind, counts an attempt and takes a
            // new health baseline.
            SwitchToState(STATE.MTP_MOVING);
            return;
        }
        SwitchToState(STATE.MTP_WAITING_FOR_PICKUP);
    }

    #region Update Methods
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
            case STATE.MTP_WAITING_FOR_PICKUP:
                break;

            // Moving towards pickup.
            case STATE.MTP_MOVING:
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
            case STATE.MTP_WAITING_FOR_PICKUP:
                _pickUp = null; // Probably already null, but for safety and determinism!
                StopMovement();
                break;

            // We've started a new move order, we need to create a new path to move us towards the pickup.
            case STATE.MTP_MOVING:
                CreateMovementTowards();
                if (_pHasOwner == true)
                {
                    // UpdateMoving compares against this, and any drop below it ends the move.
                    _lifeAtMoveStart = _pOwnerActor._pHealth;
                }
                break;

            // Stop movement and then finish!
            case STATE.MTP_FINISHED:
                StopMovement();
                Finish();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Behaviour update function for when the behaviour is waiting for orders (from the outside).
    /// </summary>
    void UpdateWaiting()
    {
        // If we have a pickup, move towards it, otherwise we're done (pickup steered us away, or no way to get to it?)
        if (_pHasPickUp == false)
        {
            SwitchToState(STATE.MTP_FINISHED);
            return;
        }

        // We have pickup, so move towards it.
        SwitchToState(STATE.MTP_MOVING);
    }

    /// <summary>
    /// Behaviour update function for when the behaviour is moving towards the pickup.  This is where we check for
    /// finishing the traversal, getting hit or losing the pickup.
    /// </summary>
    void UpdateMoving()
    {
        // Get ourselves reset by some outside process.
        if (_pHasOwner == false)
        {
            return;
        }

        // Finshed traversal, switch back to waiting.
        if (_pIsFinishedPathTraversal == true)
        {
            // Retry if we finished in error and can still replan, otherwise finish.
            if (_pIsFinishedInError == true && _pHasPickUp == true && _pShouldAttemptReplan == true)
            {
                SwitchToState(STATE.MTP_MOVING);
                return;
            }
            SwitchToState(STATE.MTP_FINISHED);
            return;
        }

        // Finish if we get hit while trying to recover pickup.
        if (_lifeAtMoveStart > _pOwnerActor._pHealth)
        {
            SwitchToState(STATE.MTP_FINISHED);
            return;
        }

        // Finish if our pickup becomes null, e.g. we steered away and despawned it, hazard took it to kill pickup etc.
        if (_pHasPickUp == false)
        {
            SwitchToState(STATE.MTP_FINISHED);
            return;
        }
    }

    /// <summary>
    /// Create a new move towards the pickup we are aiming for.
    /// </summary>
    void CreateMovementTowards()
    {
        PathFinder pathFinder = null;

        // No pickup to move towards!
        if (_pHasPickUp == false)
        {
            // Leaves the state as moving without a pathfind, and UpdateMoving finishes on the
            // missing pickup at the next update.
            return;
        }

        // Counted before the finder is requested, so a failed request also uses an attempt.
        _attemptsAtThisPickUp++;

        // Setup a pathfind to the target.
        if (PathFinderPool._pInstance.GetPathFinder(EPathFinders.TO_DEST_IN_DIRECTION, ref pathFinder) == true)
        {
            _dummyVector = _pickUp._pPosition;
            // The target height is the pickup's map data _yMin, not its position's y.
            _dummyVector.y = _pickUp._pMapData._yMin;
            if (pathFinder != null)
            {
                // The direction set next is normalised, from the owner toward the target.
                pathFinder.SetUp(ref _path, _ourPosCurrent, _dummyVector, _heightDiffMax, 300);

                // Point nodes in direction towards move target.
                ((PathFinderInDir)pathFinder)._pDirection = (_dummyVector - _ourPosCurrent).normalized;

                // Start moving towards pickup.
                MoveToDestUsingPathFinder(pathFinder);
                return;
            }
        }

        // Unable to create a finder.
        Debug.LogWarning("BehaveMoveToPickUp::CreateMovementTowards - Creation of pathfinder failed.");
        // A missing finder ends this behaviour instead of returning to waiting.
        SwitchToState(STATE.MTP_FINISHED);
    }
    #endregion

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
