/*
 * Runs one fighter's hit spheres and its reaction to being hit. Awake stamps every collision,
 * attack and defend box with the owner's id and its type, then measures an overall collision
 * radius. StartAttacking and StopAttacking store the damage and impulse this fighter deals.
 * OnDefensiveBoxHit builds up an impulse counter that decays each frame, picks a crumple, death,
 * grief or flinch reaction, and queues knockback along the damage direction. Every Update,
 * ResolveCollisions moves the owner by part of that pending knockback plus any collision push set
 * through _pCollisionVector, then clears what it used.
 */
using UnityEngine;
using System.Collections.Generic;

public class ManagerHitbox : MonoBehaviour {

	// Private Constants
	private const float IMPULSE_MULTIPLIER_SPECIAL_MOVE = 0.33333333333333333333333333333333f;
	/// <summary>
	/// Ceiling for the impulse counter; a deadly hit sets the counter straight to this.
	/// </summary>
	private const float IMPULSE_MAX = 20.0f;
	/// <summary>
	/// Recorded as the last crumple impulse when the death crumple plays.
	/// </summary>
	private const float IMPULSE_DEATH = 5.0f;
	/// <summary>
	/// Knockback distance per hit is impulse times this, e.g. impulse 10 gives 3 units.
	/// </summary>
	private const float IMPULSE_TO_KNOCKBACK_DIST_MULTIPLIER = 0.3f;
	/// <summary>
	/// Knockback is paid out at up to 12 units per second, about 0.2 units per frame at 60 fps.
	/// </summary>
	private const float SPEED_KNOCKBACK = 12.0f;
	/// <summary>
	/// Awake tags an attack box as hand or foot when its centre object's name ends with one of
	/// these suffixes.
	/// </summary>
	private const string SUB_TYPE_SUFFIX_HAND = "Hnd";
	private const string SUB_TYPE_SUFFIX_FOOT = "Ft";

	// Debug Stuff
	public bool _renderAll = false;
	public bool _renderCollision = false;
	public bool _renderAttack = false;
	public bool _renderDefend = false;
	
	// Hit Boxes
	public List<HitBox> _boxCollision = new List<HitBox>();
	public List<HitBox> _boxAttack = new List<HitBox>();
	public List<HitBox> _boxDefend = new List<HitBox>();

	// Colours
	private readonly Color _colourCollision = new Color(1.0f, 0.92f, 0.016f, 0.5f);
	private readonly Color _colourAttack = new Color(1.0f, 0.0f, 0.0f, 0.5f);
	private readonly Color _colourDefend = new Color(0.0f, 1.0f, 0.0f, 0.5f);
	
	// Impulse Stuff
	private float _impulseBeforeCrumple = 10.0f;
	/// <summary>
	/// Units per second the impulse counter decays in Update; InitialiseData can replace this
	/// default.
	/// </summary>
	private float _impulseRecoverRate = 1.0f;
	private float _impulseIndividualImpulseMinForCrumple = 3.0f;
	
	/// <summary>
	/// Values given to StartAttacking; the public getters report damage and impulse only while
	/// _isAttacking is true.
	/// </summary>
	private int _damageType;
	private bool _isAttacking;
	private float _damageDealing;
	private float _impulseDealing;
	private int _pickUpDrop;

	/// <summary>
	/// Limits the grief reaction to once per build-up of impulse for player owners; Update clears
	/// it once the counter reaches zero.
	/// </summary>
	private bool _hasImpactedSinceImpulseRegistered = false;
	
	/// <summary>
	/// Impulse taken and not yet recovered; a crumple needs it to reach _impulseBeforeCrumple.
	/// </summary>
	private float _impulseCounter;
	/// <summary>
	/// Amount by which the counter passed the crumple threshold at the last crumple, or
	/// IMPULSE_DEATH for a death crumple.
	/// </summary>
	private float _impulseAtLastCrumple;
	private float _timeOfLastHitTaken;
	
	private Animator _ownerAnimator;
	private ActorFighter _ownerActor;
	
