/*
 * One node of a pooled path, holding search state, cached geometry of the link to the next plot,
 * and the _prev/_next chain. Equality and hashing use only _nodeUId, so distinct plot objects with
 * the same id compare equal under Equals and ==.
 */
using System;
using UnityEngine;

public class PathPlot : IEquatable<PathPlot>
{
    public int _linksChecked;
    public int _linksTraversed;
    public int _nodeUId = -1;

    public bool _waitingForIteration;
    public bool _backTracked;
    public bool _deadEnd;
    public bool _final;
    public bool _isJumpLink;

    public float _score;
    public float _distToNextPlot;
    public float _heightDiff;

    public Vector2 _posFlat = Vector2.zero;
    public Vector3 _posWorld = Vector3.zero;
    public Vector3 _dirToNextPlot = Vector3.forward;

    public PathPlot _prev;
    public PathPlot _next;

    public LevelMap.PosData _posData;

    public bool _pIsFirstPlot { get { return !_pHasPrev; } }
    public bool _pIsLastPlot { get { return !_pHasNext; } }
    public bool _pHasPrev { get { return _prev != null; } }
    public bool _pHasNext { get { return _next != null; } }



    /// <summary>
    /// Full reset used when a plot returns to the pool, clearing id, positions and level data as
    /// well as search state.
    /// </summary>
    virtual public void Initialise()
    {
        _linksChecked = 0;
        _linksTraversed = 0;
        _nodeUId = -1;

        _waitingForIteration = false;
        _backTracked = false;
        _deadEnd = false;
        _final = false;
        _isJumpLink = false;
        _score = 0;    
        _distToNextPlot = 0;
        _heightDiff = 0;
        _posFlat = Vector2.zero;
        _posWorld = Vector3.zero;
        _dirToNextPlot = Vector3.forward;
        _prev = null;
        _next = null;
        _posData = null;
    }

    /// <summary>
    /// Clears search flags, score and chain links but keeps id, positions, level data and link
    /// counters; used when re-parenting a plot already on the path.
    /// </summary>
    virtual public void ResetFunctionalData()
    {
        _waitingForIteration = false;
        _backTracked = false;
        _deadEnd = false;
        _final = false;
        _isJumpLink = false;
        _score = 0;
        _distToNextPlot = 0;
        _dirToNextPlot = Vector3.forward;
        _prev = null;
        _next = null;
    }

    public override bool Equals(object other)
    {
        if (!(other is PathPlot))
        {
            return false;
        }
        return Equals((PathPlot)other);
    }

    public bool Equals(PathPlot other)
    {
        if (other == null)
        {
            return false;
        }
        return this._nodeUId == other._nodeUId;
    }

    public override int GetHashCode()
    {
        return this._nodeUId;
    }

    public static bool operator ==(PathPlot pp1, PathPlot pp2)
    {
        // Casting to object checks for null by reference, so the operator does not call itself.
        if ((object)pp1 == null)
        {
            return (object)pp2 == null;
        }        

        return pp1.Equals(pp2);
    }

    public static bool operator !=(PathPlot pp1, PathPlot pp2)
    {
        // These null checks go through ==, which handles null without recursion; otherwise the
        // result is the negation of ==.
        if (pp1 == null)
        {
            return !(pp2 == null);
        }

        if (pp2 == null)
        {
            return !(pp1 == null);
        }

        return !(pp1 == pp2);
    }
}
