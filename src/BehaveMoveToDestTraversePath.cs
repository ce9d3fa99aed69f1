using System;
using GameDefines;
using UnityEngine;

/// <summary>
/// Abstract class to build concrete movement behaviours off.  Plots a path to a location set
/// by the concrete children.  Follows this path and handles jumps automatically.  Lowest level
/// class should issue concrete movement requests.
/// </summary>
public abstract class BehaveMoveToDestTraversePath : BehaveBase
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
        /// MTDID_WAITING is the zero value, so a new instance starts here before InitialiseData
        /// runs, and StopMovement treats it as already stopped.
        /// </summary>
        MTDID_WAITING,
        /// <summary>
        /// Entered to cancel the running finder. It stays here until that finder reports it is no
        /// longer working, then starts _pathFinderNext or falls back to waiting.
        /// </summary>
        MTDID_STOPPING_LAST_PATHFIND,
        MTDID_PATHFINDING,
        MTDID_FOLLOWING_PATH,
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
    /// Counts down, not up. It is set to _timeBetweenJumpRequests on each jump request and may end
    /// slightly below zero.
    /// </summary>
    float _timerJump; // A timer of how long since the last jump.
    float _timerStuck; // A timer of how long the owner has been stuck for.
    /// <summary>
    /// Half of _timeBetweenJumpRequests, e.g. 0.75 s gives 0.375 s. A queued jump fires once
    /// _timerJump has fallen to this value.
    /// </summary>
    float _timeBetweenDoubleJumps; // The amount of time before owner should request the second jump.
    float _distAlongPathCurrent; // The distance along the path current location is.
    /// <summary>
    /// Copied from _distAlongPathCurrent before each refresh, so stuck detection compares two
    /// consecutive updates.
    /// </summary>
    float _distAlongPathLast; // The distance along the path the owner was last update.
    PathFinder _pathFinder; // The pathfinder currently being used to plot a path.
    /// <summary>
    /// Held while the old finder is stopping, and moved into _pathFinder once that finder stops
    /// working.
    /// </summary>
    PathFinder _pathFinderNext; // The pathfinder that should be used once current pathfind is cancelled.
    #endregion

    #region Protected Variables
    /////////////////////////////////////////////////////////
    // Protected Variables
    /////////////////////////////////////////////////////////
    // The protected variables should persist longer than the
    // move behaviour itself.
    /////////////////////////////////////////////////////////
    protected PathAi _path; // If successful pathfind the path to our destination.
    protected int _uIdCurrentPathPlot = -1; // The plot the owner is currently closest to on the path. We do NOT own this.
    protected float _distLookAhead = MTDTP_DIST_LOOKAHEAD_DEFAULT; // How far ahead to look when following the path.
    protected float _distLookAheadMax = MTDTP_DIST_LOOKAHEAD_DEFAULT; //Lookahead when running at full speed.
    protected float _distLookAheadMin = MTDTP_DIST_LOOKAHEAD_DEFAULT; //Lookahead when walking.
    /// <summary>
    /// Kept squared so arrival can compare against sqrMagnitude without a square root; the default
    /// 0.2 gives 0.04.
    /// </summary>
    protected float _arrivalRangeSqrd = MTDTP_DIST_ARRIVAL_DEFAULT * MTDTP_DIST_ARRIVAL_DEFAULT; // How close we need to be to our destination to arrive.
    protected float _heightDiffMax = MTDTP_HEIGHTDIFF_DEFAULT; // The max height a fighter can jump to.
    protected Vector3 _posOnPathCurrent = Vector3.zero; // The position on path currently closest to owner.
    protected Vector3 _posFollowPoint = Vector3.zero; // The position on path we should be heading towards.
    protected Vector3 _posOnPathDestination = Vector3.zero; // The location the path ends at, helps with arrival detection.
    private float _heightDiffPerJump = MTDTP_HEIGHTDIFF_DEFAULT; // How high can a single jump take a fighter.
    private float _timeBetweenJumpRequests = MTDTP_TIME_BETWEEN_JUMPS_DEFAULT; // How long before double jump is considered?
    #endregion

    #region Private Variables
    /////////////////////////////////////////////////////////
    // Private Variables
    /////////////////////////////////////////////////////////
    // The private variables should be a part of the actual
    // behaviour (not an outside influence), that makes them
    // private.
    /////////////////////////////////////////////////////////
    private bool _atDestination = false; // Has our pathfinder reached its destination.
    private bool _inError = false; // Something went wrong, e.g. don't reach arrival range before stuck cut off!
    private int _numJumpsToRequest = 0; // The number of jumps we should request over the current path.
    #endregion

    private const float MTDTP_TIME_BETWEEN_JUMPS_DEFAULT = 0.75f; // How long do we wait for the height to be reached before requesting double jump.
    private const float MTDTP_HEIGHTDIFF_DEFAULT = 2.0f; // Fighter height should be just below.
    private const float MTDTP_DIST_LOOKAHEAD_DEFAULT = 3.0f; // How far along the path we should apply travel in a straight line towards.
    private const float MTDTP_DIST_ARRIVAL_DEFAULT = 0.2f; // How close we need to be to be "at the destination".
    private const float MTDTP_DEBUG_SPHERE_SIZE = 0.25f; // The size of the debug sphere.
    private const float MTDTP_DEBUG_SPHERE_SIZE_SMALL = 0.15f; // The size of the small debug sphere.
    /// <summary>
    /// Stuck time builds only across consecutive updates without progress; at 60 updates per second
    /// 0.5 s is about 30 updates.
    /// </summary>
    private const float MTDTP_TIME_STUCK_CUTOFF = 0.5f; // How long we should be unable to advance before considering ourselves stuck.
    private const float MTDTP_DIST_STUCK_LEEWAY = 0.05f; // How much we can move without being considered not stuck.
    /// <summary>
    /// Units of lookahead change per second; at 60 updates per second the lookahead moves by about
    /// 0.083 per update.
    /// </summary>
    private const float MTDTP_SPEED_LOOKAHEAD_DIST_CHANGE = 5.0f; // How quickly to change between lookahead min/max.

    /// <summary>
    /// Have we reached our destination, or an error has occurred, basically we've stopped moving.
    /// </summary>
    protected bool _pIsFinishedPathTraversal
    {
        // Both flags are cleared by MoveToDestUsingPathFinder, so a new move request resets this
        // to false.
        get { return _atDestination || _inError; }
    }

    /// <summary>
    /// Finshed the path, but in an error state, e.g. ended path without reaching a good final position.
    /// </summary>
    protected bool _pIsFinishedInError
    {
        get { return _inError; }
    }

    #region Virtual Methods
    /////////////////////////////////////////////////////////
    // Virtual Methods
    /////////////////////////////////////////////////////////
    // These are methods we can override in our derived
    // behaviours while still making use of the base behaviour.
    //
    // e.g. BehaveMoveToOrigin inherits from this class but
    // still needs all of the functionality of the base.
    /////////////////////////////////////////////////////////

    /// <summary>
    /// Called when the behaviour is initialised.
    /// </summary>
    public override void InitialiseData()
    {
        if (_path == null)
        {
            // Created only once; later initialisations reuse the same path object.
            _path = new PathAi();
        }

        // Grab fighter jump time.
        if (_pHasOwner == true && _pOwnerActor._pDataActor != null)
        {
            // Each value is optional actor data, and a missing entry keeps the default. The
            // unboxing cast requires the stored object to be a float.
            _dummyData = _pOwnerActor._pDataActor.TryGet("Jump_TimeInAir");
            if (_dummyData != null)
            {
                _timeBetweenJumpRequests = (float)_dummyData;
            }

            _dummyData = _pOwnerActor._pDataActor.TryGet("Movement_HeightDiffMax");
            if (_dummyData != null)
            {
                _heightDiffMax = (float)_dummyData;
            }

            _dummyData = _pOwnerActor._pDataActor.TryGet("Movement_HeightDiffPerJump");
            if (_dummyData != null)
            {
                _heightDiffPerJump = (float)_dummyData;
            }

            _dummyData = _pOwnerActor._pDataActor.TryGet("Movement_DistLookAheadMax");
            if (_dummyData != null)
            {
                _distLookAheadMax = (float)_dummyData;
            }

            _dummyData = _pOwnerActor._pDataActor.TryGet("Movement_DistLookAheadMin");
            if (_dummyData != null)
            {
                _distLookAheadMin = (float)_dummyData;
                // The lookahead starts from the minimum only when that value comes from actor
                // data; otherwise it keeps its current value.
                _distLookAhead = _distLookAheadMin;
            }

            _dummyData = _pOwnerActor._pDataActor.TryGet("Movement_ArrivalRange");
            if (_dummyData != null)
            {
                // The data holds a plain range; squaring it matches the squared default, e.g. 0.5
                // becomes 0.25.
                _arrivalRangeSqrd = (float)_dummyData;
                _arrivalRangeSqrd *= _arrivalRangeSqrd;
            }
        }
        _dummyData = null;

        // Drops any jumps still queued from an earlier path. The halving below uses whichever jump
        // time is set by now, default or actor data.
        _numJumpsToRequest = 0;

        // Calculates how long between jump requests should be made when required.
        _timeBetweenDoubleJumps = _timeBetweenJumpRequests * 0.5f;

        // Move into the initial state.
        SwitchToState(STATE.MTDID_WAITING);
    }

    /// <summary>
    /// Attempt to move to a destination that we've set up a pathfinder for.
    /// </summary>
    /// <param name="pathFinder">The pathfinder we want to try and use</param>
    protected bool MoveToDestUsingPathFinder(PathFinder pathFinder)
    {
        // Flags are cleared before the null check, so even a rejected request leaves the traversal
        // not finished.
        _atDestination = false;
        _inError = false;

        _distAlongPathCurrent = 0.0f;
        _distAlongPathLast = 0.0f;
        _timerStuck = 0.0f;

        // Just in case behaviour is destroyed.
        if (pathFinder == null)
        {
            // Returns false only for a null finder, and the state is left as it was.
            return false;
        }

        // Check to see if an existing pathfind is currently running.
        if (_pathFinder != null && _pathFinder._pIsWorking == true)
        {
            // The new finder cannot start until the running one has stopped, so it is parked here.
            _pathFinderNext = pathFinder;
            SwitchToState(STATE.MTDID_STOPPING_LAST_PATHFIND);
            return true;
        }
        // Otherwise, start right away.
        _pathFinder = pathFinder;
        SwitchToState(STATE.MTDID_PATHFINDING);
        return true;
    }

    /// <summary>
    /// Stops the moving system, useful for stopping moving before behaviour is completed/destroyed.
    /// </summary>
    protected void StopMovement()
    {
        // Already idle, so skipping avoids a second StopAllMovement and a second return of finders
        // to the pool.
        if (_stateCurrent == STATE.MTDID_WAITING)
        {
            return;
        }

        if (_pHasOwner == true)
        {
            _pOwnerBrain.StopAllMovement();
        }
        SwitchToState(STATE.MTDID_WAITING);
    }
    #endregion

    #region Base Behaviour Methods
    /////////////////////////////////////////////////////////
    // Base Behaviour Methods
    /////////////////////////////////////////////////////////
    // The following methods are being overridden from the
    // BehaveBase class, but implemented here for ALL
    // concrete classes deriving from BehaveMoveToDestTraversePath.
    /////////////////////////////////////////////////////////

    /// <summary>
    /// Called every update after OnUpdate for a given logic step.
    /// Ticked by the update handler.
    /// </summary>
    protected override void OnUpdate()
    {
        // Abort if owner is gone.
        if (_pOwnerBrain == null && _stateCurrent != STATE.MTDID_WAITING)
        {
            // Entering waiting returns both finders to the pool, so nothing keeps running without
            // a brain.
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }

        // Update the pathfinder if there is one.
        if (_pathFinder != null)
        {
            // The finder advances before the state update, so UpdatePathFinding and
            // UpdateStoppingLastPathFind see this update's result.
            _pathFinder.Update();
        }

        // Count down the timer since the last jump request.
        if (_timerJump > 0.0f)
        {
            // Only counted down while positive. At or below zero, UpdateInputs may plan new jumps.
            _timerJump -= Time.deltaTime;
        }

        _timerBehaviour += Time.deltaTime;
        _timerState += Time.deltaTime;
        switch (_stateCurrent)
        {
            // Do nothing behaviour.
            case STATE.MTDID_WAITING:
                break;

            // Stopping existing pathfind before restarting using a new one.
            case STATE.MTDID_STOPPING_LAST_PATHFIND:
                UpdateStoppingLastPathFind();
                break;

            // Waiting for pathfind to plot through the level geometry.
            case STATE.MTDID_PATHFINDING:
                UpdatePathFinding();
                break;

            // Traversing the plot path requesting jumps when reaching plots that require jumps.
            case STATE.MTDID_FOLLOWING_PATH:
                // Order matters because each step reads what the one before set: plot id and path
                // distances, then lookahead, follow point, move order and arrival. Stuck detection
                // reads both path distances.
                UpdatePosOnPath();
                UpdateLookAheadDist();
                UpdateFollowPoint();
                UpdateInputs();
                UpdateArrival();
                UpdateStuckDetection();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Called every fixed update after OnFixedUpdate for a given logic step.
    /// Ticked by the fixed update handler.
    /// </summary>
    protected override void OnFixedUpdate()
    {
    }

    /// <summary>
    /// Called every late update after OnLateUpdate for a given logic step.
    /// Ticked by the late update handler.
    /// </summary>
    protected override void OnLateUpdate()
    {
    }

    /// <summary>
    /// This is called when the behaviour is turned off.
    /// Here we cancel any in progress pathfinds.
    /// </summary>
    protected override void OnShutdown()
    {
        // Stopping cancels a running finder; with none, the next state update drops to waiting. A
        // finder parked in _pathFinderNext is started once the old one stops.
        SwitchToState(STATE.MTDID_STOPPING_LAST_PATHFIND);
    }

    /// <summary>
    /// This is called when the behaviour is paused.
    /// Here we cancel any in progress pathfinds.
    /// </summary>
    protected override void OnPause()
    {
        SwitchToState(STATE.MTDID_STOPPING_LAST_PATHFIND);
    }

    /// <summary>
    /// Called when the behaviour is unpaused, nothing to do here.
    /// </summary>
    protected override void OnUnPause()
    {
    }
    #endregion

    #region Update Methods
    /////////////////////////////////////////////////////////
    // Update Methods
    /////////////////////////////////////////////////////////
    // We may need some concrete updates on some behaviours
    // to change how the follow point updates.
    /////////////////////////////////////////////////////////

    /// <summary>
    /// Can be overridden to change the way we determine how far along the path we should position the follow point.
    /// </summary>
    protected virtual void UpdateLookAheadDist()
    {
        // Without a brain there is no speed to scale by, so the maximum lookahead is used.
        if (_pOwnerBrain == null)
        {
            _distLookAhead = _distLookAheadMax;
            return;
        }

        float distLookAheadTarget;
        // On a descending plot the lookahead is snapped to the distance to the next plot. This is
        // only the starting value, since MoveTowards below still shifts it toward the target.
        if (_path != null && _path.Contains(_uIdCurrentPathPlot) == true && _path[_uIdCurrentPathPlot] != null && _path[_uIdCurrentPathPlot]._pHasNext == true && _path[_uIdCurrentPathPlot]._heightDiff < 0.0f)
        {
            _distLookAhead = _path[_uIdCurrentPathPlot]._distToNextPlot;
        }

        // Lookahead lower when running as they get closer to targeting themselves.
        distLookAheadTarget = _distLookAheadMax;
        // While jumping the minimum lookahead is targeted regardless of speed.
        if (_pOwnerActor != null && _pOwnerActor._pMovementSystem != null && _pOwnerActor._pMovementSystem._pIsJumping == true)
        {
            distLookAheadTarget = _distLookAheadMin;
        }
        else
        {
            // Linear blend by normalised speed, e.g. min 1 and max 3 at speed 0.5 gives 2.
            distLookAheadTarget = _distLookAheadMin + ((_distLookAheadMax - _distLookAheadMin) * _pOwnerBrain._pSpeedNormalised);
        }
        // Eases by at most MTDTP_SPEED_LOOKAHEAD_DIST_CHANGE per second instead of jumping to the
        // target.
        _distLookAhead = Mathf.MoveTowards(_distLookAhead, distLookAheadTarget, MTDTP_SPEED_LOOKAHEAD_DIST_CHANGE * Time.deltaTime);
    }
    #endregion

    #region Update Methods To Be Implemented
    /////////////////////////////////////////////////////////
    // Update Methods To Be Implemented
    /////////////////////////////////////////////////////////
    // These update methods are the heart of the base behaviour
    // and so should be being called for every single concrete
    // behaviour, hence why they are not virtual.
    /////////////////////////////////////////////////////////

    /// <summary>
    /// Switches between the different internal states, calling appropriate Enter/Exit methods.
    /// </summary>
    /// <param name="stateNew">The new state to move into</param>
    void SwitchToState(STATE stateNew)
    {
        // Exit old state.
        switch (_stateCurrent)
        {
            // Exit actions are empty in every state; all work happens on entry.
            case STATE.MTDID_WAITING:
                break;
            case STATE.MTDID_STOPPING_LAST_PATHFIND:
                break;
            case STATE.MTDID_PATHFINDING:
                break;
            case STATE.MTDID_FOLLOWING_PATH:
                break;
        }

        // Reset state timer.
        _timerState = 0.0f;

        // Set new state.
        _stateCurrent = stateNew;

        // Enter new state.
        switch (_stateCurrent)
        {
            // Only a stop request. UpdateStoppingLastPathFind polls _pIsWorking to see when the
            // finder has actually stopped.
            case STATE.MTDID_STOPPING_LAST_PATHFIND:
                if (_pathFinder != null)
                {
                    _pathFinder.StopPathFind(false);
                }
                break;
            case STATE.MTDID_PATHFINDING:
                if (_pathFinder != null)
                {
                    _pathFinder.Start();
                }
                break;
            case STATE.MTDID_FOLLOWING_PATH:
                // Return finder BEFORE setting initial vars so we never destroy our good path.
                PathFinderPool._pInstance.ReturnPathFinder(ref _pathFinder);

                // Following starts with the shortest lookahead, and UpdateLookAheadDist eases it
                // up from there.
                _distLookAhead = _distLookAheadMin;
                if (_path != null)
                {
                    // Following always begins at the first plot, and UpdatePosOnPath moves the id
                    // forward from there.
                    _uIdCurrentPathPlot = _path._uIdFirstPlot;

                    // Grab the plot if it exists.
                    if (_path.Contains(_uIdCurrentPathPlot) == true)
                    {
                        _posOnPathCurrent = _path[_uIdCurrentPathPlot]._posWorld;
                    }

                    // Grab the final position on the path.
                    if (_path._pLastPlot != null)
                    {
                        // UpdateArrival measures against this point. With no last plot the
                        // previous value is kept, which is Vector3.zero on a new instance.
                        _posOnPathDestination = _path._pLastPlot._posWorld;
                    }
                }
                break;
            // Arrival, stuck detection, a failed pathfind and StopMovement all end here.
            case STATE.MTDID_WAITING:
                // Also return the next pathfind in case we're just going to destroy these.
                PathFinderPool._pInstance.ReturnPathFinder(ref _pathFinderNext);
                PathFinderPool._pInstance.ReturnPathFinder(ref _pathFinder);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Update function for when we are waiting for the last pathfind to be stopped. Once it is we can
    /// start a new pathfind going.
    /// </summary>
    void UpdateStoppingLastPathFind()
    {
        // Return to invalid state!
        if (_pathFinder == null)
        {
            // Nothing to wait for, so go idle.
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }

        // We've successfully switched pathfinders, so reset to next state.
        if (_pathFinder._pIsWorking == false)
        {
            // The stopped finder goes back to the pool before the parked one takes its place.
            PathFinderPool._pInstance.ReturnPathFinder(ref _pathFinder);
            if (_pathFinderNext != null)
            {
                _pathFinder = _pathFinderNext;
                _pathFinderNext = null;
                SwitchToState(STATE.MTDID_PATHFINDING);
                return;
            }

            _pathFinder = null;
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }
    }

    /// <summary>
    /// Update function for when we are currently performing a pathfind. Once it is over, if we've had success,
    /// we then traverse the path.
    /// </summary>
    void UpdatePathFinding()
    {
        // Return to invalid state!
        if (_pathFinder == null)
        {
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }

        if (_pathFinder._pIsWorking == false)
        {
            if (_pathFinder._pHasFoundDestination == true)
            {
                SwitchToState(STATE.MTDID_FOLLOWING_PATH);
                return;
            }

            // Unable to find destination.
            _inError = true;
            // _inError is set before this switch, so derived behaviours see a traversal finished
            // in error and can replan.
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }
    }

    /// <summary>
    /// Updates where on the path the owner is currently located (this is used to follow the path and request jumps at the right time).
    /// </summary>
    void UpdatePosOnPath()
    {
        // With no path the distances keep their last values, so stuck detection sees no progress.
        if (_path == null)
        {
            return;
        }

        // Update the closest location on path and current plot id.
        _posOnPathCurrent = _path.GetPositionOnPath(ref _uIdCurrentPathPlot, ref _ourPosCurrent);

        // Update the distance the owner has travelled along the path.
        _distAlongPathLast = _distAlongPathCurrent;
        // Read after _uIdCurrentPathPlot was updated above, so the distance is measured from the
        // plot just found.
        _distAlongPathCurrent = _path.GetDistanceAlongPath(_uIdCurrentPathPlot, ref _ourPosCurrent);
    }

    /// <summary>
    /// Updates where on the path we should follow to at the moment.  This is generally when we're going in a straight line, but can differ when we need to jump.
    /// </summary>
    void UpdateFollowPoint()
    {
        if (_path == null)
        {
            return;
        }
        
        // The follow point lies _distLookAhead further along from the nearest point on the path.
        _posFollowPoint = _path.GetFollowPoint(_uIdCurrentPathPlot, ref _posOnPathCurrent, _distLookAhead);
    }

    /// <summary>
    /// Issues the move order towards the follow point and handles jumping.
    /// </summary>
    void UpdateInputs()
    {
        float jumpHeightNeeded = 0.0f;
        if (_pHasOwner == true)
        {
            // Always issue move order towards the next point on the path.
            _pOwnerBrain.IssueMoveOrder(_posFollowPoint);
        }

        // Handle our jump request, since it could take several updates to for fighters to ascend
        // the path, we will request several double jumps.
        if (_numJumpsToRequest > 0)
        {
            // Each queued jump waits until _timerJump falls to half the jump time. With 0.75 s,
            // jumps fire about 0.375 s apart, and the first fires about 0.375 s after planning.
            if (_timerJump <= _timeBetweenDoubleJumps)
            {
                ((ActorFighter)_pOwnerBrain._pOwnerActor)._pInput.SetInput(EInput.JUMP, 1.0f);
                _numJumpsToRequest--;
                // Restarting the timer spaces out the next queued jump. After the last jump it
                // keeps planning blocked for a full jump time.
                _timerJump = _timeBetweenJumpRequests;
            }
        }
        // Determine jumps if we've fully footed ourselves on our last jump.
        else
        {
            // New jumps are only planned once the previous jump time has fully run out.
            if (_timerJump <= 0.0f)
            {
                // Determine height difference between plots.
                if (_path != null && _path.Contains(_uIdCurrentPathPlot) == true)
                {
                    // Checks the current plot, then the next, then the one after, and uses the
                    // first jump link found.
                    if (_path[_uIdCurrentPathPlot]._isJumpLink == true)
                    {
                        jumpHeightNeeded = _path[_uIdCurrentPathPlot]._heightDiff;
                    }
                    else if (_path[_uIdCurrentPathPlot]._pHasNext == true)
                    {
                        if (_path[_uIdCurrentPathPlot]._next._isJumpLink == true)
                        {
                            jumpHeightNeeded = _path[_uIdCurrentPathPlot]._next._heightDiff;
                        }
                        // Lookahead 2 plots in case we've already started the jump.
                        else if (_path[_uIdCurrentPathPlot]._next._pHasNext == true && _path[_uIdCurrentPathPlot]._next._next._isJumpLink == true)
                        {
                            jumpHeightNeeded = _path[_uIdCurrentPathPlot]._next._next._heightDiff;
                        }
                    }
                }

                // Only upward jump links queue jumps; level or downward links need none.
                if (jumpHeightNeeded > 0.0f)
                {
                    _timerJump = _timeBetweenJumpRequests;
                    // Queues ceil(height / _heightDiffPerJump) jumps: height 5 at 2 per jump gives
                    // 3, height 4 gives 2. _heightDiffPerJump must be positive or this loop does
                    // not end.
                    while (jumpHeightNeeded > 0.0f)
                    {
                        _numJumpsToRequest++;
                        jumpHeightNeeded -= _heightDiffPerJump;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update to see if we've arrived at our destination.
    /// </summary>
    void UpdateArrival()
    {
        // Compare end of path to current position (might not be player position!) and work out
        // if we've arrived or not.
        if ((_ourPosCurrent - _posOnPathDestination).sqrMagnitude <= _arrivalRangeSqrd)
        {
            // Derived behaviours read this through _pIsFinishedPathTraversal.
            _atDestination = true;
            SwitchToState(STATE.MTDID_WAITING);
            return;
        }
    }

    /// <summary>
    /// Update to check if we're stuck, we'll only ever consider ourselves stuck if we cannot advance along the path even when moving.
    /// </summary>
    void UpdateStuckDetection()
    {
        // Only if we're at the same position along path AND the owner is at same position.
        if (_distAlongPathLast >= _distAlongPathCurrent && _ourPosCurrent.IsApproximately(_ourPosLast, MTDTP_DIST_STUCK_LEEWAY) == true)
        {
            // Counts only while the owner made no path progress and moved no more than
            // MTDTP_DIST_STUCK_LEEWAY this update.
            _timerStuck += Time.deltaTime;
            if (_timerStuck >= MTDTP_TIME_STUCK_CUTOFF)
            {
                // After MTDTP_TIME_STUCK_CUTOFF without progress the traversal ends in error, so
                // the owner can replan.
                _inError = true;
                SwitchToState(STATE.MTDID_WAITING);
                return;
            }
        }
        else
        {
            // Any progress resets the stuck time entirely.
            _timerStuck = 0.0f;
        }
    }
    #endregion

    #region Debug
    /// <summary>
    /// Debug draw method to visualise what the behaviour is currently doing.
    /// Ticked by the gizmos handler.
    /// </summary>
    public override void OnDrawGizmos()
    {
        // These positions are only maintained while following a path.
        if (_stateCurrent != STATE.MTDID_FOLLOWING_PATH)
        {
            return;
        }

        // Follow point.
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(_posOnPathCurrent, MTDTP_DEBUG_SPHERE_SIZE);

        Gizmos.color = Color.green;
        Gizmos.DrawSphere(_posFollowPoint, MTDTP_DEBUG_SPHERE_SIZE);
        Gizmos.DrawLine(_posOnPathCurrent, _posFollowPoint);

        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(_ourPosCurrent, MTDTP_DEBUG_SPHERE_SIZE);
        Gizmos.DrawLine(_posOnPathCurrent, _ourPosCurrent);

        // Draw plots on path.
        if (_path != null)
        {
            Gizmos.color = Color.white;
            for (int i = 0; i < _path.Count; ++i)
            {
                if (_path._pPathByIndex[i] == null)
                {
                    continue;
                }

                Gizmos.DrawSphere(_path._pPathByIndex[i]._posWorld, MTDTP_DEBUG_SPHERE_SIZE_SMALL);
                if (_path._pPathByIndex[i]._pHasPrev == true)
                {
                    // Each plot draws a line back to its previous plot, so every segment is drawn
                    // once.
                    Gizmos.DrawLine(_path._pPathByIndex[i]._posWorld, _path._pPathByIndex[i]._prev._posWorld);
                }
            }
        }
    }

    /// <summary>
    /// Debug and research GUI that allows us to debug during gameplay and develop new functionality quickly.
    /// </summary>
    /// <param name="width">The width of the debug boxes</param>
    /// <param name="textPos">Position to draw text in</param>
    /// <param name="style">The debug text style to use</param>
    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
    }
    #endregion
}
