/*
 * Runs a chained melee combo. Each attack's animation id, damage, impulse and pickup count are
 * loaded from the actor JSON into arrays sized Normal + Special, with the Special entries stored
 * after the Normal ones. Start begins attack 0, but only from the base movement state. Each frame,
 * buffered ATTACK presses raise _attackIndexToAllow up to a cap; that cap reaches into the Special
 * attacks only while the allegiance's super is active. When the current chain animation ends, the
 * move either advances one index or completes: it completes if no further attack was bought or a
 * jump was buffered. Every attack recomputes a "suck" end point, and UpdateSucking slides the
 * fighter toward it each frame.
 */
using UnityEngine;
using GameDefines;
using LitJson;

public class MoveAttackNormal : MoveFighter {
	public const int MOVE_PRIORITY 			= 2;

	/// <summary>
	/// Attacks with an index up to this value (indices 0 and 1) wait _attackDelay after their
	/// animation ends before chaining. Later attacks chain at once.
	/// </summary>
	public const int ATTACK_ID_TO_DELAY_MAX = 1;

	public const uint MOVE_STATIC_HASH		= 3455185387u;

	/// <summary>
	/// Animator state hashes for AnimId 1 to 13. AnimId n uses element n-1, and an id outside 1..13
	/// ends the move.
	/// </summary>
	static readonly int[] ANIM_STATE_BASE_ATTACKCHAIN = new int[]{
		Animator.StringToHash("AttackChain.AttackChain01"),
		Animator.StringToHash("AttackChain.AttackChain02"),
		Animator.StringToHash("AttackChain.AttackChain03"),
		Animator.StringToHash("AttackChain.AttackChain04"),
		Animator.StringToHash("AttackChain.AttackChain05"),
		Animator.StringToHash("AttackChain.AttackChain06"),
		Animator.StringToHash("AttackChain.AttackChain07"),
		Animator.StringToHash("AttackChain.AttackChain08"),
		Animator.StringToHash("AttackChain.AttackChain09"),
		Animator.StringToHash("AttackChain.AttackChain10"),
		Animator.StringToHash("AttackChain.AttackChain11"),
		Animator.StringToHash("AttackChain.AttackChain12"),
		Animator.StringToHash("AttackChain.AttackChain13"),
	};

	public const float DELAY_TO_INITIAL_PUNCHES = 0.25f;

	private int _numAttacksInChainNormal			= 4;
	private int _numAttacksInChainSpecial			= 2;
	/// <summary>
	/// _attackIndex is the attack currently playing. _attackIndexToAllow is the highest index the
	/// player has bought with buffered presses; the combo stops when the first catches up with the
	/// second.
	/// </summary>
	private int _attackIndex						= 0;
	private int _attackIndexToAllow					= 0;

	private bool _specialBarActive					= false;
	private bool _complete							= false;
	private bool _shouldFinishForJump				= false;

	private float _speedSuck						= 2.0f;
	private float _distMaxSuck						= 1.0f;
	private float _rangeIdealSuck					= 0.4f;
	private float _attackDelay						= DELAY_TO_INITIAL_PUNCHES;
	private float _shortAttackDelayTimer			= 0.0f;

	/// <summary>
	/// A size of 6 matches the 4 + 2 default counts. InitialiseData reallocates these arrays
	/// whenever AttackData exists.
	/// </summary>
	private int[] _attackAnimIds = new int[6];
	private int[] _attackPickUps = new int[6];
	private float[] _attackDamages = new float[6];
	private float[] _attackImpules = new float[6];

	private Vector3 _posAtStartOfAttack				= Vector3.zero;
	private Vector3 _posAtSuckFinish				= Vector3.zero;
	private Vector3 _dirSuck						= Vector3.forward;
	private Vector3 _dummyVector					= Vector3.zero;

	public MoveAttackNormal( MovementSystemFighter movementSystem ) : base(movementSystem) {}

	public override int _pPriority { 
		get { return MOVE_PRIORITY; }
	}

	public override uint _pHashId {
		get { return MOVE_STATIC_HASH; }
	}

	public override bool _pAllowsInput { 
		get { return false; }
	}

