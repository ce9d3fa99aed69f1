//Base of every move: a piece of action that the movement system plays, waits to start, plays and ends
using System.Collections.Generic;
using UnityEngine;


public abstract class MoveBase
{
	public const int				MOVE_PRIORITY = 0;
	public const uint				MOVE_STATIC_HASH = 0;
	
	protected ActorBase				_actorOwner = null;
	protected List<MoveBase>		_movesPrevious = new List<MoveBase>();		//Moves that this move may follow
	protected float					_timeSinceStart = 0f;
	protected float					_timeSinceStartReal = 0f;
	
	internal List<MoveBase>			_movesNext = new List<MoveBase>();			//Moves that may follow this move
	
	private MovementSystemBase		_moveSys = null;
	private float					_timeOfStart = 0f;
	private float					_timeOfStartReal = 0f;
	
	
	public MoveBase(MovementSystemBase movementSystem)
	{
		_moveSys = movementSystem;
		
		if (_moveSys != null)
			_actorOwner = _moveSys._actorOwner;
	}
	
	
	protected Animator				_pAnimator			{ get { return _pHasMoveSysValid ? _moveSys._pAnimatorOwner : null; } }
	protected bool					_pHasAnimatorValid	{ get { return _pAnimator != null; } }
	protected MovementSystemBase	_pMoveSys			{ get { return _moveSys; } }
	protected bool					_pHasMoveSysValid	{ get { return _moveSys != null; } }
	
	public float					_pTimeSinceStart	{ get { return _timeSinceStart; } }
	
	//Setting adds a move that may follow this one (set several times for several moves)
	public MoveBase		_pMoveNext
	{
		get { return (_movesNext.Count > 0) ? _movesNext[0] : null; }
		set
		{
			_movesNext.Add(value);
			value._movesPrevious.Add(this);
		}
	}
	
	
	#region MoveInterface
	
	public virtual int 		_pPriority			{ get { return MOVE_PRIORITY; } }
	public virtual uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public virtual bool		_pHasCompleted		{ get { return true; } }
	public virtual bool		_pCanAbort			{ get { return false; } }				//If this move can be aborted if another one comes in
	public virtual bool		_pAllowsOrientation	{ get { return false; } }
	public virtual bool		_pAllowsMovement	{ get { return false; } }
	public virtual bool		_pAllowsInput		{ get { return false; } }
	
	protected virtual bool	_pSystemsCheckFull	{ get { return _pHasOwnerValid && _pHasMoveSysValid && _pHasAnimatorValid; } }
	protected virtual bool	_pHasOwnerValid		{ get { return _actorOwner != null; } }
	
	#endregion MoveInterface
	
	
	#region MoveMethods
	
	//Subclasses check what they need first, then call this: the move playing now ends and this one takes over
	public virtual bool	Start()
	{
		if (!_pHasMoveSysValid)								return false;
		
		_moveSys.EndCurrentMove();
		
		_timeOfStart 		= Time.time;
		_timeOfStartReal	= Time.realtimeSinceStartup;
		_timeSinceStart 	= 0f;
		_timeSinceStartReal	= 0f;
		
		return true;
	}
	
	//Asked each frame while this move waits to start: by default a move starts once the move it follows has completed
	protected virtual bool ShouldStart()
	{
		return _pHasMoveSysValid && (_moveSys._pCurrentMove != null) && _moveSys._pCurrentMove._pHasCompleted;
	}
	
	protected virtual void UpdateWaitingToStart() {}
	
	protected virtual void UpdatePlaying() {}
	
	protected virtual void FixedUpdatePlaying() {}
	
	protected virtual void OnFinishAndAbort() {}
	
	#endregion MoveMethods
	
	
	#region Called by the movement system
	
	internal bool CheckShouldStart()
	{
		UpdateWaitingToStart();
		return ShouldStart();
	}
	
	internal void Update()
	{
		UpdateTimes();
		UpdatePlaying();
	}
	
	internal void FixedUpdate()
	{
		UpdateTimes();
		FixedUpdatePlaying();
	}
	
	internal void FinishAndAbort()
	{
		OnFinishAndAbort();
	}
	
		private void UpdateTimes()
		{
			_timeSinceStart 	= Time.time - _timeOfStart;
			_timeSinceStartReal	= Time.realtimeSinceStartup - _timeOfStartReal;
		}
	
	#endregion
}
