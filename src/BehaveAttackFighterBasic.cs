/*
 * Drives a non-player fighter's attacks by writing attack inputs to its input component. Every
 * update DataGather measures distance, height difference and facing angle to the globally
 * published player position and advances a set of timers, then a two-state machine runs. While
 * waiting it may fire single-shot charge, air and air-charge attacks, each with its own cooldown
 * and range, and it enters an attack chain once the chain cooldown has passed, no AI cool-down is
 * active and the player is close and in front. The chain presses attack at most once per frame
 * until a random count is used up or a condition fails. InitialiseData reads tuning from brain and
 * actor JSON, and ManagerDifficulty multipliers scale ranges, cooldowns and charge times.
 */
using UnityEngine;

using LitJson;// used to read a text file into game format

public class BehaveAttackFighterBasic : BehaveBase {
	/// <summary>
	/// With a value of 1 the frame check in UpdateAttacking only stops a second request within the
	/// same frame.
	/// </summary>
	private const int FRAMES_BETWEEN_ATTACK_REQUESTS = 1;
	
	/// <summary>
	/// The single-shot cooldown is interpolated between the hard and easy values by the difficulty
	/// multiplier.
	/// </summary>
	private const float TIME_BETWEEN_SINGLE_SHOT_ATTACKS_MIN_EASY = 15f;
	private const float TIME_BETWEEN_SINGLE_SHOT_ATTACKS_MIN_HARD = 5f;
	
	/// <summary>
	/// Indexed by the attack type numbers read from actor data; an index beyond the array length (7
	/// entries here, 4 for charge) throws.
	/// </summary>
	private readonly float[] _lookUpRangeInAirAttacks = {0f,4.5f,8.5f,20f,20f,20f,10f};
	private readonly float[] _lookUpRangeChargeAttacks = {20f,20f,20f,10f};
	
	
	//attacks
	private int _numAttacksMaxNormal = 3;
	private int _numAttacksMaxSpecial = 2;
	private int _numAttacksToBuff = 0;
	private int _frameOfLastRequest = 0;
	private float _timeBetweenAttacksChainMin = 1f;
	private float _timeToChargeAttack = 1f;
	private int _attackTypeAir=0;	//the attack ref in action data used for in air attacks...best to have same same for all attacks
	private int _attackTypeCharge=0;	//hold attack for ground attack
	private int _attackTypeChargeAir=0;	//hold attack in air
	
	private float _angleAttack = 45f;
	
	private STATE _stateCurrent = STATE.AFB_WAITING;
	private float _timerBehaviour = 0f;
	private float _timerState = 0f;
	
	private float _distToPlayer = 0f;
	private float _distToPlayerMax = 50f;
	private float _heightDiffToPlayer = 0f;
	private float _healthLast = 0f;
	private float _timeSinceDamage = 0f;
	private float _timeSinceAttackRequestChain = 0f;
	private float _timeSinceAttackRequestCharge = 0f;
	private float _timeSinceAttackRequestAir = 0f;
	private float _timeSinceAttackRequestChargeAir = 0f;
	private float _timeSinceInAir = 0f;
	private float _timeSinceOnGround = 0f;
	private float _angleToPlayer = 0f;
	private Vector3 _dirToPlayer = Vector3.zero;

	private float _pRangeAttack_Air { get {
		// Half the base range plus half scaled by the inverse multiplier; for type 2 (8.5), an
		// inverse multiplier of 1 gives 8.5 and 0 gives 4.25.
		return _lookUpRangeInAirAttacks[_attackTypeAir]*0.5f + _lookUpRangeInAirAttacks[_attackTypeAir]*0.5f*ManagerDifficulty._pInstance._pMultiplierInv;}}
	private float _pRangeAttack_Charge { get {
		return _lookUpRangeChargeAttacks[_attackTypeCharge]*0.5f + _lookUpRangeChargeAttacks[_attackTypeCharge]*0.5f*ManagerDifficulty._pInstance._pMultiplierInv;}}
	private float _pRangeAttack_ChargeAir { get {
		return _lookUpRangeInAirAttacks[_attackTypeChargeAir]*0.5f + _lookUpRangeInAirAttacks[_attackTypeChargeAir]*0.5f*ManagerDifficulty._pInstance._pMultiplierInv;}}
	private float _pTimeBetweenAttacksSingleShotMin { get {
		// Multiplier 0 gives 5 s, 0.5 gives 10 s and 1 gives 15 s.
		return TIME_BETWEEN_SINGLE_SHOT_ATTACKS_MIN_HARD + (TIME_BETWEEN_SINGLE_SHOT_ATTACKS_MIN_EASY-TIME_BETWEEN_SINGLE_SHOT_ATTACKS_MIN_HARD)*ManagerDifficulty._pInstance._pMultiplier;}}
	private float _pTimeToChargeAnAttackGround { get {return _timeToChargeAttack * ManagerDifficulty._pInstance._pMultiplier; } }
	/// <summary>
	/// Air charges need half the ground charge time at the same multiplier.
	/// </summary>
	private float _pTimeToChargeAnAttackAir { get {return _timeToChargeAttack*0.5f*ManagerDifficulty._pInstance._pMultiplier; } }
	/// <summary>
	/// A direct cast: a null owner yields null, which later checks test, but an owner of another
	/// type throws.
	/// </summary>
	private ActorFighter _pOwnerActorFighter { get {return (ActorFighter)_pOwnerActor;} }

