/*
 * Lazily created singleton that keeps a queue of idle path finders per EPathFinders type.
 * GetPathFinder reuses a queued finder or builds a new one when the queue is empty.
 * ReturnPathFinder shuts a finder down, queues it for reuse and clears the caller's reference.
 */
using UnityEngine;
using System.Collections.Generic;

/// ########################
/// 
/// PathFinderPool.cs
/// Singleton to speed up implementation of path finding - vapour up old obsolete PathFinders and keep only relevent designated PathFinders to save on reinitialising class data
/// 
/// ########################
/// 
public class PathFinderPool
{
	private static PathFinderPool _instance;
	/// <summary>
	/// One queue per finder type, each created on first use by either Get or Return.
	/// </summary>
	private Dictionary<EPathFinders,Queue<PathFinder> > _pathfinders = new Dictionary<EPathFinders, Queue<PathFinder> >(1);

	private PathFinderPool(){}
	public static PathFinderPool _pInstance{
		get{
			if(_instance == null)
				_instance = new PathFinderPool();
			return _instance;
		}
	}
	
	~PathFinderPool()
	{
		ClearPathFindPool();
	}
	
	public bool GetPathFinder( EPathFinders type, ref PathFinder pathFinder )
	{
		pathFinder = null;
		// Types at or past NUM_PATH_FIND_TYPES are rejected and the out parameter stays null.
		if(type >= EPathFinders.NUM_PATH_FIND_TYPES)
			return false;
		if(!_pathfinders.ContainsKey(type))
			_pathfinders.Add(type, new Queue<PathFinder>());
		if(_pathfinders[type] == null)
			return false;
		
		// An empty queue makes a fresh finder; the result is false only when no finder could be
		// made for the type.
		if(_pathfinders[type].Count <= 0)
			CreatePathFinderOfType(type, out pathFinder);
		else
			pathFinder = _pathfinders[type].Dequeue();
	
		return !(pathFinder == null);
	}
	
	public void ReturnPathFinder( ref PathFinder pathFinder )
	{
		if(pathFinder == null)
			return;
		if(pathFinder._pType >= EPathFinders.NUM_PATH_FIND_TYPES)
			return;
		// ShutDown runs before queueing, so a finder already sits in the pool in its shut-down
		// state.
		pathFinder.ShutDown();
	
		if(!_pathfinders.ContainsKey(pathFinder._pType))
			_pathfinders.Add(pathFinder._pType, new Queue<PathFinder>());
		if(_pathfinders[pathFinder._pType] == null)
			return;
		
		_pathfinders[pathFinder._pType].Enqueue(pathFinder);
		// Nulling the caller's reference stops them from using a finder that is back in the pool.
		pathFinder = null;
	}
	
	public void ClearPathFindPool()
	{
		_pathfinders.Clear();
	}

	/// <summary>
	/// Only PATH_FIND_IN_DIR can be built; any other valid type logs a warning and yields null.
	/// </summary>
	private void CreatePathFinderOfType( EPathFinders type, out PathFinder pathFinder )
	{
		switch(type)
		{
		case EPathFinders.PATH_FIND_IN_DIR:
		{
			pathFinder = new PathFinderInDir();
			break;
		}
		default:
			Debug.LogWarning("PathFindPool::CreatePathFinderOfType - type supplied is unknown:" + type);
			pathFinder = null;
			break;
		}
	}
}
