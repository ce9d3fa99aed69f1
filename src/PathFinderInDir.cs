/*
 * Searches waypoint space from start toward destination, expanding plots in a link order centred
 * on a preferred direction. Start snaps both endpoints to level data, seeds the path with the
 * start plot and runs a first slice. Each later update cycles round-robin over the plots, one link
 * per step, until the destination node is reached, a full pass makes no progress, or the step
 * limit is hit. Plots try three links first and the rest only once backtracked; plots that exhaust
 * their links without progress become dead ends.
 */
using UnityEngine;

public class PathFinderInDir : PathFinder
{
	private const int NUM_LINKS_FIRST_PASS = 3;
    private const float DEBUG_SPHERE_SIZE = 0.25f;

    private const string DEBUG_PREFIX = "<color=#B5B5B5><b>PATHFIND CAID - </b></color>";
    
    /// <summary>
    /// Persists across frames so the round-robin resumes where the last slice stopped.
    /// </summary>
    private int _nextIndex;
    /// <summary>
    /// Row of the link-order table, chosen once per search from the direction.
    /// </summary>
    private int _linkIndexToStart;
    private int _finishPosId;

    private Vector3 _dir = Vector3.forward;

    //***temp data
    private PathPlot _dummyPlot;
    private PathPlot _dummyPlotNext;
    private LevelMap.PosData _dataStart;
    private LevelMap.PosData _dummyData;
    //****

    //this is a look up table to determine the legacy of the links on each plots, used to determine which link is closed to the direction
    private readonly int[,] _lookUpTableClosestLinkOrder = new int[,]{{0,1,7,2,6,3,5,4}
                                                                     ,{1,2,0,3,7,4,6,5}
                                                                     ,{2,3,1,4,0,5,7,6}
                                                                     ,{3,4,2,5,1,6,0,7}
                                                                     ,{4,5,3,6,2,7,1,0}
                                                                     ,{5,6,4,7,3,0,2,1}
                                                                     ,{6,7,5,0,4,1,3,2}
                                                                     ,{7,0,6,1,5,2,4,3}};

    /// <summary>
    /// Must be set before Start, which reads it to pick the link order; it defaults to forward.
    /// </summary>
    public Vector3 _pDirection { set { _dir = value; } }
    override public EPathFinders _pType { get { return EPathFinders.TO_DEST_IN_DIRECTION; } }



    override public bool Start()
    {
        if (_path == null)
        {
            Debug.LogWarning(DEBUG_PREFIX + "Path has not been set, can not start pathfind.");
            return false;
        }

        if (LevelMap._pInstance == null)
        {
            return false;
        }

        //look up the wp data the start and end points are touching
        if (!LevelMap._pInstance.LookUpPosData(_posStart, ref _dataStart))
        {
            Debug.LogWarning(DEBUG_PREFIX + "starting pos not in WP space, pathfind will not start.");
            return false;
        }

        if (!LevelMap._pInstance.LookUpPosData(_posDestination, ref _dummyData))
        {
            Debug.LogWarning(DEBUG_PREFIX + "finish pos not in WP space, pathfind will not start.");
            return false;
        }

        // The destination height is snapped to its waypoint, and that waypoint's node id is what
        // ends the search.
        _posDestination.y = _dummyData._y;
        _finishPosId = _dummyData._uId;

        if (!_path.PrepareForNewPath())
        {
            Debug.LogWarning(DEBUG_PREFIX + "path initialisation failed, pathfind will not start.");
            return false;
        }

        _linkIndexToStart = LevelMap._pInstance.GetLinkIndexClosestToDirection(ref _dir);
        // A null _dummyPlot gives the start plot no _prev, which makes it the first plot when the
        // chain is traced back.
        _dummyPlot = null;
        _nextIndex = 0;

        _path.AddPathPlot(0, ref _dummyPlot, ref _dataStart);
        
        _isWorking = true;

        // Runs the first slice immediately inside Start.
        Update();

        return true;
    }

