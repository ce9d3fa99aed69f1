//Move that fighter goes into while jumping
using UnityEngine;
using GameDefines;


/// <summary>
/// Airborne stage. Height follows a sine arc over _timeInAirTotal seconds. The move also takes
/// in-air attack or charge input and carries the double-jump count.
/// </summary>
public class MoveJumpLoop : MoveFighter
{
	public new const int		MOVE_PRIORITY = 5;
	public new const uint		MOVE_STATIC_HASH = 513934542;	//Crc.CreateHash("MoveJumpLoop");
	
	/// <summary>
	/// Roll clip length in seconds. Start scales animator speed so this clip spans the whole air
	/// time.
	/// </summary>
	private const float 		ROLL_ANIM_TIME =		0.56f;
	/// <summary>
	/// Largest height of the feet above the map floor at which the move may complete.
	/// </summary>
	private const float         DIST_FROMGROUND_TO_FINISH = 0.1f;
	/// <summary>
	/// Animator speed used to rush the roll to its end once attack or charge input is accepted.
	/// </summary>
	private const float 		SPEED_TO_QUIT_ROLL =	4.0f;
	/// <summary>
	/// Flat distance to the target below which flying fists turns into a flying kick.
	/// </summary>
	private const float			RANGE_MIN_FOR_FIST_ATTACK = 4f;
	
	public bool 	_complete 			= false;					//If completed
	
	private int		_attackPickUpDrop	= 0;
	
	private	int		_inAirAttackType		= 0;				//What should happen when we do an attack
	private int		_inAirChargeType		= 0;
	private	int		_waitingForAttack		= 0;				//Are we waiting for an attack to start
	private bool	_spedUpToAttack			= false;			//Has the attack time forced us to stop rolling?
	private	bool	_spedUpToCharge			= false;
	private bool	_attacking				= false;			//Was an attack started?
	
	private bool	_canAttack				= false;
	private bool	_canCharge				= false;
	
	private float	_heightInitial			= 0f;
	private float	_heightCurrent			= 0f;
	
	public int 		_jumpNumber				= 1;				//For double jumps - we count number of jumps
	private int		_numJumpsAllowed 		= 2;				//How many jumps we allow
	private float 	_displacementVertical 	= 3.5f;				//How much to displace vertically
	private float 	_timeInAirTotal 		= 0.85f;			//Animator we are using is 0.567 though, so need to speed up to finish move before loop
	/// <summary>
	/// Cached 1 / _timeInAirTotal, set at the end of InitialiseData.
	/// </summary>
	private float 	_timeInAirTotalInv 		= 1f;
	private float 	_speedMaxHoriz 			= 7.5f;
	private	float	_animatorSpeedOnStart	= 1f;
	
	//Attack damage of jump attack
	private float		_attackDamage		= 3.0f;
	private	float		_attackImpulse		= 3.0f;
	
	private	Vector3	_dummyVector	= Vector3.zero;
		
	public MoveJumpLoop(MovementSystemFighter movementSystem) : base(movementSystem) {}
	
	public int		_pWaitingForAttackToStart
	{
		get { return _waitingForAttack; }
	}
	
	public bool		_pCanDoubleJump
	{
		// For example, with 2 jumps allowed, jump 1 may double jump and jump 2 may not.
		get { return (_jumpNumber < _numJumpsAllowed); }
	}
	
	public bool		_pHasAttacked
	{
		// True as soon as attack input is accepted, before the attack animation itself plays.
		get { return (_spedUpToAttack || _attacking); }
	}
	
	public float		_pHeightInitial
	{
		get { return _heightInitial; }
	}
	
	
	#region MoveInterface set up	
	
	public override int 	_pPriority			{ get { return MOVE_PRIORITY; } }
	public override uint 	_pHashId			{ get { return MOVE_STATIC_HASH; } }
	
