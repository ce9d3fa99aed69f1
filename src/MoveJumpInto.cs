//Move that fighter goes into while jumping
using UnityEngine;
using GameDefines;


/// <summary>
/// First stage of a jump. ShouldStart only accepts it as a double jump out of MoveJumpLoop.
/// </summary>
public class MoveJumpInto : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5;
	/// <summary>
	/// This hash is used as a case label in MovementSystemFighter, so it must differ from every
	/// other move hash or that switch will not compile.
	/// </summary>
	public new const uint			MOVE_STATIC_HASH = 2183712767;	//Crc.CreateHash("MoveJumpInto");
	
	
	private bool _complete 			= false; //If completed
	public int	_jumpNumber			= 1;
	
	private	Vector3	_dummyVector	= Vector3.zero;
	
	
	public MoveJumpInto(MovementSystemFighter movementSystem) : base(movementSystem) {}
		
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pAllowsMovement	{ get { return true; } }
	public override bool	_pAllowsOrientation	{ get { return true; } }
	public override bool	_pCanAbort			{ get { return true; } }						//If this move can be aborted if another one comes in
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
	public override void InitialiseData()
	{
		base.InitialiseData();
	}
	
	protected override bool ShouldStart()
	{
		if (!_pSystemsCheckFull)							return false;
		
		// Starts only while the animator is already in the jump roll state.
		if (!_pMoveSys.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_JUMP_ROLL))	return false;
		
		if (_pMoveSys._pCurrentMove == null)				return false;						//No current move
		
		if (_pMoveSys._pCurrentMove._pHashId == MoveJumpLoop.MOVE_STATIC_HASH)
		{
			// Refused once the loop has used up its allowed jumps.
			if (!((MoveJumpLoop)_pMoveSys._pCurrentMove)._pCanDoubleJump)		return false;	//Can't double jump
			
			if ((_pInput._pHasBuffedInputs) && (_pInput._pNextInputToHandle == EInput.JUMP))	//Has jump input
			{
				// The jump input is consumed only when the move will start, so a refused double
				// jump leaves it buffered.
				_pInput.RetrieveNextInput();
				// Counts on from the loop. For example, a loop on jump 1 makes this jump 2, and
				// the next loop inherits that.
				_jumpNumber = ((MoveJumpLoop)_pMoveSys._pCurrentMove)._jumpNumber + 1;			//Next jump
				return true;
			}
		}
		
		return false;
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		
		_complete 	= false;
		
		if (base.Start())
		{
			if (_pHasAnimatorValid)
				_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_JUMP, true);	//Play jump animation
			
			// A jump number above 1 means this start is a double jump.
			if (_actorOwner._pIsPlayer && (_jumpNumber > 1))
			{
				ManagerAiEvents._pInstance.OnDoubleJumpPlayer();
			}
			
			return true;
		}
		
		return false;
	}

	
	protected override void OnFinishAndAbort()
	{
		if (_pHasAnimatorValid)		_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_JUMP, false);
		
		// Reset here so the next jump that does not come through ShouldStart counts as jump 1.
		_jumpNumber = 1;
		
		base.OnFinishAndAbort();
	}
	

	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		if (_pSystemsCheckFull)								//Have to have full set of systems if we want to consider passing
		{
			_complete = _pMoveSys.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_JUMP_INTO);	//Complete once jump into animation is over
		}
		else
		{
			// Without the full set of systems the animator state can't be checked, so the move
			// ends at once rather than stalling.
			_complete = true;
		}
	}
	
	#endregion MoveMethods
	
}
