/*
 * Enemy root behaviour that chooses which movement and attack behaviours a fighter runs. Fixed
 * updates rotate through three scans that store the nearest in-range weapon, destructible and
 * non-weapon pickup. The per-frame move hook then tries, in order, a weapon or destructible, a
 * pickup, and close-range fine-tuning toward the player, pushing the matching behaviour and
 * handing it the stored target. Tuning values are read from the brain's data at initialisation,
 * and cooldown timers keep the same kind of detour from restarting at once. Updates run only when
 * the brain has ENEMY allegiance.
 */
using UnityEngine;
using GameDefines;
using KnowledgeSystem;

public class BehaveRootEnemy : BehaveRootBase {

	private const string JSNNODE_RANGE_COLLECT_PICKUP	= "RangeCollectPickup";
	private const string JSNNODE_RANGE_COLLECT_WEAPON	= "RangeCollectWeapon";
	private const string JSNNODE_TIME_COLLECT_PICKUP	= "TimeBetweenCollectPickup";
	private const string JSNNODE_TIME_COLLECT_WEAPON	= "TimeBetweenCollectWeapon";
	
	private const int NUM_ALTERNATING_UPDATE_ELEMENTS = 3;
	private const float HEIGHT_TOLLERANCE = 0.15f;
	/// <summary>
	/// Scales the configured fine-tune distance before it is squared. For 2.5 the threshold becomes
	/// 2.25 squared, about 5.06.
	/// </summary>
	private const float MULTIPLIER_GREY_AREA = 0.9f;


	protected float _timeBetweenCollectPickUp = 5f;
	protected float _timeBetweenCollectWeapon = 10f;
	protected float _timeBetweenDamageAndInterestFade = 1.5f;
	protected float _timerCollectPickUp;
	protected float _timerCollectWeapon;
	
	/// <summary>
	/// Holds a plain range until InitialiseData squares it, so the default 10 becomes 100 and a
	/// configured 4 becomes 16. It is compared with flat squared distances, where height is zeroed.
	/// The weapon range also limits the destructible scan.
	/// </summary>
	protected float _rangeCollectPickUpSqrd = 10f;
	protected float _rangeCollectWeaponSqrd = 8f;
	protected float _distToFineTuneMovementSqrd = 6.25f;	//2.5m squared

	protected ActorPickUp _nearestPickUp;
	protected ActorPickUp _nearestWeapon;
	protected ActorDestructible _nearestDestructable;


	private UnityEngine.Vector3 _dummyVector = UnityEngine.Vector3.zero;
	private int _alternatingUpdateIndex;

	private BehaveBase _dummyBehaviour;

	#region setup / helper functions
	public BehaveRootEnemy() {}
	
	public override int _pBehaviourType { get { return (int)EBehaviourProject.ROOT; } }
	private ActorFighter _pOwnerActorFighter { get { return (ActorFighter)_pOwnerActor; } }

	public override void InitialiseData () {
		if(!_pShouldUpdate) {
			return;
		}

		base.InitialiseData();
		
		// This returns before the squaring below, so without brain data the range fields keep
		// their declared values.
		if(_pOwnerBrain._pDataBrain == null){
			return;
		}

		_dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_RANGE_COLLECT_PICKUP);
		if(_dummyData != null) {
			_rangeCollectPickUpSqrd = (float)_dummyData;
		}
		_rangeCollectPickUpSqrd = _rangeCollectPickUpSqrd*_rangeCollectPickUpSqrd;