	/// <summary>
	/// Past normalised time 1 the scripted arc stops. FixedUpdatePlaying only moves the fighter
	/// while this is false.
	/// </summary>
	public override bool	_pAllowsMovement	{ get { return (_pTimeNormalised > 1f) ? true : false; } }
	public override bool	_pAllowsOrientation	{ get { return _attacking; } }
	public override bool	_pHasCompleted		{ get { if (!_pHasOwnerValid) return true; else return _complete; } }
	
	#endregion MoveInterface
	
	#region MoveMethods
	
		/// <summary>
		/// Runs 0 to 1 over the air time. For example, 0.425 s into a 0.85 s jump gives 0.5, the
		/// top of the arc.
		/// </summary>
		private float		_pTimeNormalised				{ get { return _timeSinceStart * _timeInAirTotalInv; } }
		private int			_pInAirAttackType
		{
			get
			{
				// Only flying fists is chosen by target distance. Any other configured type is
				// returned as set.
				if (_inAirAttackType == (int)EAttackTypeAir.FLYING_FISTS)
				{
					if ((_actorFighterOwner != null) && (_actorFighterOwner._pHasTargetValid))
					{
						if (_actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat < RANGE_MIN_FOR_FIST_ATTACK)
						{
							return (int)EAttackTypeAir.FLYING_KICK;
						}
					}
					return (int)EAttackTypeAir.FLYING_FISTS;
				}
				else
				{
					//Not a dynamic attack - thow the one we have set in inspector
					return _inAirAttackType;
				}
			}
		}
	
	public override void InitialiseData()
	{
		base.InitialiseData();
		
		if (_pHasOwnerValid && _actorFighterOwner._pDataActor != null)
		{
			LitJson.JsonData vertDisp = _actorFighterOwner._pDataActor.TryGet("Jump_DisplacementVert");
			if (vertDisp != null)			_displacementVertical = (float)vertDisp;
			
			vertDisp = _actorFighterOwner._pDataActor.TryGet("Jump_TimeInAir");
			if (vertDisp != null)			_timeInAirTotal = (float)vertDisp;
			
			vertDisp = _actorFighterOwner._pDataActor.TryGet("Jump_SpeedMaxHoriz");
			if (vertDisp != null)			_speedMaxHoriz = (float)vertDisp;
			
			vertDisp = _actorFighterOwner._pDataActor.TryGet("Jump_NumAllowed");
			if (vertDisp != null)			_numJumpsAllowed = (int)vertDisp;
			
			//Attack in air
			vertDisp = _actorFighterOwner._pDataActor.TryGet("Attack_AirType");
			if (vertDisp != null)			_inAirAttackType = (int)vertDisp;
			// An air type of 0 means no air attack. The same rule applies to the charge type
			// below.
			_canAttack = (_inAirAttackType != 0);
			
			//Charge in air
			vertDisp = _actorFighterOwner._pDataActor.TryGet("Attack_ChargeAirType");
			if (vertDisp != null)			_inAirChargeType = (int)vertDisp;
			_canCharge = (_inAirChargeType != 0);
			
			//Damage of jump attack
			if (_canAttack)
			{
				vertDisp = _actorFighterOwner._pDataActor.TryGet("AttackData");		//Array of attack data
				if (vertDisp != null)
				{
					vertDisp = vertDisp.TryGet("InAir");								//Attaack specific to "InAir" type
					// Only the first "InAir" entry is read.
					if ((vertDisp != null) && (vertDisp.Count > 0) && (vertDisp[0] != null))
					{
						LitJson.JsonData damage = null;
						damage = vertDisp[0].TryGet("Damage");						//First move (only one)
						if (damage != null)				_attackDamage = (float)damage;
						
						damage = vertDisp[0].TryGet("Impulse");						//First move (only one)
						if (damage != null)				_attackImpulse = (float)damage;
						
						damage = vertDisp[0].TryGet("DropPickUp");					//First move (only one)
						if (damage != null)				_attackPickUpDrop = (int)damage;
					}
				}
			}
			
		}
		// Runs even without owner data, using the field defaults. The air time must be non-zero,
		// since Start also divides by it.
		_timeInAirTotalInv = 1f / _timeInAirTotal;
	}
	