	public override bool _pCanAbort { 
		get { return true; }
	}

	public override bool _pAllowsMovement { 
		get { return false; }
	}

	public override bool _pAllowsOrientation { 
		get { return true; }
	}

	public override bool _pHasCompleted { 
		get { return _complete; }
	}

	int _pNumAttacksInChainTotal {
		get { return _numAttacksInChainNormal + _numAttacksInChainSpecial; }
	}

	int _pAttackIndexMax {
		// Example with 4 Normal and 2 Special: the cap is 3 normally and 5 while the super is
		// active.
		get { return _specialBarActive ? _pNumAttacksInChainTotal-1 : _numAttacksInChainNormal-1 ; }
	}

	public override void InitialiseData ()
	{
		base.InitialiseData ();

		if( _pHasOwnerValid && _actorFighterOwner._pDataActor != null ){
			JsonData data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Attack_SuckDistance" );
			if( data != null ){
				_distMaxSuck = (float)data;
			}
			data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Attack_SuckSpeed" );
			if( data != null ){
				_speedSuck = (float)data;
			}
			data = Extensions.TryGet(_actorFighterOwner._pDataActor, "Attack_SuckRange" );
			if( data != null ){
				_rangeIdealSuck = (float)data;
			}

			data = Extensions.TryGet(_actorFighterOwner._pDataActor, "AttackData" );
			if( data != null ){
				JsonData chainData = Extensions.TryGet(data, "Normal" );
				if( chainData != null ){
					_numAttacksInChainNormal = chainData.Count;
				}

				chainData = Extensions.TryGet(data, "Special" );
				if( chainData != null ){
					_numAttacksInChainSpecial = chainData.Count;
				}

				// These are reallocated even if Normal or Special is absent. Any entry not filled
				// stays 0, and UpdatePlaying treats 0 as an invalid anim id.
				_attackDamages		= new float[_pNumAttacksInChainTotal];
				_attackImpules		= new float[_pNumAttacksInChainTotal];
				_attackPickUps		= new int[_pNumAttacksInChainTotal];
				_attackAnimIds 		= new int[_pNumAttacksInChainTotal];

				chainData = Extensions.TryGet(data, "Normal" );
				if( chainData != null ){
					if( chainData.Count == _numAttacksInChainNormal ){
						JsonData dataToUse = null;
						for( int i=0; i<_numAttacksInChainNormal; i++ ){
							// A null entry is skipped, so that attack keeps zeroed data.
							if( chainData[i] == null ){
								continue;
							}

							dataToUse = Extensions.TryGet(chainData[i], "AnimId" );
							if( dataToUse != null ){
								_attackAnimIds[i]= (int)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "Damage" );
							if( dataToUse != null ){
								_attackDamages[i] = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "Impulse" );
							if( dataToUse != null ){
								_attackImpules[i] = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "DropPickUp" );
							if( dataToUse != null ){
								_attackPickUps[i] = (int)dataToUse;
							}
						}
					}else{
						Debug.LogWarning("MoveAttackNormal::InitialiseData - mismatch between attack chain count, attacks will not have accurate data. FighterType: "+ _actorFighterOwner._pTypeFighter );
					}
				}

				chainData = Extensions.TryGet(data, "Special" );
				if( chainData != null ){
					if( chainData.Count == _numAttacksInChainSpecial ){
						JsonData dataToUse = null;
						for( int i=0; i<_numAttacksInChainSpecial; i++ ){
							// Special entries follow the Normal ones. With 4 Normal attacks,
							// Special[0] fills index 4.
							int dataIndex = _numAttacksInChainNormal + i;
							if( chainData[i] == null ){
								continue;
							}

							dataToUse = Extensions.TryGet(chainData[i], "AnimId" );
							if( dataToUse != null ){
								_attackAnimIds[dataIndex]= (int)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "Damage" );
							if( dataToUse != null ){
								_attackDamages[dataIndex] = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "Impulse" );
							if( dataToUse != null ){
								_attackImpules[dataIndex] = (float)dataToUse;
							}
							dataToUse = Extensions.TryGet(chainData[i], "DropPickUp" );
							if( dataToUse != null ){
								_attackPickUps[dataIndex] = (int)dataToUse;
							}
						}
					}else{
						Debug.LogWarning("MoveAttackNormal::InitialiseData - mismatch between attack chain SPECIAL count, attacks will not have accurate data. FighterType: "+ _actorFighterOwner._pTypeFighter );
					}
				}
			}
		}
	}

