using System.Collections.Generic;
using UnityEngine;
using LitJson;
using KnowledgeSystem;

// The thinking of an actor: a stack of behaviours on each layer (EBType; NUM_BTYPE means every layer) of which the
// top one runs, the knowledge of the actors around it and the target picked from it, and the move orders it gives.
// The owner actor calls Initialise on each of its Initialise and Update / FixedUpdate / LateUpdate every frame.
public class BrainActorBase
{
	private const float ARRIVAL_RANGE_DEFAULT = 0.2f;

	protected JsonData _brainData;
	protected int[] _defaultBehaviours = new int[(int)EBType.NUM_BTYPE];
	protected KnowledgeSystemBase _knowledgeSystem;
	protected ActorBase _ownerActor;

	private List<BehaveBase>[] _behaviours = new List<BehaveBase>[(int)EBType.NUM_BTYPE];	// top of a layer is last
	private bool _hasLookedUpData;
	private bool _hasTarget;
	private Knowledge _target;
	private TargetInfo _targetInfo;
	private Vector3 _destination;
	private float _speedNormalised;

	public BrainActorBase(ActorBase actorOwner) {
		_ownerActor = actorOwner;
		for(int i = 0; i < _behaviours.Length; ++i) {
			_behaviours[i] = new List<BehaveBase>();
		}
		_pArrivalRange = ARRIVAL_RANGE_DEFAULT;
	}

	#region properties
	public ActorBase _pOwnerActor { get { return _ownerActor; } }
	public JsonData _pDataBrain { get { return _brainData; } }
	public float _pArrivalRange { get; set; }
	public EAllegiance _pAllegiance { get; set; }
	public TargetInfo _pTargetInfo { get { return _targetInfo; } }
	public bool _pHasTargetValid { get { return _hasTarget; } }
	public bool _pIsAtCurrentDestination {	// a brain that has stopped has no destination to be at
		get { return _ownerActor != null && _speedNormalised > 0f && (_ownerActor._pPosition - _destination).sqrMagnitude <= _pArrivalRange * _pArrivalRange; }
	}
	public virtual float _pSpeedNormalised { get { return _speedNormalised; } }
	#endregion

	#region called by the owner actor
	// The data is looked up on the first call, in this order: the project values from the actor's data, then the
	// default behaviours (which move _brainData to the "Behaviour" node), then the knowledge from that node, as the
	// behaviours read theirs. Every call starts the brain again from its default behaviours.
	public void Initialise() {
		if(!_hasLookedUpData) {
			_hasLookedUpData = true;
			LookUpDataProject();
			LookUpDefaultBehaviours();
			CreateAndInitialiseKnowledge();
		}
		_hasTarget = false;
		_speedNormalised = 0f;
		if(_ownerActor != null) { _destination = _ownerActor._pPosition; }
		RevertToDefaultBehaviours();
	}

	public void Update() {
		UpdateTarget();
		for(int i = 0; i < _behaviours.Length; ++i) {
			BehaveBase behaviour = GetCurrentBehaviourFromType((EBType)i);
			if(behaviour != null) { behaviour.Update(); }
		}
	}
	public void FixedUpdate() {
		for(int i = 0; i < _behaviours.Length; ++i) {
			BehaveBase behaviour = GetCurrentBehaviourFromType((EBType)i);
			if(behaviour != null) { behaviour.FixedUpdate(); }
		}
	}
	public void LateUpdate() {
		for(int i = 0; i < _behaviours.Length; ++i) {
			BehaveBase behaviour = GetCurrentBehaviourFromType((EBType)i);
			if(behaviour != null) { behaviour.LateUpdate(); }
		}
	}
	#endregion

	#region behaviour stack
	// puts the behaviour on top of its layer, over the current one (paused) or in its place (shut down)
	public BehaveBase PushBehaviour(int behaviour, EBType type, bool replace) {
		if(type >= EBType.NUM_BTYPE) { return null; }

		BehaveBase newBehaviour = null;
		CreateBehaviour(behaviour, ref newBehaviour);
		if(newBehaviour == null) { return null; }

		List<BehaveBase> layer = _behaviours[(int)type];
		BehaveBase current = GetCurrentBehaviourFromType(type);
		if(current != null) {
			if(replace) {
				layer.RemoveAt(layer.Count - 1);
				current.Shutdown();
			}
			else {
				current.Pause();
			}
		}
		layer.Add(newBehaviour);
		newBehaviour.StartUp(this);
		return newBehaviour;
	}