	private Referee _referee;
	
	// Known to be reset each frame
	private float _radiusCollisionOverall = 1.0f;
	/// <summary>
	/// Pending knockback displacement, added to by hits and used up a step at a time in
	/// ResolveCollisions.
	/// </summary>
	private Vector3 _knockbackToEvaluate = Vector3.zero;
	/// <summary>
	/// Push set from outside through _pCollisionVector; it is applied at most once and then zeroed.
	/// </summary>
	private Vector3 _collisionToEvaluate = Vector3.zero;
	private Vector3 _dirOfDamage = Vector3.zero;
	private Vector3 _dummyVector = Vector3.zero;
	
	// Properties
	public int _pOwnerActorId {get{return (_ownerActor == null ? -1 : _ownerActor._pIdActor);}}
	public int _pDamageType { get { return _damageType; } }
	public int _pNumPickUpDrop { get { return _pickUpDrop; } }
	public bool _pIsAttacking {get {return _isAttacking;}}
	public bool _pIsFighting {get{return (_ownerActor != null ? _ownerActor._pIsFighting : false);}}
	/// <summary>
	/// A zero vector means nothing is pending, so a push of exactly zero cannot be told apart from
	/// no push.
	/// </summary>
	public bool _pHasCollisionToEvaluate { get { return (_collisionToEvaluate != Vector3.zero); } }
	public bool _pHasWeaponMelee{ get { return (_ownerActor == null ? false : _ownerActor._pHasWeaponMelee); } }
	public float _pDamageDealing {get{return (_isAttacking ? _damageDealing : 0.0f);}}
	public float _pImpulseDealing {get{return (_isAttacking ? _impulseDealing : 0.0f);}}
	public float _pImpulseOfLastCrumple { get { return _impulseAtLastCrumple; } }
	public float _pTimeOfLastHitTaken { get { return _timeOfLastHitTaken; } }
	/// <summary>
	/// Measured from the last defended hit; before any hit it counts from time zero.
	/// </summary>
	public float _pTimeSinceDamageTaken { get { return Time.time - _timeOfLastHitTaken; } }
	public float _pRadiusCollisionOverall{get{return _radiusCollisionOverall;}}
	public Vector3 _pCollisionVector{set{_collisionToEvaluate = value;} get{return _collisionToEvaluate;}}
	public Vector3 _pDirOfDamage { get { return _dirOfDamage; } }
	public GameDefines.EFighters _pFighterType { get { return (_ownerActor == null ? GameDefines.EFighters.NUM_FIGHTERS : _ownerActor._pTypeFighter); } }
	public EAllegiance _pAllegiance { get { return _ownerActor != null ? _ownerActor._pAllegiance : EAllegiance.NEUTRAL; } }
	public GameDefines.EWeaponType _pWeaponType { get { return (_pHasWeaponMelee ? _ownerActor._pWeapon._pWeaponType : GameDefines.EWeaponType.NUM_WEAPONS); } }
	public ManagerSoundFighter _pManagerSound{ get {return _ownerActor == null ? null : _ownerActor._pSoundManager;} }
	
	/// <summary>
	/// Registering, attacking and resolving movement all need both the owner and the referee.
	/// </summary>
	private bool _pSystemsCheck { get { return (_ownerActor != null && _referee != null); } }
	/// <summary>
	/// Non-player owners always read false, so they can play the grief reaction on every qualifying
	/// hit; with no owner the raw flag is returned.
	/// </summary>
	private bool _pHasImpactedImpulseRegistered {get { if( _ownerActor == null ) return _hasImpactedSinceImpulseRegistered; return _ownerActor._pIsPlayer ? _hasImpactedSinceImpulseRegistered : false; } set { _hasImpactedSinceImpulseRegistered = value; } }