	public override bool	Start()
	{
		if (!_pHasOwnerValid)								return false;
		
		// All per-jump attack state is cleared before base.Start, whether or not the start
		// succeeds.
		_spedUpToAttack = false;
		_spedUpToCharge = false;
		_attacking 		= false;
		_waitingForAttack 	= 0;
		
		// The arc is relative to this height. Sine is 0 at both ends, so the fighter returns to
		// its launch height.
		_heightInitial 		= _actorFighterOwner._pPosition.y;
		_heightCurrent		= _heightInitial;
		
		_complete 	= false;
		
		if (base.Start())
		{
			if (_pHasAnimatorValid)
			{
				_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_ROLL, true);	//Play jump animation
				
				// Kept so OnFinishAndAbort and the roll kick can restore it.
				_animatorSpeedOnStart = _pAnimator.speed;
				// For example, 0.56 / 0.85 ≈ 0.66, which stretches the roll clip over the full
				// 0.85 s.
				_pAnimator.speed = ROLL_ANIM_TIME / _timeInAirTotal;
			}
			
			return true;
		}
		
		return false;
	}

	
	protected override void OnFinishAndAbort()
	{
		if (_pHasAnimatorValid)
		{
			_pAnimator.SetBool(GlobalDefines.ANIM_PARAM_BOOL_ROLL, false);
			_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, 0);
			
			// Restores the start speed even if an attack input changed it to SPEED_TO_QUIT_ROLL.
			_pAnimator.speed = _animatorSpeedOnStart;
		}
		
		if (_pHasHitManagerValid)
			_pHitManager.StopAttacking();
		
		// Reset so the next jump that does not come through a jump-into counts as jump 1.
		_jumpNumber = 1;
		
		base.OnFinishAndAbort();
	}
	

	protected override void UpdatePlaying()
	{
		base.UpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		UpdateAttackAnim();
		
		// Without map data, the feet count as on the ground, so only time decides completion.
		float footHeight = DIST_FROMGROUND_TO_FINISH;
		if (_actorFighterOwner._pMapData != null)
		{
			footHeight = _actorFighterOwner._pPosition.y - _actorFighterOwner._pMapData._yMin;
		}
		
		// Needs both conditions: the air time has elapsed and the feet are within 0.1 of the
		// floor. Otherwise the move stays in the loop.
		_complete = (_pTimeNormalised >= 1f) && (footHeight <= DIST_FROMGROUND_TO_FINISH);
	}
	
	protected override void FixedUpdatePlaying()
	{
		base.FixedUpdatePlaying();
		
		if (!_pHasOwnerValid)								return;
		
		//We handle moving
		if (!_pAllowsMovement)
		{
			//NB - Why are we calculating our height here again, when we have already done it earlier in this frame when we update the controller?
			_dummyVector = _actorFighterOwner._pPosition;
			// With displacement 3.5: +3.5 at normalised 0.5, and +0 at 0 and at 1.
			_heightCurrent = _heightInitial + Mathf.Sin(Mathf.PI * _pTimeNormalised) * _displacementVertical;
			
			//Horizontal position changes only if we input a horizontal direction
			if ((_pHasInputValid) && (_pInput._pShouldMove))
			{
				// Horizontal step is at most _speedMaxHoriz per second toward the input direction.
				float velMagnitude = _speedMaxHoriz * Time.deltaTime;
				_dummyVector = Vector3.MoveTowards(_dummyVector, _dummyVector + (_pInput._pDirMoveWorld * _speedMaxHoriz), velMagnitude);
			}
			
			//Set position
			_dummyVector.y = _heightCurrent;
			_actorFighterOwner._pPosition = _dummyVector;
			// Cleared because the field is reused as scratch space.
			_dummyVector = Vector3.zero;
		}
	}
	
	
		private void	UpdateAttackAnim()
		{
			//Has attacked if we sped up to attack
			if (_attacking)										return;
			// With neither an air attack nor an air charge configured, input is left in the
			// buffer.
			if (!_canAttack && !_canCharge)						return;						//Can't attack or can't charge
			if (!_pHasAnimatorValid)							return;						//Can't play attack anim without animator!
			
			//We sped up previously to attack, so play attack when we can
			if (_spedUpToAttack || _spedUpToCharge)
			{
				// Acts only once the sped-up roll has fully played (not blending, normalised time
				// of at least 1).
				if (!_pAnimator.IsInTransition(GlobalDefines.ANIM_LAYERINDEX_BASE))
				{
					if (_pAnimator.GetCurrentAnimatorStateInfo(GlobalDefines.ANIM_LAYERINDEX_BASE).normalizedTime >= 1f)
					{
						//Fancy move that can be interrupted at any point (roll kick)
						if ((!_spedUpToCharge) && (_inAirAttackType == (int)EAttackTypeAir.FREE_MOVE_KICK))
						{
							// Only the free move kick plays here, at once and at normal speed.
							// Other types just set _waitingForAttack, which
							// _pWaitingForAttackToStart exposes.
							_pAnimator.SetInteger(GlobalDefines.ANIM_PARAM_INT_ATTACK, 1);
							_pAnimator.speed = _animatorSpeedOnStart;
							_attacking = true;
							if (_pHasHitManagerValid)
								_pHitManager.StartAttacking(3, _attackDamage, _attackImpulse, _attackPickUpDrop);
						}
						//If we interrupt the roll in order to attack, we have to wait a few frames while roll slows back down
						else if (_spedUpToAttack)
						{
							// Uses the dynamic type, so flying fists can become a flying kick
							// depending on target distance.
							_waitingForAttack = _pInAirAttackType;
						}
						else if (_spedUpToCharge)
						{
							_waitingForAttack = _inAirChargeType;
						}
					}
				}
			}
			//We haven't sped up yet to attack, but we can if we want to - check to see if we have an attack input in buffer
			else if (_pHasInputValid)
			{
				if ((_pInput._pHasBuffedInputs) && (_pInput._pNextInputToHandle == EInput.ATTACK))
				{
					// Attack input is consumed even when air attacks are off, so it does not stay
					// in the buffer.
					_pInput.RetrieveNextInput();
					
					//Speed up anim for attack
					if (_canAttack)
					{
						_pAnimator.speed = SPEED_TO_QUIT_ROLL;
						_spedUpToAttack = true;
					}
				}
				else if ((_pInput._pHasBuffedInputs) && (_pInput._pNextInputToHandle == EInput.ATTACK_CHARGE))
				{
					if (_canCharge)
					{
						// Charge input is consumed only when charging is allowed. Otherwise it
						// stays buffered.
						_pInput.RetrieveNextInput();
						
						_pAnimator.speed = SPEED_TO_QUIT_ROLL;
						_spedUpToCharge = true;
					}
				}
			}
		}
	
	protected override void	UpdateWaitingToStart()
	{
		base.UpdateWaitingToStart();
		
		if (_movesPrevious == null)												return;
		if (_movesPrevious.Count == 0)											return;
		
		if (_movesPrevious[0]._pHashId != MoveJumpInto.MOVE_STATIC_HASH)						//Previous move wasn't jump start
		{																	//Then we need the expected previous move
			Debug.LogWarning("MoveJumpLoop::UpdateWaitingToStart - can not find expected previous move, MoveJumpInto");
			return;
		}
		
		// Carries the count from the jump-into that led here, so _pCanDoubleJump sees every jump
		// so far.
		_jumpNumber = ((MoveJumpInto)_movesPrevious[0])._jumpNumber;						//How many jumps have we done?
	}
	
	#endregion MoveMethods
	
}