	public override bool Start ()
	{
		if( !_pHasOwnerValid ){
			return false;
		}

		if( !_pSystemsCheckFull ) {
			return false;
		}

		// Big-fig owners chain their first attacks with no delay. _attackDelay is not restored
		// anywhere in this class.
		if( _actorFighterOwner._pIsBigFig ){
			_attackDelay = 0.0f;
		}

		// These resets run before the movement-state check, so a refused Start still clears the
		// combo state.
		_attackIndex 	= 0;
		_attackIndexToAllow = 0;
		_shortAttackDelayTimer = 0.0f;
		_complete 		= false;
		_shouldFinishForJump = false;

		if( !_pController.IsInAnimatorState(GlobalDefines.ANIM_STATE_BASE_MOVEMENT,-1) ){
			return false;
		}

		if( base.Start() ){
			// The animator integer selects the chain state to play. OnFinishAndAbort writes 0.
			_pAnimator.SetInteger( GlobalDefines.ANIM_PARAM_INT_ATTACK, _attackAnimIds[_attackIndex] );
			WorkOutSuckData();
			_pHitManager.StartAttacking( (int)ENMHITTYPE.Type_Melee, _attackDamages[_attackIndex], _attackImpules[_attackIndex], _attackPickUps[_attackIndex] );
			return true;
		}

		return false;
	}

	protected override void OnFinishAndAbort ()
	{
		if( _pHasAnimatorValid ){
			_pAnimator.SetInteger( GlobalDefines.ANIM_PARAM_INT_ATTACK, 0 );
		}
		if( _pHasHitManagerValid ){
			_pHitManager.StopAttacking();
		}
		if( _pInput != null) {
			_pInput.ClearBuffedInputsOfType(EInput.ATTACK);
		}
		_shortAttackDelayTimer = 0.0f;
		base.OnFinishAndAbort ();
	}

