//Holds the moves of an actor by hash, plays them, and runs the one that is playing
using System.Collections.Generic;
using UnityEngine;
using GameDefines;


public abstract class MovementSystemBase
{
	protected MoveBase						_moveActive = null;
	protected Dictionary<uint, MoveBase>	_moveChains = null;		//Moves played by hash, each leading on to its _pMoveNext moves
	
	internal ActorBase						_actorOwner = null;
	
	private MoveBase						_moveQueued = null;		//Plays when the current move ends
	
	
	public MovementSystemBase(ActorBase owner)
	{
		_actorOwner = owner;
	}
	
	
	public MoveBase		_pCurrentMove		{ get { return _moveActive; } }
	public uint			_pCurrentMoveHash	{ get { return (_moveActive != null) ? _moveActive._pHashId : MoveBase.MOVE_STATIC_HASH; } }
	public bool			_pIsPlayingAnyMove	{ get { return _moveActive != null; } }
	public Animator		_pAnimatorOwner		{ get; set; }
	
	public virtual bool	_pIsJumping			{ get { return false; } }
	public virtual bool	_pIsAttacking		{ get { return false; } }
	
	
	#region UpdateMovementSystem
	
	public virtual void Update()
	{
		SetUpMoveChainsOnce();
		
		if (_moveActive != null)
			_moveActive.Update();
		
		//Moves that may follow the current one (with none playing, the moves played by hash) start when they should
		IEnumerable<MoveBase> movesWaiting = (_moveActive != null) ? _moveActive._movesNext : (IEnumerable<MoveBase>)_moveChains.Values;
		foreach (MoveBase move in movesWaiting)
		{
			if (move.CheckShouldStart() && StartMove(move))
				return;
		}
		
		if ((_moveActive != null) && _moveActive._pHasCompleted)
			EndCurrentMove();
		
		if ((_moveActive == null) && (_moveQueued != null))
		{
			MoveBase move = _moveQueued;
			_moveQueued = null;
			StartMove(move);
		}
	}
	
	public void FixedUpdate()
	{
		if (_moveActive != null)
			_moveActive.FixedUpdate();
	}
	
	//Play move by hash: now if no move plays, or if the current one can abort and the move may follow it or is of higher
	//priority; otherwise queue it to play when the current one ends
	public virtual bool PlayMove(uint hashId, bool abortCurrentIfPoss = true, bool queueOtherwise = true)
	{
		SetUpMoveChainsOnce();
		
		MoveBase move = null;
		if (!_moveChains.TryGetValue(hashId, out move))		return false;
		
		if (_moveActive == null)							return StartMove(move);
		
		if (abortCurrentIfPoss && _moveActive._pCanAbort &&
			(_moveActive._movesNext.Contains(move) || (GetMovePriority(hashId) > _moveActive._pPriority)))
		{
			if (StartMove(move))							return true;
		}
		
		if (!queueOtherwise)									return false;
		
		if ((_moveQueued == null) || (GetMovePriority(hashId) >= _moveQueued._pPriority))
			_moveQueued = move;
		
		return _moveQueued == move;
	}
	
	public void AbortCurrentMove()
	{
		EndCurrentMove();
	}
	
	public void ShutDown()
	{
		_moveQueued = null;
		EndCurrentMove();
	}
	
	//Ends the move playing now (MoveBase.Start calls it when a move takes over)
	internal void EndCurrentMove()
	{
		if (_moveActive == null)							return;
		
		MoveBase move = _moveActive;
		_moveActive = null;
		move.FinishAndAbort();
	}
	
		private bool StartMove(MoveBase move)
		{
			if (!move.Start())								return false;
			
			_moveActive = move;
			return true;
		}
		
		//Moves are made on first use: a subclass's constructor sets the owner that the moves read when made
		private void SetUpMoveChainsOnce()
		{
			if (_moveChains != null)						return;
			
			_moveChains = new Dictionary<uint, MoveBase>();
			SetUpMoveChains();
		}
	
	#endregion
	
	
	#region Animator state
	
	public bool IsInAnimatorState(int stateHash, int layerIndex = -1)
	{
		if (_pAnimatorOwner == null)						return false;
		
		return _pAnimatorOwner.GetCurrentAnimatorStateInfo(GetLayer(layerIndex)).nameHash == stateHash;
	}
	
	//In the state or blending into it
	public bool IsBlendingOrInAnimatorState(int stateHash, int layerIndex = -1)
	{
		if (IsInAnimatorState(stateHash, layerIndex))		return true;
		
		return (_pAnimatorOwner != null) && _pAnimatorOwner.IsInTransition(GetLayer(layerIndex)) &&
			(_pAnimatorOwner.GetNextAnimatorStateInfo(GetLayer(layerIndex)).nameHash == stateHash);
	}
	
	//In the state and blending into another
	public bool IsBlendingOutOfState(int stateHash, int layerIndex = -1)
	{
		return IsInAnimatorState(stateHash, layerIndex) && _pAnimatorOwner.IsInTransition(GetLayer(layerIndex));
	}
	
		private int GetLayer(int layerIndex)
		{
			return (layerIndex < 0) ? GlobalDefines.ANIM_LAYERINDEX_BASE : layerIndex;
		}
	
	#endregion
	
	
	#region Move chains for individual movesets
	
	protected virtual void SetUpMoveChains() {}
	
	protected virtual int GetMovePriority(uint hashId)
	{
		MoveBase move = null;
		return _moveChains.TryGetValue(hashId, out move) ? move._pPriority : -1;
	}
	
	protected virtual string GetMoveNameFromHash(uint hashId)
	{
		MoveBase move = null;
		return _moveChains.TryGetValue(hashId, out move) ? move.GetType().Name : GlobalDefines._cInvalidString;
	}
	
	public virtual void OnGUI() {}
	
	public virtual void OnDrawGizmos() {}
	
	#endregion
}