	public override int _pBehaviourType {get {return (int)EBehaveBase_Type.ATTACK_FIGHTER_BASIC;}}

	////*** OVERWRITE PARENT METHODS ***/////
	public override void InitialiseData() {
		if(_pShouldUpdate == false) {return;}
		SwitchToState(STATE.AFB_WAITING);
		// Missing keys leave the field defaults in place.
		_dummyData = _pOwnerBrain._pDataBrain.TryGet("FightDistMax");
		if(_dummyData!=null) {_distToPlayerMax = (float)_dummyData;}
		_dummyData = _pOwnerBrain._pDataBrain.TryGet("AttackAngleMax");
		if(_dummyData!=null) {_angleAttack = (float)_dummyData;}
		
		if(_pOwnerActor._pDataActor != null) {
			_dummyData = _pOwnerActor._pDataActor.TryGet("AttackData");
			if(_dummyData != null) {
				JsonData dummyDataA = _dummyData.TryGet("Normal");// Normal should be first in the data sheet
				if(dummyDataA!=null) {_numAttacksMaxNormal = dummyDataA.Count;}
				dummyDataA = _dummyData.TryGet("Special");// special should be second in the data sheet so iteration adds normal to it
				if(dummyDataA!=null) {_numAttacksMaxSpecial = dummyDataA.Count;}
				// The special maximum becomes normal plus special counts, the top of the range
				// drawn in SwitchToState; 3 normal and 2 special give 5. If Special is absent, its
				// default of 2 is still added.
				_numAttacksMaxSpecial += _numAttacksMaxNormal;
			}
			_dummyData = _pOwnerActor._pDataActor.TryGet("Attack_AirType");
			if(_dummyData != null) {_attackTypeAir = (int)_dummyData;}
			_dummyData = _pOwnerActor._pDataActor.TryGet("Attack_ChargeType");
			if(_dummyData != null) {_attackTypeCharge = (int)_dummyData;}
			_dummyData = _pOwnerActor._pDataActor.TryGet("Attack_ChargeAirType");
			if(_dummyData != null) {_attackTypeChargeAir = (int)_dummyData;}
			_dummyData = _pOwnerActor._pDataActor.TryGet("Attack_ChargeTime");
			if(_dummyData != null) {_timeToChargeAttack = (float)_dummyData;}
		}
	}
	
	
	protected override void OnUpdate() {
		if(_pShouldUpdate == false) {return;}
		// Player-controlled owners get no AI attacks.
		if(_pOwnerActor._pIsPlayer == true) {
			return;
		}
		// Without a brain the behaviour drops back to waiting; if it is already waiting it keeps
		// updating.
		if(_pOwnerBrain == null && _stateCurrent != STATE.AFB_WAITING) {
			SwitchToState(STATE.AFB_WAITING);
			return;
		}

		DataGather();

		_timerBehaviour += Time.deltaTime;
		_timerState += Time.deltaTime;
		
		switch(_stateCurrent) {
			case STATE.AFB_WAITING:
				UpdateWaiting();
				break;
			case STATE.AFB_ATTACK_CHAIN:
				UpdateAttacking();
				break;
			default:
				break;
		}	
	}
	
	private void SwitchToState(STATE stateNew) {
		//state clean up
		switch(_stateCurrent) {
			case STATE.AFB_WAITING:
				break;
			case STATE.AFB_ATTACK_CHAIN:
				break;
			default:
				break;
		}
		//setting up new state
		_timerState = 0f;
		// The state timer restarts on every switch, including a switch to the same state.
		_stateCurrent = stateNew;
		switch(_stateCurrent) {
			case STATE.AFB_WAITING:
				_timeSinceInAir = 0f;
				_timeSinceOnGround = 0f;
				break;
			case STATE.AFB_ATTACK_CHAIN:
				_timeSinceAttackRequestChain = 0f;
				if(ManagerFight._pInstance.IsSuperActive(EAllegiance.ENEMY)) {
					// Random.Range with integers excludes the maximum, hence the +1; with 3 normal
					// and 5 in total a super chain draws 3 to 5 presses, and a normal chain with 3
					// normal draws 2 or 3.
					_numAttacksToBuff = UnityEngine.Random.Range(_numAttacksMaxNormal,_numAttacksMaxSpecial+1);//_numAttacksMaxSpecial is last in the list
				}
				else {
					_numAttacksToBuff = UnityEngine.Random.Range(2,_numAttacksMaxNormal+1);
				}
				break;
			default:
				break;
		}
	}