	protected override void UpdatePlaying ()
	{
		base.UpdatePlaying ();

		if( _pHasCompleted ){
			return;
		}

		if( !_pSystemsCheckFull ){
			return;
		}

		// its fine to get this every frame, as long as the special move breaks at the end, and not the start
		_specialBarActive = ManagerFight._pInstance.IsSuperActive( _actorOwner._pAllegiance );

		// At most one buffered ATTACK is consumed per frame. Presses past the cap stay buffered
		// until OnFinishAndAbort clears them.
		if( _pInput._pHasBuffedInputs && _pInput._pNextInputToHandle == EInput.ATTACK ){
			if( _attackIndexToAllow < _pAttackIndexMax ){
				_pInput.RetrieveNextInput();
				_attackIndexToAllow++;
			}
		}

		// A buffered jump does not cut the current attack. It only prevents the next link when
		// this one ends.
		if( _pInput.HasBuffedInputsOfType( EInput.JUMP ) ){
			_shouldFinishForJump = true;
		}

		UpdateSucking();

		bool finishedCurrentAttack = false;

		if( !_pAnimator.IsInTransition( GlobalDefines.ANIM_LAYERINDEX_BASE ) ){
			if( _pAnimator.GetCurrentAnimatorStateInfo(GlobalDefines.ANIM_LAYERINDEX_BASE).normalizedTime >= 1.0f ){
				// Guards the array lookup below. Ids 0 and 14+ have no chain state.
				if( _attackAnimIds[_attackIndex] < 1 || _attackAnimIds[_attackIndex] > ANIM_STATE_BASE_ATTACKCHAIN.Length ){
					Debug.LogWarning("MoveAttackNormal::UpdatePlaying - anim id is invalid: "+ _attackAnimIds[_attackIndex] );
					_complete = true;
					return;
				}

				// The attack counts as finished only if the base layer is in this attack's own
				// chain state. A normalizedTime reported for some other state therefore does not
				// advance the combo.
				finishedCurrentAttack = _pMoveSysFighter.IsInAnimatorState( ANIM_STATE_BASE_ATTACKCHAIN[_attackAnimIds[_attackIndex]-1],-1 );
			}
		}

		if( finishedCurrentAttack ){
			// Example with _attackDelay 0.25: after attack 0 or 1 ends, the timer accumulates for
			// 0.25 s before the next link. From index 2 on, the timer is set straight to the
			// delay, so the check passes immediately.
			if( _attackIndex <= ATTACK_ID_TO_DELAY_MAX ){
				_shortAttackDelayTimer += Time.deltaTime;
			}else{
				_shortAttackDelayTimer = _attackDelay;
			}

			if( _shouldFinishForJump ){
				_complete = true;
			}else if( _shortAttackDelayTimer >= _attackDelay ){
				_shortAttackDelayTimer = 0.0f;

				if( _attackIndex >= _attackIndexToAllow ){
					_complete = true;
				}else{
					_attackIndex++;
					_pAnimator.SetInteger( GlobalDefines.ANIM_PARAM_INT_ATTACK, _attackAnimIds[_attackIndex] );
					WorkOutSuckData();
					_pHitManager.StartAttacking( (int)ENMHITTYPE.Type_Melee, _attackDamages[_attackIndex], _attackImpules[_attackIndex], _attackPickUps[_attackIndex] );

					// Index 2 is the third attack, so this event fires for the third attack and
					// every one after it.
					if( _attackIndex >= 2 ){
						ManagerAiEvents._pInstance.OnThreeOrMoreComboPlayer();
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves the fighter at most _speedSuck × deltaTime toward _posAtSuckFinish each frame. At a
	/// speed of 2 and 60 fps that is about 0.033 units. While above the map's _yMin, it also lowers
	/// the fighter by 18 × fixedDeltaTime per call.
	/// </summary>
	private void UpdateSucking() {
		if( _actorFighterOwner == null ){
			return;
		}
		
		_dummyVector = Vector3.MoveTowards( _actorFighterOwner._pPosition, _posAtSuckFinish, _speedSuck * Time.deltaTime );

		if( _pController._pMapData != null ){
			if( _pController._pMapData._yMin < _actorFighterOwner._pPosition.y ){
				_dummyVector.y -= 18.0f * Time.fixedDeltaTime;
			}
		}
		_actorFighterOwner._pPosition = _dummyVector;
		_dummyVector = Vector3.zero;
	}

	/// <summary>
	/// Sets where the slide for the current attack ends. With no target, the fighter slides
	/// _distMaxSuck along its forward. With a target, it turns to face the target and stops
	/// _rangeIdealSuck short of it, never sliding further than _distMaxSuck. Using the defaults
	/// (max 1.0, range 0.4): a target at 0.3 backs up 0.1; a target at 1.0 advances 0.6; a target
	/// at 2.0 advances the full 1.0.
	/// </summary>
	void WorkOutSuckData() {
		if( !_pHasOwnerValid ){
			return;
		}

		_posAtStartOfAttack = _actorFighterOwner._pPosition;
		_dirSuck = _actorFighterOwner._pForward;

		float distTotal = _distMaxSuck;
		if( _actorFighterOwner._pHasTargetValid ){
			_dirSuck = _actorFighterOwner._pBrain._pTargetInfo._dirToTargetFlat;
			// Teleports in place only to apply the new facing before the attack slides.
			_actorFighterOwner.Teleport( _posAtStartOfAttack, _dirSuck );
			float distTarget = _actorFighterOwner._pBrain._pTargetInfo._distToTargetFlat;
			if( distTarget <= _rangeIdealSuck ){
				// back our unit up a bit
				_dirSuck *= -1.0f;
				distTotal = _rangeIdealSuck - distTarget;
			}else if( _distMaxSuck > distTarget - _rangeIdealSuck ){
				distTotal = distTarget - _rangeIdealSuck;
			}
		}

		_posAtSuckFinish = _posAtStartOfAttack + _dirSuck * distTotal;
	}
}