    override protected void UpdatePathFinding()
    {
        if (_pFinishedLooking)
        {
            return;
        }

        // Only link attempts count toward _stepsPerFrame, and the count restarts each slice.
        _numStepsThisFrame = 0;

        //invalid path
        if (_path.Count == 0)
        {
            return;
        }

        if (_path.Count <= _nextIndex)
        {
            _nextIndex = 0;
        }

        bool isFinished = false;
        bool hasLooped = false;
        // Counts plots visited since the last link attempt. Reaching the path count without one
        // means a whole pass made no progress, so the search fails.
        int numPathPlotSinceSolution = 0;

        while (!isFinished)
        {
            _dummyPlot = _pPathByIndex[_nextIndex];
            _nextIndex++;
            if (_pPathByKey.Count <= _nextIndex)
            {
                _nextIndex = 0;
            }

            numPathPlotSinceSolution++;
            // Skips the check on the first visit of a lone start plot, so a one-plot path still
            // gets its first chance to expand.
            if (_path.Count > 1 || numPathPlotSinceSolution > 1)
            {
                if ((numPathPlotSinceSolution >= _path.Count) && !hasLooped)
                {
                    _inError = true;
                    Debug.LogWarning(DEBUG_PREFIX + "Destination Not found, Path find failed");
                    return;
                }
            }

            if (hasLooped)
            {
                numPathPlotSinceSolution = 0;
                hasLooped = false;
            }

            if (_dummyPlot == null)
            {
                continue;
            }

            //do some validity checks
            if (_dummyPlot._posData == null)
            {
                continue;
            }
            if (_dummyPlot._deadEnd)
            {
                continue;
            }

            // Setting _deadEnd also stops the eligibility test below before _links is indexed.
            if (!_dummyPlot._posData._valid || _dummyPlot._posData._links == null)
            {
                _dummyPlot._deadEnd = true;
                if (_dummyPlot._pHasPrev)
                {
                    _dummyPlot._prev._backTracked = true;
                }
            }

            // Once every link is checked, a plot that led nowhere becomes a dead end. Its parent
            // is flagged backtracked so the parent goes on to its remaining links.
            if (_dummyPlot._linksChecked > NUM_LINKS_FIRST_PASS && _dummyPlot._linksChecked >= WaypointLinks.TOTAL_NUM_LINKS_PER_POS)
            {
                if (_dummyPlot._linksTraversed == 0)
                {
                    _dummyPlot._deadEnd = true;
                }
                if (_dummyPlot._pHasPrev)
                {
                    _dummyPlot._prev._backTracked = true;
                }
            }

            //hasnt been backtracked to so only try three links
            if (_dummyPlot._linksChecked == NUM_LINKS_FIRST_PASS && _dummyPlot._linksTraversed == 0)
            {
                // After three fruitless first-pass links, the plot flags itself backtracked so it
                // can continue past the first pass.
                _dummyPlot._backTracked = true;
            }
            
            // A plot is eligible only when it is not a dead end, links remain, and it is either
            // still in its first three links or backtracked.
            _dummyPlot._waitingForIteration = !_dummyPlot._deadEnd && (_dummyPlot._linksChecked < WaypointLinks.TOTAL_NUM_LINKS_PER_POS) && (_dummyPlot._backTracked || (_dummyPlot._linksChecked < NUM_LINKS_FIRST_PASS));
            if (!_dummyPlot._waitingForIteration)
            {
                continue;
            }

            //we are waiting for iteration so we can do some stepping here
            int dirIndex = _lookUpTableClosestLinkOrder[_linkIndexToStart, _dummyPlot._linksChecked++];
            float score = _dummyPlot._score + _dummyPlot._linksChecked;

            hasLooped = true;

            _numStepsThisFrame++;
            _numIterationsTotal++;

            //is the link valid?
            if (_dummyPlot._posData._links[dirIndex] != null
                && _dummyPlot._posData._links[dirIndex]._pIsPotential
                && _dummyPlot._posData._links[dirIndex]._yDiff <= _heightDiffMax)
            {
                _dummyData = _dummyPlot._posData._links[dirIndex]._posLinkedTo;
                if (_dummyData != null)
                {
                    // Stepping back to the parent plot's node is rejected.
                    bool invalid = _dummyPlot._prev != null && _dummyData._uId == _dummyPlot._prev._nodeUId;
                    if (!invalid)
                    {
                        // A node already on the path is re-parented only when this route scores
                        // lower. ResetFunctionalData clears its search flags and links but keeps
                        // its counters, position and level data.
                        if (_pPathByKey.Contains(_dummyData._uId))
                        {
                            _dummyPlotNext = _pPathByKey[_dummyData._uId];
                            if (_dummyPlotNext != null && _dummyPlotNext._score > score)
                            {
                                _dummyPlotNext.ResetFunctionalData();
                                _dummyPlotNext._score = score;
                                _dummyPlotNext._prev = _dummyPlot;
                                _dummyPlot._linksTraversed++;
                            }
                        }
                        else
                        {
                            _dummyPlotNext = _pPathByKey.AddPathPlot(score, ref _dummyPlot, ref _dummyData);
                            _dummyPlot._linksTraversed++;
                        }

                        // Reaching the finish node completes the search at once, even mid-slice.
                        if (_dummyPlotNext != null && _dummyPlotNext._nodeUId == _finishPosId)
                        {
                            DestinationFound(ref _dummyPlotNext);
                            return;
                        }
                    }
                }
            }
            
            //have we looked at enough plot for this iteration?
            isFinished = _foundDestination || _numStepsThisFrame == _stepsPerFrame;
        }
    }