	protected override void OnFixedUpdate() { }

	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() {
		// Shutdown clears counters and timers but leaves the current state unchanged.
		_frameOfLastRequest = 0;
		_healthLast = 0f;
		_timeSinceDamage = 0f;
		_timeSinceAttackRequestChain = 0f;
		_timeSinceAttackRequestCharge = 0f;
		_timeSinceAttackRequestAir = 0f;
		_timeSinceAttackRequestChargeAir = 0f;
		_timeSinceInAir = 0f;
		_timeSinceOnGround = 0f;
	}
	
	protected override void OnPause() {
		SwitchToState(STATE.AFB_WAITING);
	}

	protected override void OnUnPause() {
		if(_pHasOwner == true) {
			// Becomes the baseline for the damage check in DataGather.
			_healthLast = _pOwnerActor._pHealth;
		}
		_frameOfLastRequest = 0;
		_timeSinceDamage = 0f;
		_timeSinceAttackRequestChain = 0f;
		_timeSinceAttackRequestCharge = 0f;
		_timeSinceAttackRequestAir = 0f;
		_timeSinceAttackRequestChargeAir = 0f;
		_timeSinceInAir = 0f;
		_timeSinceOnGround = 0f;
	}

	
	//////*** PRIVATE METHODS ***/////
	private void DataGather() {
		// Distance includes the vertical gap, but the direction is flattened before normalising,
		// so the facing angle is measured in the horizontal plane only.
		_dirToPlayer = GameDefines.GlobalDefines._pPlayerPos - _ourPosCurrent;
		_heightDiffToPlayer = Mathf.Abs(GameDefines.GlobalDefines._pPlayerPos.y - _ourPosCurrent.y);
		_distToPlayer = _dirToPlayer.magnitude;
		_dirToPlayer.y = 0f;
		_dirToPlayer.Normalize();
		_angleToPlayer = Vector3.Angle(_pOwnerActor._pForward, _dirToPlayer);
		
		_timeSinceDamage += Time.deltaTime;
		// Health below the recorded baseline counts as damage and restarts the timer.
		if(_healthLast > _pOwnerActor._pHealth) {
			_timeSinceDamage = 0f;
		}
		// The jump flag feeds the air and ground timers that gate the charge attacks.
		if(_pOwnerActorFighter != null && _pOwnerActorFighter._pMovementSystem != null) {
			if(_pOwnerActorFighter._pMovementSystem._pIsJumping == true) {
				_timeSinceInAir += Time.deltaTime;
				_timeSinceOnGround = 0f;
			}
			else {
				_timeSinceInAir = 0f;
				_timeSinceOnGround += Time.deltaTime;
			}
		}
		_timeSinceAttackRequestChain += Time.deltaTime;
		_timeSinceAttackRequestCharge += Time.deltaTime;
		_timeSinceAttackRequestAir += Time.deltaTime;
		_timeSinceAttackRequestChargeAir += Time.deltaTime;
	}

