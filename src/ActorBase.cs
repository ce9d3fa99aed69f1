using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

// Root of every actor: its id, health and death, its use from a pool (Initialise / ReturnActor), and the data,
// movement system and brain that each actor class creates in Awake and that are driven from here every frame.
public class ActorBase : MonoBehaviour
{
	protected const string _cEmptyString = "";

	// raised when any actor takes damage: (id of the actor, amount, the actor's allegiance)
	public static Action<int, float, EAllegiance> _onTakeDamageAnyActor;

	private static int _nextIdActor = 0;
	private static List<ActorBase> _actors = new List<ActorBase>();

	public Transform _targetMarker;	// the point others aim at; the actor's own transform where the prefab sets none
	public bool _inUse;

	protected JsonData _dataActor;
	protected Vector3 _dummyVec1;
	protected Vector3 _dummyVec2;
	protected float _healthMaxBase;
	protected bool _isInCameraViewFull;
	protected bool _isInCameraViewPart;
	protected bool _renderDebugInfoActor;
	protected BrainActorBase _brain;
	protected MovementSystemBase _movementSystem;

	private int _idActor = -1;
	private bool _isAlive;
	private Vector3 _velocity;
	private Vector3 _posLast;

	#region properties
	public static List<ActorBase> _pListActors { get { return _actors; } }
	public BrainActorBase _pBrain { get { return _brain; } }
	public MovementSystemBase _pMovementSystem { get { return _movementSystem; } }
	public JsonData _pDataActor { get { return _dataActor; } }
	public int _pIdActor { get { return _idActor; } }
	public bool _pIsAlive { get { return _isAlive; } }
	public bool _pIsInUse { get { return _inUse; } }
	public bool _pIsPlayer { get; set; }
	public bool _pHasTargetValid { get { return _brain != null && _brain._pHasTargetValid; } }
	public float _pHealth { get; set; }
	public float _pHealthNormalised { get { return (_healthMaxBase > 0f) ? _pHealth / _healthMaxBase : 0f; } }
	public Vector3 _pForward { get { return transform.forward; } set { transform.forward = value; } }
	public Vector3 _pRight { get { return transform.right; } }
	public Vector3 _pVelocity { get { return _velocity; } }
	public Transform _pTargetMarker { get { return (_targetMarker != null) ? _targetMarker : transform; } }
	public Vector3 _pTargetPos { get { return _pTargetMarker.position; } }

	public virtual bool _pIsTargetable { get { return false; } }
	protected virtual bool _pShouldDestroyOnDeath { get { return true; } }	// else it goes back to its pool
	public virtual EAllegiance _pAllegiance { get { return (_brain != null) ? _brain._pAllegiance : EAllegiance.NEUTRAL; } }
	public virtual Vector3 _pPosition { get { return transform.position; } set { transform.position = value; } }
	#endregion

	public static bool FindActor(int idActor, ref ActorBase foundActor) {
		foundActor = null;
		for(int i = 0; i < _actors.Count; i++) {
			if(_actors[i]._idActor == idActor) {
				foundActor = _actors[i];
				return true;
			}
		}
		return false;
	}

	#region monobehaviour methods
	// the data comes first: the movement system and the brain the class creates read it
	protected virtual void Awake() {
		if(_idActor == -1) { _idActor = _nextIdActor++; }
		if(!_actors.Contains(this)) { _actors.Add(this); }
		_isAlive = true;

		LookUpDataForActorTypeClass();
		_pHealth = _healthMaxBase;
		CreateMovementSystemForActorTypeClass();
		CreateBrainForActorTypeClass();

		_posLast = transform.position;
	}
	protected virtual void Start() { }
	protected virtual void Update() {
		if(Time.deltaTime > 0f) { _velocity = (transform.position - _posLast) / Time.deltaTime; }
		_posLast = transform.position;

		UpdateInCameraView();
		if(_brain != null) { _brain.Update(); }
		if(_movementSystem != null) { _movementSystem.Update(); }
	}
	protected virtual void FixedUpdate() {
		if(_brain != null) { _brain.FixedUpdate(); }
		if(_movementSystem != null) { _movementSystem.FixedUpdate(); }
	}
	protected virtual void LateUpdate() {
		if(_brain != null) { _brain.LateUpdate(); }
	}
	protected virtual void OnDestroy() {
		_actors.Remove(this);
	}
	protected virtual void OnDrawGizmos() { }
	protected virtual void OnGUI() { }
	#endregion

	#region actor methods
	// readies the actor for a use (taken from its pool); classes whose type is set by the pool after Awake find
	// their data now
	public virtual void Initialise() {
		LookUpDataForActorTypeClass();
		_inUse = true;
		_isAlive = true;
		_pHealth = _healthMaxBase;
		if(_brain != null) { _brain.Initialise(); }
	}

	// out of play until it is used again; classes with a pool hand it to the pool instead
	public virtual void ReturnActor() {
		_inUse = false;
		if(_brain != null) { _brain.RemoveBehaviour(EBType.NUM_BTYPE); }
		if(_movementSystem != null) { _movementSystem.ShutDown(); }
		gameObject.SetActive(false);
	}

	public virtual void OnDeath(bool quiet = false) {
		_isAlive = false;
		if(_pShouldDestroyOnDeath) { Destroy(gameObject); }
		else { ReturnActor(); }
	}

	// quiet damage has no consequence beyond the health (no event)
	public virtual void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId = -1, bool quiet = false, int damageType = 0) {
		if(!_isAlive) { return; }

		_pHealth = Mathf.Max(_pHealth - amount, 0f);
		if(!quiet && _onTakeDamageAnyActor != null) { _onTakeDamageAnyActor(_idActor, amount, _pAllegiance); }

		if(_pHealth <= 0f) { OnDeath(quiet); }
	}

	protected virtual void UpdateInCameraView() { }	// each actor class judges its own view
	protected virtual void LookUpDataForActorTypeClass() { }
	protected virtual void CreateBrainForActorTypeClass() { }
	protected virtual void CreateMovementSystemForActorTypeClass() { }

	public virtual void Teleport(Vector3 position, Vector3 direction) {
		transform.position = position;
		_pForward = direction;
	}
	public virtual void StopAllMovement() { }
	public virtual void IssueMoveOrder(ref Vector3 position, float speedNorm = 1f) { }
	#endregion
}