	// Called before Start()
	private void Awake () {
		// Get Components
		_ownerActor = GetComponent<ActorFighter>();
		
		// Without an ActorFighter nothing is stamped and the collision radius keeps its default of
		// 1.
		if(_ownerActor == null)
			return;
			
		int idOwner = _ownerActor._pIdActor;
			
		_referee = Referee._pInstance;
		
		// If no referee exists yet, the boxes stay unstamped and the radius keeps its default.
		if(_referee == null)
			return;
			
		
		// Set the owner Id in the hit boxes to this guy!
		if(_boxCollision != null) {
			for(int i = 0; i < _boxCollision.Count; i++) {
				if( _boxCollision[i] == null )
					continue;
					
				// A box's type comes from the list it sits in, whatever it was serialized with.
				_boxCollision[i]._pType = EHitBoxType.COLLISION;
				_boxCollision[i]._pOwnerId = idOwner;
			}
		}

		if(_boxAttack != null) {
			for(int i = 0; i < _boxAttack.Count; i++) {
				if( _boxAttack[i] == null )
					continue;

				_boxAttack[i]._pType = EHitBoxType.ATTACK;
				_boxAttack[i]._pOwnerId = idOwner;
				if( _boxAttack[i]._centre != null ) {
					// Foot is tested before hand; a name ending in neither suffix leaves the sub
					// type at its default value.
					if( _boxAttack[i]._centre.gameObject.name.EndsWith(SUB_TYPE_SUFFIX_FOOT) ) {
						_boxAttack[i]._pAttackSubType = EAttackBoxSubType.FOOT;
					} else if( _boxAttack[i]._centre.gameObject.name.EndsWith(SUB_TYPE_SUFFIX_HAND) ) {
						_boxAttack[i]._pAttackSubType = EAttackBoxSubType.HAND;
					}
				}
			}
		}

		if(_boxDefend != null) {
			for(int i = 0; i < _boxDefend.Count; i++) {
				if( _boxDefend[i] == null )
					continue;

				_boxDefend[i]._pType = EHitBoxType.DEFEND;
				_boxDefend[i]._pOwnerId = idOwner;
			}
		}
		
		// Uses the collision box positions as they stand at Awake.
		WorkOutOverallRadius ();
	}

	// Use this for initialization
	private void Start () {
		// The animator comes from the owner's controller; if it stays null, the flinch branch of
		// OnDefensiveBoxHit never runs.
		if(_ownerAnimator == null && _ownerActor != null && _ownerActor._pController != null)
			_ownerAnimator = _ownerActor._pController._pAnimator;
	}
	
	// Update is called once per frame
	private void Update () {
		
		// Movement is resolved before the impulse counter decays for this frame.
		ResolveCollisions();

		// E.g. counter 5 at rate 1 drains to zero in 5 seconds; only once it is zero is the grief
		// flag cleared.
		if( _impulseCounter > 0.0f )
			_impulseCounter = Mathf.Max(0.0f, _impulseCounter - _impulseRecoverRate * Time.deltaTime);
		else
			_pHasImpactedImpulseRegistered = false;

	}
	
	#region Class Specific Public Functions
	
	// Register with Referee
	public void RegisterWithReferee() {

		if(!_pSystemsCheck)
			return;
			
		_referee.RegisterFighter(this);
	}
	
	// De-Register with Referee
	public void DeRegisterWithReferee() {
		
		if(!_pSystemsCheck)
			return;
		
		// Attacking is stopped first so the owner is not left flagged as attacking after leaving
		// the referee.
		StopAttacking();
		
		_referee.DeRegisterFighter(this);
	}
	
	// Start Attacking
	public void StartAttacking(int damageType, float damage, float impulse, int pickUps) {
		
		// Does nothing unless the owner and referee are both present.
		if(!_pSystemsCheck)
			return;

		_isAttacking = true;
		_damageType = damageType;
		_damageDealing = damage;
		_impulseDealing = impulse;
		_pickUpDrop = pickUps;
		
		if(_ownerActor != null)
			_ownerActor._pIsAttacking = true;
	}
	
	// Stop Attacking
	public void StopAttacking() {
		
		_isAttacking = false;
		
		if(_ownerActor != null)
			_ownerActor._pIsAttacking = false;
	}