	private void UpdateWaiting() {
		if( GameDefines.GlobalDefines._pTutorialActive) {return;}
		
		//have a look over the types of attacks this ships has and allow attacks that may aid in making contact
		UpdateChargeAttacks();
		UpdateAirAttacks();
		UpdateAirChargeAttacks();
		// With a 1 s minimum and multiplier 0.5, a new chain can start 0.5 s after the last chain
		// began.
		if(_timeSinceAttackRequestChain < _timeBetweenAttacksChainMin*ManagerDifficulty._pInstance._pMultiplier) {return;}
		if(ManagerAiEvents._pInstance._pIsInAiDamageCoolDown == true) {return;}
		if(_distToPlayer > _distToPlayerMax) {return;}
		
		if(_angleToPlayer > _angleAttack) {return;}
		
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown == true) {return;}
		SwitchToState(STATE.AFB_ATTACK_CHAIN);
	}
	
	private void UpdateAttacking() {
		if(GameDefines.GlobalDefines._pTutorialActive == true) {
			SwitchToState(STATE.AFB_WAITING);
			return;
		}
		if(ManagerAiEvents._pInstance._pIsInAiDamageCoolDown == true) {
			SwitchToState(STATE.AFB_WAITING);
			return;
		}
		if(_numAttacksToBuff == 0) {
			SwitchToState(STATE.AFB_WAITING);
			return;
		}
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown == true) {
			SwitchToState(STATE.AFB_WAITING);
			return;
		}
		// Losing fight status, range or facing aborts any attack in progress before returning to
		// waiting.
		if(!_pOwnerActorFighter._pIsFighting
			|| _distToPlayer > _distToPlayerMax
			|| _angleToPlayer > _angleAttack) {
			if(_pOwnerActorFighter != null && _pOwnerActorFighter._pIsAttacking == true) {
				_pOwnerActorFighter.AbortAttack();
			}
			SwitchToState(STATE.AFB_WAITING);
			return;
		}
		// Throttled by frame count rather than time.
		if((Time.frameCount - _frameOfLastRequest) < FRAMES_BETWEEN_ATTACK_REQUESTS) return;
		if(_pOwnerActorFighter._pInput == null) { return; }
		_pOwnerActorFighter._pInput.SetInput(EInput.ATTACK, 1f);
		_frameOfLastRequest = Time.frameCount;
		// The remaining count drops only when an input was actually written.
		_numAttacksToBuff--;
	}
	
	private void UpdateChargeAttacks() {
		if(_timeSinceAttackRequestCharge < _pTimeBetweenAttacksSingleShotMin) {return;}
		// Example: charge time 1 and multiplier 1 means the fighter must have been on the ground
		// for 1 s.
		if(_timeSinceOnGround < _pTimeToChargeAnAttackGround) {return;}
		
		if(ManagerAiEvents._pInstance._pIsInAiDamageCoolDown == true) {return;}
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown == true) {return;}

		if(_distToPlayer > _pRangeAttack_Charge) {return;}
		if(_pOwnerActorFighter == null) {return;}
		if(_pOwnerActorFighter._pInput == null) { return; }
		_pOwnerActorFighter._pInput.SetInput(EInput.ATTACK_CHARGE, 1f);
		_timeSinceAttackRequestCharge = 0f;
	}
	
	private void UpdateAirAttacks() {
		if(_timeSinceAttackRequestAir < _pTimeBetweenAttacksSingleShotMin) {return;}
		
		if(ManagerAiEvents._pInstance._pIsInAiDamageCoolDown == true) {return;}
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown == true) {return;}
		// Unlike the chain and the air charge, plain air attacks do not check the facing angle.
		if(_distToPlayer > _pRangeAttack_Air) {return;}
		if(_pOwnerActorFighter == null) {return;}
		if(_pOwnerActorFighter._pInput == null) { return; }
		if(_pOwnerActorFighter._pMovementSystem == null) {return;}
		if(_pOwnerActorFighter._pMovementSystem._pIsJumping == false) {return;}
		_pOwnerActorFighter._pInput.SetInput(EInput.ATTACK, 1f);
		_timeSinceAttackRequestAir = 0f;

	}
	
	private void UpdateAirChargeAttacks() {
		if(_timeSinceAttackRequestChargeAir < _pTimeBetweenAttacksSingleShotMin) {return;}
		// The air timer only grows while jumping, so this requires a continuous jump lasting the
		// air charge time.
		if(_timeSinceInAir < _pTimeToChargeAnAttackAir) {return;}

		if(ManagerAiEvents._pInstance._pIsInAiDamageCoolDown == true) {return;}
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown == true) {return;}
		if(_distToPlayer > _pRangeAttack_ChargeAir) {return;}
		if(_angleToPlayer > _angleAttack) {return;}
		if(_pOwnerActorFighter == null) {return;}
		if(_pOwnerActorFighter._pInput == null) { return; }
		if(_pOwnerActorFighter._pMovementSystem == null) {return;}
		if(_pOwnerActorFighter._pMovementSystem._pIsJumping == false) {return;}
		_pOwnerActorFighter._pInput.SetInput(EInput.ATTACK_CHARGE, 1f);
		_timeSinceAttackRequestChargeAir = 0f;
	}
	
	////*** OVERWRITE PARENT METHODS ***/////
	public override void OnDrawGizmos() { }
	
	////*** BOXED DISPLAY PARENT METHODS ***/////
	public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) {
		// Draws the state name in a 25-pixel row and moves the caller's text position down for the
		// next entry.
		GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25f), _stateCurrent.ToString(), style);
		textPos.y += 25f;
	}

	private enum STATE {
		AFB_WAITING = 0,
		AFB_ATTACK_CHAIN = 1,
		NUM_STATES = 2,
	}
}
