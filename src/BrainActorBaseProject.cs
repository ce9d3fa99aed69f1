/*
 * Project-level brain that accepts only actors of ActorBaseProject or a subclass, takes its brain
 * data from that actor and creates a project knowledge system. Behaviour name lookup and behaviour
 * creation are left to the base brain. The default behaviour for each type is read from the data's
 * Behaviour then Default node.
 */
using UnityEngine;
using LitJson;
using KnowledgeSystem;

public class BrainActorBaseProject : BrainActorBase {
	public const string JSNNODE_BEHAVIOUR	= "Behaviour";

	public const string JSNNODE_DEFAULT		= "Default";
	public const string JSNNODE_ROOT		= "Root";
	public const string JSNNODE_MOVE		= "Move";
	public const string JSNNODE_ATTACK		= "Attack";
	public const string JSNNODE_MISC		= "Misc";


	protected ActorBaseProject _ownerActorProject;

	public ActorBaseProject _pOwnerActorProject { get { return _ownerActorProject; } }

	public BrainActorBaseProject(ActorBase actorOwner) : base(actorOwner) {

		if(actorOwner == null) {
			return;
		}

		// For an actor of the wrong type, an error is logged and _ownerActorProject stays null, so
		// CreateAndInitialiseKnowledge falls back to the base version.
		if( (actorOwner.GetType() != typeof(ActorBaseProject)) && !actorOwner.GetType().IsSubclassOf(typeof(ActorBaseProject))) {
			Debug.LogError("BrainActorBaseProject::Const - trying to create a project brain with a non-projectclass actor!! Class:" + actorOwner.GetType().Name);
			return;
		}

		_ownerActorProject = (ActorBaseProject)actorOwner;
		_brainData = _ownerActorProject._pDataActor;
	}

	/// <summary>
	/// The switch has only a default case, so every name, like every id in CreateBehaviour, is
	/// handled by the base brain.
	/// </summary>
	public override int GetBehaviourEnumFromNameString(string name) {
		switch(name) {
		default:																				break;
		}

		return base.GetBehaviourEnumFromNameString(name);
	}

	public override void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour) {
		switch(behaviour) {
		default:
			base.CreateBehaviour (behaviour, ref newBehaviour);			break;				
		}
	}

	protected override void CreateAndInitialiseKnowledge() {
		if(_pOwnerActorProject == null) {
			base.CreateAndInitialiseKnowledge();
			return;
		}

		// Created only once. Later calls keep the existing knowledge system.
		if(_knowledgeSystem == null) {	
			_knowledgeSystem = new KnowledgeSystemBaseProject();
			_knowledgeSystem.Initialise(_ownerActor, this, _brainData);
		}
	}

	protected override void LookUpDefaultBehaviours() {
		
		if(_pOwnerActor == null) {
			return;
		}		

		base.LookUpDefaultBehaviours();
		
		if(_brainData == null) {
			return;
		}
		
		// Replaces _brainData with its Behaviour sub-node, so code that reads _brainData after
		// this sees only that node.
		_brainData = _brainData.TryGet(JSNNODE_BEHAVIOUR);
		if(_brainData == null) {
			return;
		}

		JsonData dummyData = _brainData.TryGet(JSNNODE_DEFAULT);
		if(dummyData != null) {
			// A missing key leaves 0 for that type. A present key is resolved through
			// GetBehaviourEnumFromNameString.
			_defaultBehaviours[(int)EBType.ROOT]	= (dummyData.TryGet(JSNNODE_ROOT) != null) ?		GetBehaviourEnumFromNameString((string)dummyData[JSNNODE_ROOT])	: 0;
			_defaultBehaviours[(int)EBType.MOVE]	= (dummyData.TryGet(JSNNODE_MOVE) != null) ?		GetBehaviourEnumFromNameString((string)dummyData[JSNNODE_MOVE])	: 0;
			_defaultBehaviours[(int)EBType.ATTACK]	= (dummyData.TryGet(JSNNODE_ATTACK) != null) ?		GetBehaviourEnumFromNameString((string)dummyData[JSNNODE_ATTACK])	: 0;
			_defaultBehaviours[(int)EBType.MISC]	= (dummyData.TryGet(JSNNODE_MISC) != null) ?		GetBehaviourEnumFromNameString((string)dummyData[JSNNODE_MISC])	: 0;
		}
	}

	/// <summary>
	/// Empty override, so this brain does nothing to update a default look direction.
	/// </summary>
	protected override void UpdateDefaultLookDirection() {

	}

}