	// Called when I get swapped out
	public void OnSwapOut() {
		_impulseCounter = 0.0f;
	}
	
	// Called when an Attack Box is connected
	public void OnAttackBoxConnected(int actorIdVictim, Vector3 pos, Vector3 dir) {
		// Ends the attack at the first connection, so the damage and impulse getters return 0
		// after it; this happens even with no owner.
		_isAttacking = false;
		
		if(_ownerActor == null)
			return;
		
		_ownerActor.DealtDamage();
	}

	// Called when Defensive Box is connected
	public void OnDefensiveBoxHit(int actorIdAttacker, int damageType, float damage, float impulse, Vector3 pos, Vector3 dir) {
		// To reach here, the collision must be sound - so call it!
		if(_ownerActor == null)
			return;
			
		if(!_ownerActor._pIsAlive)
			return;
			
		if(!_ownerActor._pIsFighting)
			return;

		if(_ownerActor._pController != null) {
			// Vector3.Angle gives 0 to 180; a hit from the right-hand negative side is mirrored
			// into 180 to 360, e.g. 90 becomes 270.
			float angle = Vector3.Angle(_ownerActor._pForward, dir);
			if(Vector3.Dot(_ownerActor._pRight, dir) < 0.0f)
				angle = 360.0f - angle;
			_ownerActor._pController._pAngleOfDamage = angle;
		}
		
		_timeOfLastHitTaken = Time.time;

		// During a special move, damage points from the owner toward the world origin and impulse
		// is cut to a third, e.g. 9 becomes 3.
		if( GameDefines.GlobalDefines._pSpecialMoveActive ) {
			_dirOfDamage = _ownerActor._pPosition * -1.0f;
			_dirOfDamage.Normalize();
			impulse *= IMPULSE_MULTIPLIER_SPECIAL_MOVE;
		}
		else {
			_dirOfDamage = dir;
		}
		
		// A hit is deadly when the damage is at least the remaining health.
		bool isDeadly = (_ownerActor._pHealth <= damage);
		
		// Only reduce / increase the impulse counter if I'm gonna need it or I cant die
		_impulseCounter = isDeadly ? IMPULSE_MAX : Mathf.Min(_impulseCounter + impulse, IMPULSE_MAX);
		
		// Execute Hit FX
		if( damageType != (int)GameDefines.EHitType.IMPULSE_ONLY )
		{
			// The impact effect is chosen by the victim's allegiance and is skipped for
			// impulse-only hits.
			PoolFx._pInstance.FireInstance( (_pAllegiance == EAllegiance.PLAYER ? GameDefines.EFxType.IMPACT_BAD : GameDefines.EFxType.IMPACT_GOOD ), pos );
		}
		

		// A crumple is tried for impulse-only hits, deadly hits, or a counter at or over the
		// threshold.
		if(damageType == (int)GameDefines.EHitType.IMPULSE_ONLY || isDeadly || _impulseCounter >= _impulseBeforeCrumple) {
			
			if( !GameDefines.GlobalDefines._pSpecialMoveActive && damageType != (int)GameDefines.EHitType.IMPULSE_ONLY ) {
				PoolFx._pInstance.FireInstance( GameDefines.EFxType.TEXT_IMPACT , pos );
			}
			
			if(_ownerActor._pMovementSystem != null ) {
				// ACTUAL DEATH is an actual death - use impulse 5.0f for now
				if(isDeadly) {
					// When the death crumple plays, the method returns here, so no knockback is
					// queued and TakeDamage below is not called for this hit.
					if( _ownerActor._pMovementSystem.PlayMove(GameDefines.GlobalDefines.NAME_MOVE_CRUMPLE_DEATH_HASH, true, true ) ) {
						_impulseAtLastCrumple = IMPULSE_DEATH;
						_impulseCounter = 0.0f;
						return;
					}
				}
				else if( _ownerActor._pMovementSystem.PlayMove(GameDefines.GlobalDefines.NAME_MOVE_CRUMPLE_HASH, true, queueOtherwise: false ) ) {
					// E.g. threshold 10 and counter 12 record 2; if PlayMove refuses the move, the
					// counter is kept.
					_impulseAtLastCrumple = _impulseCounter - _impulseBeforeCrumple;
					_impulseCounter = 0.0f;
				}
			}
		}

		// If it is a small, but not valid amount for a crumple change the fighting sub type to be hit reaction
		else if( !_pHasImpactedImpulseRegistered && _impulseCounter >= _impulseBeforeCrumple * 0.4f ) {
			_pHasImpactedImpulseRegistered = true;

			// Grief Move (hit reaction)
			if( _ownerActor._pMovementSystem != null ) {
				_ownerActor._pMovementSystem.PlayMove(GameDefines.GlobalDefines.NAME_MOVE_GRIEF_HASH, true, queueOtherwise: true);
			}
		} else if( _ownerAnimator != null ) {
			// Hits below both reactions only set the animator's flinch flag.
			_ownerAnimator.SetBool(GameDefines.GlobalDefines.ANIM_PARAM_BOOL_FLINCH, true);
		}

		// 0.3 was arbitrarily selected as a good distance multipler - it's a nice skip
		_knockbackToEvaluate += (_dirOfDamage * (impulse * IMPULSE_TO_KNOCKBACK_DIST_MULTIPLIER));

		// The victim gets the negated damage direction.
		_ownerActor.TakeDamage (damage, pos, -_dirOfDamage, actorIdAttacker, false, damageType);
	}