	// takes the behaviour off where it is on top of the layer(s); the one below carries on
	public void PopBehaviour(int behaviour, EBType type) {
		for(int i = FirstLayer(type); i < EndLayer(type); ++i) {
			BehaveBase current = GetCurrentBehaviourFromType((EBType)i);
			if(current == null || current._pBehaviourType != behaviour) { continue; }

			_behaviours[i].RemoveAt(_behaviours[i].Count - 1);
			current.Shutdown();
			current = GetCurrentBehaviourFromType((EBType)i);
			if(current != null) { current.UnPause(); }
		}
	}

	public int GetCurrentBehaviourIdFromType(EBType type) {
		BehaveBase current = GetCurrentBehaviourFromType(type);
		return (current != null) ? current._pBehaviourType : 0;
	}

	public BehaveBase GetCurrentBehaviourFromType(EBType type) {
		if(type >= EBType.NUM_BTYPE || _behaviours[(int)type].Count == 0) { return null; }
		return _behaviours[(int)type][_behaviours[(int)type].Count - 1];
	}

	// empties the layer(s)
	public void RemoveBehaviour(EBType type) {
		for(int i = FirstLayer(type); i < EndLayer(type); ++i) {
			List<BehaveBase> layer = _behaviours[i];
			while(layer.Count > 0) {
				BehaveBase behaviour = layer[layer.Count - 1];
				layer.RemoveAt(layer.Count - 1);
				behaviour.Shutdown();
			}
		}
	}

	public void RevertToDefaultBehaviours(EBType type = EBType.NUM_BTYPE) {
		RemoveBehaviour(type);
		for(int i = FirstLayer(type); i < EndLayer(type); ++i) {
			if(_defaultBehaviours[i] != 0) { PushBehaviour(_defaultBehaviours[i], (EBType)i, false); }
		}
	}

	private static int FirstLayer(EBType type) { return (type == EBType.NUM_BTYPE) ? 0 : (int)type; }
	private static int EndLayer(EBType type) { return (type == EBType.NUM_BTYPE) ? (int)EBType.NUM_BTYPE : (int)type + 1; }
	#endregion

	#region movement
	// the actor moves towards the position; the brain remembers it as the current destination
	public void IssueMoveOrder(Vector3 position, float speedNorm = 1f) {
		_destination = position;
		_speedNormalised = speedNorm;
		if(_ownerActor != null) { _ownerActor.IssueMoveOrder(ref position, speedNorm); }
	}

	// stops where it is; stopping immediately also has the actor drop all its movement at once
	public void StopAllMovement(bool stopImmediately = false) {
		if(_ownerActor == null) { return; }
		IssueMoveOrder(_ownerActor._pPosition, 0f);
		if(stopImmediately) { _ownerActor.StopAllMovement(); }
	}
	#endregion

	#region overridable by the project
	public virtual int GetBehaviourEnumFromNameString(string name) { return 0; }
	public virtual void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour) { newBehaviour = null; }

	protected virtual void CreateAndInitialiseKnowledge() {
		if(_knowledgeSystem == null) {
			_knowledgeSystem = new KnowledgeSystemBase();
			_knowledgeSystem.Initialise(_ownerActor, this, _brainData);
		}
	}
	protected virtual void LookUpDefaultBehaviours() { }
	protected virtual void UpdateDefaultLookDirection() { }	// each update without a target
	public virtual void LookUpDataProject() { }
	#endregion

	// the target is the best scored knowledge; the directions and distances are from our target point to its
	private void UpdateTarget() {
		_hasTarget = _ownerActor != null && _knowledgeSystem != null && _knowledgeSystem.FindTarget(ref _target);
		if(!_hasTarget) {
			UpdateDefaultLookDirection();
			return;
		}
		Vector3 toTarget = _target._pos - _ownerActor._pTargetPos;
		_targetInfo._distToTarget = toTarget.magnitude;
		_targetInfo._dirToTarget = toTarget.normalized;
		toTarget.y = 0f;
		_targetInfo._distToTargetFlat = toTarget.magnitude;
		_targetInfo._dirToTargetFlat = toTarget.normalized;
	}
}