    /// <summary>
    /// Magenta spheres mark the endpoints, joined by a line. During the search, plots are red for
    /// dead end, yellow for backtracked, green for waiting and cyan otherwise, each with a line to
    /// its parent; a found path is drawn in white.
    /// </summary>
    override public void OnDrawGizmos()
    {
        if (_path == null)
        {
            return;
        }

        if (!_pIsWorking && !_pHasFoundDestination)
        {
            return;
        }

        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(_posStart, DEBUG_SPHERE_SIZE);
        Gizmos.DrawSphere(_posDestination, DEBUG_SPHERE_SIZE);
        Gizmos.DrawLine(_posDestination, _posStart);

        if (!_foundDestination)
        {
            for (int i = 0; i < _path.Count; i++)
            {
                if (_pPathByIndex[i] == null)
                {
                    continue;
                }

                if (_pPathByIndex[i]._deadEnd)
                {
                    Gizmos.color = Color.red;
                }
                else if (_pPathByIndex[i]._backTracked)
                {
                    Gizmos.color = Color.yellow;
                }
                else if (_pPathByIndex[i]._waitingForIteration)
                {//must have to of been the closest at the point because they haven't been looked at yet
                    Gizmos.color = Color.green;
                }
                else                 
                {
                    Gizmos.color = Color.cyan;
                }

                Gizmos.DrawSphere(_pPathByIndex[i]._posWorld, DEBUG_SPHERE_SIZE);

                if (_pPathByIndex[i]._pHasPrev)
                {
                    Gizmos.DrawLine(_pPathByIndex[i]._posWorld, _pPathByIndex[i]._prev._posWorld);
                }
            }
        }
        else if (_foundDestination && !_isWorking)
        {
            Gizmos.color = Color.white;
            for (int i = 0; i < _path.Count; i++)
            {
                if (_pPathByIndex[i] == null)
                {
                    continue;
                }

                Gizmos.DrawSphere(_pPathByIndex[i]._posWorld, DEBUG_SPHERE_SIZE);

                if (_pPathByIndex[i]._pHasPrev)
                {
                    Gizmos.DrawLine(_pPathByIndex[i]._posWorld, _pPathByIndex[i]._prev._posWorld);
                }
            }
        }
    }
}