		_dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_RANGE_COLLECT_WEAPON);
		if(_dummyData != null) {
			_rangeCollectWeaponSqrd = (float)_dummyData;
		}
		_rangeCollectWeaponSqrd = _rangeCollectWeaponSqrd*_rangeCollectWeaponSqrd;

		_dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_TIME_COLLECT_PICKUP);
		if(_dummyData != null) {
			_timeBetweenCollectPickUp = (float)_dummyData;
		}
		
		_dummyData = _pOwnerBrain._pDataBrain.TryGet(JSNNODE_TIME_COLLECT_WEAPON);
		if(_dummyData != null) {
			_timeBetweenCollectWeapon = (float)_dummyData;
		}

		// Unlike the ranges, this field keeps its declared squared default when the key is
		// missing. It is scaled and squared only when the key is configured.
		_dummyData = _pOwnerBrain._pDataBrain.TryGet("MovementDistToFineTune");
		if(_dummyData != null) {
			_distToFineTuneMovementSqrd = (float)_dummyData;
			_distToFineTuneMovementSqrd = _distToFineTuneMovementSqrd*MULTIPLIER_GREY_AREA;
			_distToFineTuneMovementSqrd = _distToFineTuneMovementSqrd*_distToFineTuneMovementSqrd;
		}

		_dummyData = null;
	}

	#endregion
	
	protected override void OnUpdate () {
		if(!_pShouldUpdate) {
			return;
		}

		// With any other allegiance the whole root update is skipped, including the refresh of the
		// behaviour id array.
		if(_pOwnerBrain._pAllegiance != EAllegiance.ENEMY) {
			return;
		}

		base.OnUpdate();
	}
	
	protected override void OnFixedUpdate () {
		//Alternate updates between elements, we don't need to do everything all the time
		switch(_alternatingUpdateIndex) {
		case 0: 
			UpdateNearestWeapon();
			break;
		case 1: 
			UpdateNearestDestructable();
			break;
		case 2: 
			UpdateNearestPickUp();
			break;
		default: 
			break;
		}
		
		// Each scan runs once every third fixed update, so a stored target can be up to three
		// fixed steps old.
		++_alternatingUpdateIndex;
		
		if(_alternatingUpdateIndex >= NUM_ALTERNATING_UPDATE_ELEMENTS) {
			_alternatingUpdateIndex = 0;
		}
	}
	
	protected override void OnLateUpdate () {}
	protected override void OnShutdown () {}
	protected override void OnPause () {}
	protected override void OnUnPause () {}
	
	protected override void UpdateMoveBehaviour () {

		//special move active is not documented in a behaviour tree anywhere
		//Ideally there'd be a node to deal with this eventuality (project or core?)
		if(GlobalDefines._pSpecialMoveActive || GlobalDefines._pTutorialActive) {
			if(_pCurrentMove != (int)EBehaviourProject.MOVE_IDLE) {
				SwitchToBehaviour(EBType.MOVE, (int)EBehaviourProject.MOVE_IDLE, false);
			}

			return;
		}
		else {
			// Once the special move or tutorial has ended, the idle move pushed above is popped so
			// the usual choice can resume.
			if(_pCurrentMove == (int)EBehaviourProject.MOVE_IDLE) {
				_pOwnerBrain.PopBehaviour((int)EBehaviourProject.MOVE_IDLE, EBType.NUM_BTYPE);
			}
		}

		//Otherwise, do the usual thing
		if(UpdateDesireForWeapon()) {
			if( (_nearestWeapon != null) || (_nearestDestructable != null)) {
				_dummyBehaviour = SwitchToBehaviour(EBType.MOVE, (int)EBehaviourCore.MOVE_TOWARDS_WEAPON, false);
				if(_dummyBehaviour != null) {
					_timerCollectWeapon = _timeBetweenCollectWeapon;

					if(_nearestWeapon != null) {
						((BehaveMoveToWeapon)_dummyBehaviour).SetWeapon(ref _nearestWeapon);
					}
					else if(_nearestDestructable != null){
						((BehaveMoveToWeapon)_dummyBehaviour).SetDestructible(ref _nearestDestructable);
					}

					_dummyBehaviour = null;
					return;
				}
			}
		}
		else if(UpdateDesireForPickUp()) {
			if(_nearestPickUp != null) {
				_dummyBehaviour = SwitchToBehaviour(EBType.MOVE, (int)EBehaviourCore.MOVE_TOWARDS_PICKUP, false);
				if(_dummyBehaviour != null) {
					_timerCollectPickUp = _timeBetweenCollectPickUp;
					((BehaveMoveToPickUp)_dummyBehaviour).SetPickUp(ref _nearestPickUp);
					_dummyBehaviour = null;
					return;
				}
			}
		}
		else if(UpdateDesireToFineTuneMovement()) {
			SwitchToBehaviour(EBType.MOVE, (int)EBehaviourCore.MOVE_TOWARDS_ENEMY_FINETUNE, false);
			return;
		}
		

		// Reached when no detour started. Holding a ranged weapon swaps the normal or fine-tune
		// approach toward the enemy for the ranged approach. Without a ranged weapon, the ranged
		// approach is popped.
		if(_pOwnerActorFighter._pHasWeaponRanged) {
			if(_pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_ENEMY ||  _pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_ENEMY_FINETUNE) {
				SwitchToBehaviour(EBType.MOVE, (int)EBehaviourCore.MOVE_TOWARDS_ENEMY_RANGED, false);
				return;
			}
		} else {
			if(_pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_ENEMY_RANGED) {
				_pOwnerBrain.PopBehaviour((int)EBehaviourCore.MOVE_TOWARDS_ENEMY_RANGED, EBType.NUM_BTYPE);
				return;
			}
		}
	}
	
	/// <summary>
	/// Keeps the attack layer in step with the weapon. A ranged weapon pushes ATTACK_BEHIND_RANGED
	/// once, and that behaviour is popped when the fighter no longer has one.
	/// </summary>
	protected override void UpdateAttackBehaviour () {

		if(_pOwnerActorFighter == null) {
			return;
		}

		if(_pOwnerActorFighter._pHasWeaponRanged) {
			if(_pCurrentAttack != (int)EBehaviourCore.ATTACK_BEHIND_RANGED) {
				SwitchToBehaviour(EBType.ATTACK, (int)EBehaviourCore.ATTACK_BEHIND_RANGED, false);
			}
		}
		else if(_pCurrentAttack == (int)EBehaviourCore.ATTACK_BEHIND_RANGED) {
			if(_pOwnerBrain != null) {
				_pOwnerBrain.PopBehaviour((int)EBehaviourCore.ATTACK_BEHIND_RANGED, EBType.NUM_BTYPE);
			}
		}
	}
	
	protected override void UpdateMiscBehaviour() {}

	#region debug functions
	public override void OnDrawGizmos() {
		base.OnDrawGizmos();
	}
	
	public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) {
		base.OnGUI(width, ref textPos, ref style);
	}
	#endregion

	/// <summary>
	/// Rebuilds the nearest usable non-weapon pickup from the global list, skipping null, unused,
	/// weapon and collector-excluded entries. Distance ignores height, and on a tie the earlier
	/// entry is kept. Example: pickups at flat distances 3 and 5 give 9 and 25, both within 100, so
	/// the first one wins.
	/// </summary>
	void UpdateNearestPickUp() {


		_nearestPickUp = null;

		if(ActorPickUp._pListActorPickUp == null) {
			return;
		}

		float distSqrd = float.MaxValue;
		float currentDistSqrd = 0f;

		for(int i = 0; i < ActorPickUp._pListActorPickUp.Count; ++i) {

			if(ActorPickUp._pListActorPickUp[i] == null) {
				continue;
			}
			if(!ActorPickUp._pListActorPickUp[i]._pIsInUse) {
				continue;
			}
			if(ActorPickUp._pListActorPickUp[i]._pIsWeapon) {
				continue;
			}
			if(ActorPickUp._pListActorPickUp[i].IsExcludedCollector(_pOwnerActor._pIdActor)) {
				continue;
			}

			_dummyVector = _pOwnerActor._pPosition - ActorPickUp._pListActorPickUp[i]._pPosition;
			_dummyVector.y = 0f;

			currentDistSqrd = _dummyVector.sqrMagnitude;

			if(currentDistSqrd > _rangeCollectPickUpSqrd) {
				continue;
			}

			if(currentDistSqrd < distSqrd) {
				distSqrd = currentDistSqrd;
				_nearestPickUp = ActorPickUp._pListActorPickUp[i];
			}
		}
	}

	/// <summary>
	/// Same scan for destructibles, using the weapon range. If the nearest one changes while
	/// MOVE_TOWARDS_WEAPON is the current move, the running behaviour gets the new target. The last
	/// id starts at -1, so a find after an empty scan counts as a change.
	/// </summary>
	private void UpdateNearestDestructable() {
		int idLastDestructible = -1;


		if(_nearestDestructable != null) {
			idLastDestructible = _nearestDestructable._pIdActor;
		}
		_nearestDestructable = null;

		if(ActorDestructible._pListActorDestructible == null) {
			return;
		}
		
		float distSqrd = float.MaxValue;
		float currentDistSqrd = 0f;
		
		for(int i = 0; i < ActorDestructible._pListActorDestructible.Count; ++i) {
			
			if(ActorDestructible._pListActorDestructible[i] == null) {
				continue;
			}
			if(!ActorDestructible._pListActorDestructible[i]._pIsInUse) {
				continue;
			}
			
			_dummyVector = _pOwnerActor._pPosition - ActorDestructible._pListActorDestructible[i]._pPosition;
			_dummyVector.y = 0f;
			
			currentDistSqrd = _dummyVector.sqrMagnitude;
			
			if(currentDistSqrd > _rangeCollectWeaponSqrd) {
				continue;
			}
			
			if(currentDistSqrd < distSqrd) {
				distSqrd = currentDistSqrd;
				_nearestDestructable = ActorDestructible._pListActorDestructible[i];
			}
		}

		if(_nearestDestructable != null) {
			if(_pOwnerBrain != null) {
				if( (idLastDestructible != _nearestDestructable._pIdActor) && _pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_WEAPON) {
					((BehaveMoveToWeapon)_pOwnerBrain.GetCurrentBehaviourFromType(EBType.MOVE)).SetDestructible(ref _nearestDestructable);
				}
			}
		}		
	}
	
	/// <summary>
	/// Scans in-use weapon pickups within weapon range. Collector exclusions are not checked here.
	/// A changed nearest weapon is passed to a running MOVE_TOWARDS_WEAPON, which restarts its wait
	/// and its path.
	/// </summary>
	private void UpdateNearestWeapon() {
		int idLastWeapon = -1;
		
		
		if(_nearestWeapon != null) {
			idLastWeapon = _nearestWeapon._pIdActor;
		}
		_nearestWeapon = null;
		
		if(ActorPickUp._pListActorPickUp == null) {
			return;
		}
		
		float distSqrd = float.MaxValue;
		float currentDistSqrd = 0f;
		
		for(int i = 0; i < ActorPickUp._pListActorPickUp.Count; ++i) {
			
			if(ActorPickUp._pListActorPickUp[i] == null) {
				continue;
			}
			if(!ActorPickUp._pListActorPickUp[i]._pIsInUse) {
				continue;
			}
			if(!ActorPickUp._pListActorPickUp[i]._pIsWeapon) {
				continue;
			}

			_dummyVector = _pOwnerActor._pPosition - ActorPickUp._pListActorPickUp[i]._pPosition;
			_dummyVector.y = 0f;
			
			currentDistSqrd = _dummyVector.sqrMagnitude;
			
			if(currentDistSqrd > _rangeCollectWeaponSqrd) {
				continue;
			}
			
			if(currentDistSqrd < distSqrd) {
				distSqrd = currentDistSqrd;
				_nearestWeapon = ActorPickUp._pListActorPickUp[i];
			}
		}
		
		if(_nearestWeapon != null) {
			if(_pOwnerBrain != null) {
				if( (idLastWeapon != _nearestWeapon._pIdActor) && _pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_WEAPON) {
					((BehaveMoveToWeapon)_pOwnerBrain.GetCurrentBehaviourFromType(EBType.MOVE)).SetWeapon(ref _nearestWeapon);
				}
			}
		}		
	}
	
	/// <summary>
	/// Returns true when a pickup detour should start. The cooldown counts down only on calls that
	/// pass the earlier checks, and a player swap cooldown bypasses it. The crumple cooldown
	/// overrides the attacking and recent-damage vetoes. Otherwise interest is blocked for 1.5 s
	/// after taking damage.
	/// </summary>
	private bool UpdateDesireForPickUp() {
		if(!_pShouldUpdate) {
			return false;
		}

		if(_rangeCollectPickUpSqrd <= 0) {
			return false;
		}

		if(_pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_PICKUP) {
			return false;
		}

		if(_timerCollectPickUp > 0f) {
			_timerCollectPickUp -= Time.deltaTime;
			if(!ManagerAiEvents._pInstance._pIsInPlayerSwapCoolDown) {
				return false;
			}
		}

		if(_nearestPickUp == null) {
			return false;
		}

		if(_pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_WEAPON) {
			return false;
		}

		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown) {
			return true;
		}

		if(_pOwnerActorFighter._pIsAttacking) {
			return false;
		}

		if((_pOwnerActorFighter._pHitManager != null) && (_pOwnerActorFighter._pHitManager._pTimeSinceDamageTaken < _timeBetweenDamageAndInterestFade)) {
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Same gating for weapons or destructibles, but the cooldown is never bypassed. It also does
	/// not count down while the fighter cannot use weapons, already holds one or is already
	/// fetching one.
	/// </summary>
	private bool UpdateDesireForWeapon() {
		if(!_pShouldUpdate) {
			return false;
		}
		
		if(_rangeCollectWeaponSqrd <= 0) {
			return false;
		}

		if(!_pOwnerActorFighter._pCanUseWeapons) {
			return false;
		}

		if(_pOwnerActorFighter._pHasWeapon) {
			return false;
		}
		
		if(_pCurrentMove == (int)EBehaviourCore.MOVE_TOWARDS_WEAPON) {
			return false;
		}
		
		if(_timerCollectWeapon > 0f) {
			_timerCollectWeapon -= Time.deltaTime;
			return false;
		}
		
		if(_nearestWeapon == null && _nearestDestructable == null) {
			return false;
		}
		
		if(ManagerAiEvents._pInstance._pIsInCrumpleCoolDown) {
			return true;
		}
		
		if(_pOwnerActorFighter._pIsAttacking) {
			return false;
		}
		
		if((_pOwnerActorFighter._pHitManager != null) && (_pOwnerActorFighter._pHitManager._pTimeSinceDamageTaken < _timeBetweenDamageAndInterestFade)) {
			return false;
		}
		
		return true;
	}


	/// <summary>
	/// True only while moving toward the enemy at about the player's height, within 0.15, and
	/// inside the fine-tune distance. This check uses the full 3D squared distance.
	/// </summary>
	private bool UpdateDesireToFineTuneMovement() {
		if(!_pShouldUpdate) {
			return false;
		}
		
		if(_pCurrentMove != (int)EBehaviourCore.MOVE_TOWARDS_ENEMY) {
			return false;
		}

		if(!GlobalDefines.IsApproximately(_ourPosCurrent.y, GlobalDefines._pPlayerPos.y, HEIGHT_TOLLERANCE)) {
			return false;
		}

		return (((_ourPosCurrent - GlobalDefines._pPlayerPos).sqrMagnitude <= _distToFineTuneMovementSqrd));
	}
}
