/*
 * Inspector-driven harness for PathFinderInDir. Raising _startNewPathFind sets up a search between
 * two transforms, aimed toward a marker. Each later frame advances the search when asked, records
 * real time, frames and iterations, and draws progress or the result as gizmos.
 */
using UnityEngine;

public class PathFindTesterCAID : MonoBehaviour {

	/// ######
	/// editable vars
	public bool _startNewPathFind = false;
	public bool _renderProcess = true;
	public bool _renderPath = true;
	public bool _autoFinish = false;
	public bool _iterateAlgorithm = false;
	public int _stepsPerFrame = 1;
	public float _heightDiffMax = 2f;
	
	public Transform _startPos;
	public Transform _endPos;
	public Transform _dirMarker;
	/// ######
	
	/// ######
	/// written vars
	public int _resultNumIterations;
	public float _timeTaken;
	public int _framesTaken;
	private float _timeStarted;
	private int _framesStart;
	/// ######
	
	PathAi _path = new PathAi();
	PathFinderInDir _pathFinder = new PathFinderInDir();
	
	void Update () 
	{
		// A start request returns at once, so the first iteration happens no earlier than the next
		// frame.
		if(_startNewPathFind)
		{
			_timeStarted = Time.realtimeSinceStartup;
			_framesStart = Time.frameCount;
			
			_startNewPathFind = false;
			_pathFinder.SetUp( ref _path, _startPos.position, _endPos.position, _heightDiffMax, _stepsPerFrame );
			_pathFinder._pDirection = (_dirMarker.position - _startPos.position).normalized;
			_pathFinder.Start();
			
			return;
		}
		
		// _iterateAlgorithm advances a single Update and then clears itself; _autoFinish keeps
		// advancing every frame until the finder stops working.
		if(_iterateAlgorithm || _autoFinish)
		{
			_iterateAlgorithm = false;
			if(_pathFinder._pIsWorking)
			{
				_pathFinder.Update();
				_timeTaken = Time.realtimeSinceStartup - _timeStarted;
				_framesTaken = Time.frameCount - _framesStart;
			}
		}
		
		_resultNumIterations = _pathFinder._pNumIterations;
	}

	void OnDrawGizmos()
	{
		if(!Application.isPlaying)
			return;
		
		// The search is drawn while it runs if _renderProcess is on, and drawn after a destination
		// is found if _renderPath is on.
		if(_pathFinder._pIsWorking && _renderProcess ||
			_pathFinder._pHasFoundDestination && _renderPath)
			_pathFinder.OnDrawGizmos();
	}
}