	// Initialise data correct for the fightet type
	public void InitialiseData() {

		if(_ownerActor == null)
			return;
		
		// Each key is optional; a missing one keeps the current value.
		if(_ownerActor._pDataActor == null)
			return;
		
		// Impulse
		LitJson.JsonData dummyJson = _ownerActor._pDataActor.TryGet ("Impulse_BeforeCrumple");
		if(dummyJson != null)
			_impulseBeforeCrumple = (float)dummyJson;
		
		dummyJson = _ownerActor._pDataActor.TryGet ("Impulse_RateRecover");
		if(dummyJson != null)
			_impulseRecoverRate = (float)dummyJson;
		
		dummyJson = _ownerActor._pDataActor.TryGet ("Impulse_MinForCrumple");
		if(dummyJson != null)
			_impulseIndividualImpulseMinForCrumple = (float)dummyJson;
	}

	// Add extra attack boxes
	public void AddExtraAttackBoxes(ref List<HitBox> _boxes) {

		if(_boxes == null)
			return;

		for(int i = 0; i < _boxes.Count; i++) {

			if(_boxes[i] == null)
				continue;

			// Boxes with no centre and boxes already in the list are skipped; added boxes keep
			// whatever owner id and type they already carry.
			if(_boxes[i]._centre == null)
				continue;

			if(_boxAttack.Contains(_boxes[i]))
				continue;			

			_boxAttack.Add(_boxes[i]);
		}
	}

	// Removeextra attack boxes
	public void RemoveExtraAttackBoxes(ref List<HitBox> _boxes) {
		
		if(_boxes == null)
			return;
		
		for(int i = 0; i < _boxes.Count; i++) {
			
			if(_boxes[i] == null)
				continue;

			if(!_boxAttack.Contains(_boxes[i]))
				continue;			
			
			// Remove takes out the first matching entry.
			_boxAttack.Remove(_boxes[i]);
		}
	}

	#endregion
	
	#region Class Specific Private Functions
	
