//Move that happens when fighter lands on floor after move jump loop
using UnityEngine;
using GameDefines;


/// <summary>
/// Landing stage after MoveJumpLoop. Input stays blocked until the move completes.
/// </summary>
public class MoveJumpLand : MoveFighter
{
	public new const int			MOVE_PRIORITY = 5; 
	public new const uint			MOVE_STATIC_HASH = 2572508067;	//Crc.CreateHash("MoveJumpLand");
	
	private bool _complete 			= false; //If completed
	
	private	Vector3	_dummyVector	= Vector3.zero;
		
	public MoveJumpLand(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	public override bool	_pAllowsMovement	{ get { return true; } }
	public override bool	_pAllowsOrientation	{ get { return true; } }
	/// <summary>
	/// Input only passes through after completion. Until then, UpdateComplete reads a buffered jump
	/// itself.
	/// </summary>
	public override bool	_pAllowsInput		{ get { return _complete; } }
	public override bool	_pCanAbort			{ get { return true; } }						//If this move can be aborted if another one comes in
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
	public override void InitialiseData()
	{
		base.InitialiseData();
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		
		_complete 	= false;
		
		if (base.Start())
		{
			if (_pHasAnimatorValid)
				_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_LAND, true);	//Play land animation
			
			return true;
		}
		
		return false;
	}

	
	protected override void OnFinishAndAbort()
	{
		if (_pHasAnimatorValid)		_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_LAND, false);
		
		if (_pHasControllerValid)
		{
			if (!_pController._pShouldMove)	_pController.ClearAllMovement();	//Clear movement if we end UP to clear heading vel
		}
		
		if (_pHasInputValid)
			_pInput.ClearBuffedInputsOfType(EInput.JUMP);
		
		base.OnFinishAndAbort();
	}
	

	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		// Once complete, it stays complete until Start clears it.
		if (!_complete)				UpdateComplete();
	}
	
	protected override void	UpdateWaitingToStart()
	{
		base.UpdateWaitingToStart();
		
		if (_movesPrevious == null)												return;
		if (_movesPrevious.Count == 0)											return;
		
		// Only a warning is logged; the move still runs.
		if (_movesPrevious[0]._pHashId != MoveJumpLoop.MOVE_STATIC_HASH)						//Previous move wasn't jump loop
		{																	//Then we need the expected previous move
			Debug.LogWarning("MoveJumpLand::UpdateWaitingToStart - can not find expected previous move, MoveJumpLoop");
		}
	}
	
	
		//Once we land on our feet, check for jump input or animation completion
		private void	UpdateComplete()
		{
			//Buffered input for jump, we can complete on this frame - we can also do a super speed blend
			if ((_pHasInputValid) && (_pInput._pHasBuffedInputs) && (_pInput._pNextInputToHandle == EInput.JUMP))
			{
				// A buffered jump ends the landing at once. The input is not retrieved here, so it
				// stays buffered until OnFinishAndAbort clears jump inputs.
				_complete = true;
			}
			else
			{
				if (_pSystemsCheckFull)		//Have to have full set of systems if we want to consider passing
				{
					//Either complete we are currently blending into jump land anim (or in case we do a super quick blend, we can go straight to it) or we are completed
					_complete = _pMoveSys.IsBlendingOrInAnimatorState(GlobalDefines.ANIM_STATE_BASE_JUMP_LAND);
				}
				else
				{
					// Without the full set of systems the animator state can't be checked, so the
					// move ends at once rather than stalling.
					_complete = true;
				}
			}
		}
	
	#endregion MoveMethods
	
}
