/*
 * Stores a path as plots keyed by waypoint node id, with a pool that recycles removed plots so
 * repeated searches avoid allocation. A path finder fills it through PrepareForNewPath and
 * AddPathPlot, links the plots through _prev and _next, trims with RemoveAnyNonFinalPlots and
 * closes it with AddFinalDestination. Followers then walk the _next chain from a plot id to get
 * positions, look-ahead points and distances. Every removal, Clear included, goes through
 * RemoveItem, which resets the plot and pools it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.ObjectModel;

using System.Collections.Generic;


public class PathAi : KeyedCollection<int, PathPlot>
{
    /// <summary>
    /// Key reserved for the destination plot appended by AddFinalDestination. It equals the -1 id
    /// that a reset PathPlot carries.
    /// </summary>
    private const int UID_LAST_PLOT = -1;
    private const int QUEUE_INIT_SIZE = 2000;

    /// <summary>
    /// Chain-end ids used by the distance and last-plot lookups. The path finder sets them when a
    /// destination is found, and AddFinalDestination moves _uIdLastPlot to the reserved -1 key.
    /// </summary>
    public int _uIdFirstPlot = -1;
    public int _uIdLastPlot = -1;

    private float _lengthTotal;
    private float _lengthTotalInv;

    //temp data
    private PathPlot _dummyPlot;
    //************

    //remove the need to dynamically allocate (and de-allocate) a bunch of memory
    private Queue<PathPlot> _plotPool = new Queue<PathPlot>(QUEUE_INIT_SIZE);

    public float _pLengthTotal
    {
        get { return _lengthTotal; }
        // The reciprocal is cached so normalised distance is a multiply. A zero length caches 0,
        // so normalised distance then reports 0 instead of dividing by zero; a length of 20 caches
        // 0.05.
        set { _lengthTotal = value; _lengthTotalInv = _lengthTotal == 0 ? 0 : 1f / _lengthTotal; }
    }
    public PathPlot _pLastPlot { get { if (!Contains(_uIdLastPlot)) return null; return this[_uIdLastPlot]; } }
    public Collection<PathPlot> _pPathByIndex { get { return this; } }//pretty much his method has been impoverished by the necessity to support unitys lack of dictionary serialisation

    public bool PrepareForNewPath()
    {
        if (LevelMap._pInstance == null)
        {
            return false;
        }

        _lengthTotal = 0;
        // Clear runs through ClearItems, so every old plot is reset and pooled for the new search.
        Clear();

        return true;
    }

    public PathPlot AddPathPlot(float score, ref PathPlot prevPlot, ref LevelMap.PosData posData)
    {
        _dummyPlot = null;

        if (posData == null)
        {
            return null;
        }

        if (LevelMap._pInstance == null)
        {
            return null;
        }

        // Pooled plots were reset by RemoveItem, so only the fields set below carry data.
        if (_plotPool.Count > 0)
        {
            _dummyPlot = _plotPool.Dequeue();
        }
        else
        {
            _dummyPlot = new PathPlot();
        }

        _dummyPlot._posData = posData;
        _dummyPlot._nodeUId = posData._uId;
        _dummyPlot._prev = prevPlot;
        _dummyPlot._score = score;
        _dummyPlot._waitingForIteration = true;

        posData.GetWorldPos(ref _dummyPlot._posWorld);
        _dummyPlot._posFlat.Set(_dummyPlot._posWorld.x, _dummyPlot._posWorld.z);

        // Inserting at Count appends, so index order follows creation order. The node id becomes
        // the key, so adding a node already present throws ArgumentException.
        Insert(Count, _dummyPlot);

        return _dummyPlot;
    }

    public int RemoveAnyNonFinalPlots(int maxToRemove = -1)
    {
        int numRemoved = 0;
        // Walks from the end so that removing index i never shifts entries not yet visited. A
        // negative limit means no limit, and a return of 0 tells the caller that nothing non-final
        // is left.
        for (int i = Count - 1; i >= 0; i--)
        {
            if (maxToRemove >= 0 && numRemoved >= maxToRemove)
            {
                return numRemoved;
            }

            if (!_pPathByIndex[i]._final)
            {
                Remove(_pPathByIndex[i]._nodeUId);
                numRemoved++;
            }
        }

        return numRemoved;
    }

    public void AddFinalDestination(Vector3 pos)
    {
        _dummyPlot = _pLastPlot;
        if (_dummyPlot == null)
        {
            return;
        }

        //if the thing is too close then we merge them
        if (_dummyPlot._prev != null)
        {
            // When the destination is no farther from the previous plot than the last plot is, the
            // last plot is dropped. Example: previous-to-last is 4 and the destination is 3 from
            // the previous plot, so the last plot goes and the previous one links straight to the
            // destination.
            if (_dummyPlot._prev._distToNextPlot >= (pos - _dummyPlot._prev._posWorld).magnitude)
            {
                _uIdLastPlot = _dummyPlot._prev._nodeUId;
                Remove(_dummyPlot._nodeUId);
                // Remove runs RemoveItem, which reuses and clears _dummyPlot, so the new last plot
                // has to be fetched again.
                _dummyPlot = _pLastPlot;
                if (_dummyPlot == null)
                {
                    return;
                }
            }
        }

        PathPlot destPlot = null;
        if (!Contains(UID_LAST_PLOT))
        {
            destPlot = new PathPlot();
        }
        else
        {
            destPlot = this[UID_LAST_PLOT];
        }

        destPlot._final = true;
        destPlot._prev = _dummyPlot;
        destPlot._posWorld = pos;
        destPlot._nodeUId = UID_LAST_PLOT;

        // The old final link length is subtracted and the new one added, so the total stays the
        // sum of all links. Height difference is taken before normalising, and a rising link
        // counts as a jump link.
        _pLengthTotal -= _dummyPlot._distToNextPlot;
        _dummyPlot._dirToNextPlot = destPlot._posWorld - _dummyPlot._posWorld;
        _dummyPlot._distToNextPlot = _dummyPlot._dirToNextPlot.magnitude;
        _dummyPlot._heightDiff = _dummyPlot._dirToNextPlot.y;
        _dummyPlot._dirToNextPlot.Normalize();
        _dummyPlot._isJumpLink = _dummyPlot._dirToNextPlot.y > 0;
        _dummyPlot._final = true;
        _dummyPlot._next = destPlot;

        _uIdLastPlot = destPlot._nodeUId;
        _pLengthTotal += _dummyPlot._distToNextPlot;

        if (!Contains(UID_LAST_PLOT))
        {
            Add(destPlot);
        }
    }

    public Vector3 GetPositionOnPath(ref int uIdCurrentPlot, ref Vector3 posCurrent)
    {
        // Projects posCurrent onto the link from the current plot to the next, advancing
        // uIdCurrentPlot by one when posCurrent has passed the next plot. Points behind the
        // current plot clamp to it, including posCurrent equal to the plot, whose zero direction
        // gives a dot of 0.
        Vector3 closestPoint = posCurrent;

        if (!Contains(uIdCurrentPlot))
        {
            return posCurrent;
        }

        _dummyPlot = this[uIdCurrentPlot];
        if (_dummyPlot == null)
        {
            return closestPoint;
        }

        //last point
        if (!_dummyPlot._pHasNext)
        {
            closestPoint = _dummyPlot._posWorld;
            _dummyPlot = null;
            return closestPoint;
        }

        //determine relative direction between point and posCurrent
        Vector3 dirDotDir = (posCurrent - _dummyPlot._posWorld).normalized;
        //below zero so the two plots are essentially facing each other
        if (Vector3.Dot(_dummyPlot._dirToNextPlot, dirDotDir) <= 0)
        {           
            closestPoint = _dummyPlot._posWorld;
            _dummyPlot = null;
            return closestPoint;
        }
        
        //determine which side of the link posCurrent is on
        dirDotDir = (posCurrent - _dummyPlot._next._posWorld).normalized;
        // When the next plot has a link of its own, its outgoing direction decides whether
        // posCurrent has passed it. For the last plot, the current link's direction is used
        // instead.
        if (!_dummyPlot._next._pIsLastPlot)
        {
            if (Vector3.Dot(_dummyPlot._next._dirToNextPlot, dirDotDir) > 0)
            {
                closestPoint = _dummyPlot._next._posWorld;
                uIdCurrentPlot = _dummyPlot._next._nodeUId;
                _dummyPlot = null;
                return closestPoint;
            }
        }
        else if (Vector3.Dot(_dummyPlot._dirToNextPlot, dirDotDir) > 0)
        {
            closestPoint = _dummyPlot._next._posWorld;
            uIdCurrentPlot = _dummyPlot._next._nodeUId;
            _dummyPlot = null;
            return closestPoint;
        }        

        //return the closest point on the line ~ http://answers.unity3d.com/questions/62644/distance-between-a-ray-and-a-point.html
        Vector3 _lineDir = _dummyPlot._next._posWorld - _dummyPlot._posWorld;
        Vector3 _v = posCurrent - _dummyPlot._posWorld;
        // Removes the component of v along the link, leaving the perpendicular offset. Example:
        // plot (0,0,0), next (10,0,0) and posCurrent (4,0,3) give 40/100 of the link, so w is
        // (0,0,3) and the result is (4,0,0).
        Vector3 _w = _v - _lineDir * (Vector3.Dot(_v, _lineDir) / _lineDir.sqrMagnitude);
        closestPoint = posCurrent - _w;
        _dummyPlot = null;

        return closestPoint;
    }

    public Vector3 GetFollowPoint(int uIdCurrentPlot, ref Vector3 posOnPathCurrent, float distLookAhead)
    {
        if (distLookAhead <= 0)
        {
            return posOnPathCurrent;
        }

        if (!Contains(uIdCurrentPlot))
        {
            return posOnPathCurrent;
        }

        _dummyPlot = this[uIdCurrentPlot];
        if (_dummyPlot == null)
        {
            return posOnPathCurrent;
        }

        if (_dummyPlot._pIsLastPlot)
        {
            return _dummyPlot._posWorld;
        }

        // The first leg runs from the current point to the next plot, and later legs use
        // _distToNextPlot; the walk stops at the last plot rather than overshooting. Example: next
        // plot 2 away, following link 5 long, look-ahead 4 gives the next plot plus its direction
        // times 2.
        Vector3 vpos = posOnPathCurrent;
        float dist = (_dummyPlot._next._posWorld - posOnPathCurrent).magnitude;
        while (distLookAhead > dist)
        {
            if (_dummyPlot._pIsLastPlot)
            {
                return _dummyPlot._posWorld;
            }

            distLookAhead -= dist;

            _dummyPlot = _dummyPlot._next;
            vpos = _dummyPlot._posWorld;
            dist = _dummyPlot._distToNextPlot;
        }

        //if we are nearby the plot of the point doesn't actually exist yet so return an estimate
        return vpos + _dummyPlot._dirToNextPlot * distLookAhead;
    }

    public float GetDistanceAlongPath(int uIdCurrentPlot, ref Vector3 posOnPath)
    {
        //check all the validity things
        if (!Contains(uIdCurrentPlot))
        {
            return 0;
        }
        if (!Contains(_uIdFirstPlot))
        {
            return 0;
        }
        if (!Contains(_uIdLastPlot))
        {
            return 0;
        }

        // Sums link lengths from the first plot up to the current one, then adds the straight
        // distance to posOnPath. Example: links of 3 and 4, then 1.5 past the third plot, gives
        // 8.5. If the current plot is never reached, the full chain length is returned.
        float totalLength = 0;
        int plotPrevInt = _uIdFirstPlot;

        do
        {
            if (plotPrevInt == uIdCurrentPlot)
            {
                return totalLength + (posOnPath - this[plotPrevInt]._posWorld).magnitude;
            }

            totalLength += this[plotPrevInt]._distToNextPlot;

            if (this[plotPrevInt]._next != null)
            {
                plotPrevInt = this[plotPrevInt]._next._nodeUId;
            }
            else
            {
                break;
            }

        }while (true);

        return totalLength;
    }

    public float GetDistanceAlongPathNormalised(int uIdCurrentPlot, ref Vector3 posOnPath)
    {
        // Example: 8.5 along a 17-long path gives 0.5, and results clamp to the range 0 to 1.
        return Mathf.Clamp01(GetDistanceAlongPath(uIdCurrentPlot, ref posOnPath) * _lengthTotalInv);
    }

    protected override void RemoveItem(int index)
    {
        // Out-of-range indices are ignored. The plot is read before removal so it can be reset and
        // queued for AddPathPlot to reuse.
        if (index >= Count)
        {
            return;
        }

        _dummyPlot = _pPathByIndex[index];
        base.RemoveItem(index);
        if (_dummyPlot != null)
        {
            _dummyPlot.Initialise();
            _plotPool.Enqueue(_dummyPlot);
            _dummyPlot = null;
        }
    }

    protected override void ClearItems()
    {
        // Removing one by one from the end makes Clear pool every plot as well.
        for (int i = Count - 1; i >= 0; i--)
        {
            RemoveItem(i);
        }
    }

    protected override int GetKeyForItem(PathPlot item)
    {
        if (item == null)
        {
            return -1;
        }

        return item._nodeUId;
    }
}