	private void ResolveCollisions() {
		
		if(!_pSystemsCheck)
			return;

		// We will always knock back
		_dummyVector = Vector3.zero;
		
		// E.g. 3 pending units at 12 units per second and 60 fps move 0.2 per frame, so they take
		// 15 frames.
		if(_knockbackToEvaluate != Vector3.zero) {
			
			// Work out the actual knock back and do it as close to the evaluated hit the as we dare
			float moveAmount = SPEED_KNOCKBACK * Time.deltaTime; // knockback is evaluated every frame incremental in time so can just use delta time
			float distToKnockback = _knockbackToEvaluate.magnitude;
			
			// The last step is clamped to what remains.
			if(distToKnockback < moveAmount)
				moveAmount = distToKnockback;

			_dummyVector = _knockbackToEvaluate.normalized * moveAmount;
			
			// After the clamp, equality means the pending knockback is used up; otherwise the step
			// is subtracted.
			if(distToKnockback == moveAmount )
				_knockbackToEvaluate = Vector3.zero;
			else
				_knockbackToEvaluate -= _dummyVector;

			// The actual step follows the current _dirOfDamage, so a later hit redirects any
			// knockback still pending.
			_dummyVector = _dirOfDamage * moveAmount;
		}
		
		// Now sort out the collisions
		if( _pHasCollisionToEvaluate  ) {
			
			bool _isJumping = false;
			
			if( _ownerActor._pMovementSystem != null ) {
				_isJumping = _ownerActor._pMovementSystem._pIsJumping;
			}
			
			// The push is ignored while swapping or jumping, but it is still cleared below.
			if( !_ownerActor._pIsSwapping && !_isJumping ) {
				_dummyVector += _pCollisionVector;
			}
			
			_pCollisionVector = Vector3.zero;
		}
		
		// All movement for the frame goes to the owner's position in a single write.
		if(_dummyVector != Vector3.zero) {
			_ownerActor._pPosition += _dummyVector;
			_dummyVector = Vector3.zero;
		}
	}
	
	// Work out the overall radius of this fighter for when I am colliding with stuff
	private void WorkOutOverallRadius() {
		
		if(_ownerActor == null)
			return;

		Vector3 dummyVector = Vector3.zero;
		float radiusBoxDist = 0.0f;

		// An empty collision list leaves the radius at 0.
		_radiusCollisionOverall = 0.0f;

		if(_boxCollision != null) {
			for(int i = 0; i < _boxCollision.Count; i++) {

				if( _boxCollision[i] == null )
					continue;

				// Get it's distance from the legs as y = 0.0f
				dummyVector = (_boxCollision[i]._centre.position - _ownerActor._pPosition);
				dummyVector.y = 0.0f;
				
				radiusBoxDist = _boxCollision[i]._radius + dummyVector.magnitude;
				if(radiusBoxDist > _radiusCollisionOverall)
					_radiusCollisionOverall = radiusBoxDist;
			}
		}
	}
	
	#endregion
	
	// Render
	private void OnDrawGizmos() {
		
		// Collision
		if(_renderAll || _renderCollision) {
			
			if(_boxCollision != null ) {
				// Each group is drawn when its own flag or _renderAll is set, and boxes with no
				// centre are skipped.
				Gizmos.color = _colourCollision;
				
				for(int i = 0; i < _boxCollision.Count; i++) {

					if( _boxCollision[i] == null )
						continue;

					if(_boxCollision[i]._centre == null)
						continue;
					
					Gizmos.DrawSphere(_boxCollision[i]._centre.position, _boxCollision[i]._radius);
				}
			}
		}
		
		// Attack
		if(_renderAll || _renderAttack) {
			if(_boxAttack != null) {
				Gizmos.color = _colourAttack;
				
				for(int i = 0; i < _boxAttack.Count; i++) {

					if( _boxAttack[i] == null )
						continue;

					if(_boxAttack[i]._centre == null)
						continue;
					
					Gizmos.DrawSphere(_boxAttack[i]._centre.position, _boxAttack[i]._radius);
				}
			}
		}
		
		// Defend
		if(_renderAll || _renderDefend) {
			if(_boxDefend != null) {
				Gizmos.color = _colourDefend;
				
				for(int i = 0; i < _boxDefend.Count; i++) {

					if( _boxDefend[i] == null )
						continue;

					if(_boxDefend[i]._centre == null)
						continue;
					
					Gizmos.DrawSphere(_boxDefend[i]._centre.position, _boxDefend[i]._radius);
				}
			}
		}
	}
}
