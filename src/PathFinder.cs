/*
 * Base for path searches that run in slices across frames. After SetUp supplies the path and
 * endpoints, a subclass Start begins the search and Update is called each frame. While the search
 * is unfinished Update runs UpdatePathFinding; once found, errored or aborted, it runs
 * UpdateCleanUp until the path is trimmed and closed. DestinationFound fills forward links and
 * total length by walking _prev back from the destination.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public abstract class PathFinder
{
    protected const int NUM_STEPS_PER_FRAME = 300;
    private const int NUM_REMOVALS_PER_FRAME = 200;

    /// <summary>
    /// Static, so the count is shared by every path finder instance.
    /// </summary>
    protected static int _numStepsThisFrame = 0;

    protected int _stepsPerFrame;
    protected int _numIterationsTotal;	
    protected bool _isWorking;
    protected bool _foundDestination;
    protected bool _aborted;
    protected bool _inError;

    protected float _heightDiffMax;

    protected PathAi _path;

    protected Vector3 _posStart;
    protected Vector3 _posDestination;

    abstract public EPathFinders _pType { get; }
    public int _pNumIterations { get { return _numIterationsTotal; } }
    public bool _pIsWorking { get { return _isWorking; } }
    public bool _pHasFoundDestination { get { return _foundDestination; } }
    /// <summary>
    /// Found, error or aborted each end the search phase, after which Update switches to clean-up
    /// while _isWorking stays true.
    /// </summary>
    public bool _pFinishedLooking { get { return _inError || _foundDestination || _aborted; } }
    protected PathAi _pPathByKey { get { return _path; } }
    protected Collection<PathPlot> _pPathByIndex { get { return _path; } }//pretty much his method has been impoverished by the necessity to support unitys lack of dictionary serialisation



    abstract public bool Start();
    abstract protected void UpdatePathFinding();



    public void SetUp(ref PathAi path, Vector3 posStart, Vector3 posDestination, float heightDiffMax, int stepsPerFrame = NUM_STEPS_PER_FRAME)
    {
        _path = path;
        _heightDiffMax = heightDiffMax;
        _posStart = posStart;
        _posDestination = posDestination;
        _foundDestination = false;
        _inError = false;
        _aborted = false;
        _isWorking = false;
        _stepsPerFrame = stepsPerFrame;
        _numIterationsTotal = 0;
    }

    public void Update()
    {
        if (!_isWorking)
        {
            return;
        }

        if (!_pFinishedLooking)
        {
            UpdatePathFinding();
        }
        else 
        {
            UpdateCleanUp();
        }
    }

    public void StopPathFind(bool forceImmediate = false)
    {
        if (!_isWorking)
        {
            return;
        }

        // Without forceImmediate, the abort still passes through UpdateCleanUp, which trims and
        // closes the partial path.
        _aborted = true;

        if (forceImmediate && _path != null)
        {
            _path.Clear(); //list may be slow depending on parts.
            _isWorking = false;
        }
    }

    public void ShutDown()
    {
        _path = null;
    }

    public virtual void OnDrawGizmos()
    {

    }



    protected void UpdateCleanUp()
    {
        if (!_isWorking)
        {
            return;
        }

        //clean up
        if (_pPathByKey.RemoveAnyNonFinalPlots(NUM_REMOVALS_PER_FRAME) <= 0)
        {
            _pPathByKey.AddFinalDestination(_posDestination);
            if (_pPathByKey._pLengthTotal <= 0d || _pPathByKey.Count == 0)
            {
                _inError = true;
            }

            _isWorking = false;
        }
    }

    protected void DestinationFound(ref PathPlot destination)
    {
        if (destination == null || _path == null)
        {
            _inError = true;
            return;
        }

        _path._uIdLastPlot = destination._nodeUId;
        destination._final = true;

        //follow the path to work out how far it is and a bunch of other useful things
        PathPlot plotCurrent = destination;
        PathPlot plotPrev = destination._prev;
        float lengthTotal = 0f;
        // Each earlier plot gets its normalised direction, length and height to the following
        // plot, plus a forward _next link, and the lengths are summed. Example: start to B is 3
        // and B to the destination is 4, giving a total of 7.
        while (plotPrev != null)
        {
            plotPrev._dirToNextPlot = plotCurrent._posWorld - plotPrev._posWorld;
            plotPrev._distToNextPlot = plotPrev._dirToNextPlot.magnitude;
            plotPrev._heightDiff = plotPrev._dirToNextPlot.y;
            plotPrev._dirToNextPlot.Normalize();
            plotPrev._isJumpLink = plotPrev._dirToNextPlot.y > 0;
            plotPrev._final = true;
            plotPrev._next = plotCurrent;

            lengthTotal += plotPrev._distToNextPlot;

            plotCurrent = plotPrev;
            // The plot with no _prev is the start, so it is recorded as the first plot.
            if (plotPrev._pIsFirstPlot)
            {
                _path._uIdFirstPlot = plotPrev._nodeUId;
            }
            plotPrev = plotPrev._prev;
            // Uses the id-based ==, so a plot whose _prev shares its node id ends the walk.
            if (plotPrev == plotCurrent)
            {
                break;
            }
        }

        _path._pLengthTotal = lengthTotal;
        _foundDestination = true;        
    }
}
