using UnityEngine;
using System.Collections.Generic;// used for List<> type

using LitJson;// used to read a text file into game format

/// <summary>
/// Base for project actors. Every instance adds itself to a shared static list in Awake and removes
/// itself in OnDestroy, so pooled actors stay listed while they exist.
/// </summary>
public class ActorBaseProject : ActorBase {
	protected string _prefabName;
	protected JsonData _dummyData;
	
	protected PoolableObject _poolableObject;
	
	private GameDefines.EActorSpawnable _actorType;
	private static List<ActorBaseProject> _actorsProject = new List<ActorBaseProject>();
	
	
	private int _spawnPoint = 9898989;	//the spawn point this actor was initialised at
	
	public static List<ActorBaseProject> _pListActorsProject { get{return _actorsProject;} }
	public string _pPrefabName {get{return _prefabName;} }
	
	public virtual bool _pHasAttacksRanged { get { return false; } }
	
	public override bool _pIsTargetable { get {return true;} } //most can be targeted for attack
	protected override bool _pShouldDestroyOnDeath { get {return false;} } //most get returned to the pool
	
	public GameDefines.EActorSpawnable _pActorType { get{return _actorType;} set{_actorType=value;} }

	//////*** STATIC PROJECT METHODS ***/////
	public static bool FindActorProject(int idActor, ref ActorBaseProject foundActor) {
		foundActor = null;
		if(_pListActorsProject == null) {return false;}
		if(_pListActorsProject.Count == 0) {return false;}
		for(int i=0; i<_pListActorsProject.Count; i++) { // cycle over all actors
			if(_pListActorsProject[i] == null) {continue;}
			if(_pListActorsProject[i]._pIdActor == idActor) {
				foundActor = _pListActorsProject[i];
				return true;
			}
		}
		return false;
	}
	

	/////*** PROJECT MONOBEHAVIOUR METHODS ***/////
	public override void ReturnActor() {
		base.ReturnActor();
	}
	
	protected  override void Awake() {
		base.Awake();
		
		// The Contains check keeps one entry per actor, so a lookup never meets the same actor
		// twice.
		if(!_actorsProject.Contains(this)) { _actorsProject.Add(this); }
	}
	protected override void Start() {
		_prefabName = gameObject.name;
		// Strips the clone suffix constant from the object name so _prefabName holds the name
		// without it.
		if(_prefabName.Contains(GameDefines.GlobalDefines._cUnityPrefabSuffix_Clone)) {
			_prefabName = _prefabName.Replace(GameDefines.GlobalDefines._cUnityPrefabSuffix_Clone, GameDefines.GlobalDefines._cEmptyString);
		}
	
		base.Start();
	}
	protected override void Update() {
		base.Update();
		
		// Publishes the player's id and pose to globals that other code reads, such as DataGather
		// in the fighter behaviour. It runs after base.Update so the values match this frame.
		if(_pIsPlayer) { // this should only EVER update for players
			GameDefines.GlobalDefines._pPlayerIdActor = _pIdActor;
			GameDefines.GlobalDefines._pPlayerPos = _pPosition;
			GameDefines.GlobalDefines._pPlayerFrwrd = _pForward;
			GameDefines.GlobalDefines._pPlayerRight = _pRight;
		}
	}

	/////*** PROJECT ACTOR METHODS ***/////
	public override void Initialise() {
		//ensure that parent components reinitialise first
		base.Initialise();
	}
	public void Despawn() {
		OnDeath(true);// quiet because this actor was despawned so no stat / kill consequence
	}
	
	public override void OnDeath(bool quiet = false) {
		base.OnDeath(quiet);
	}
	
	protected override void OnDestroy() {
		_actorsProject.Remove(this);
		base.OnDestroy();
	}
	
	protected override void UpdateInCameraView() {
		// Both flags are forced true, so these actors never count as out of camera view.
		_isInCameraViewFull		= true;// outside limit is the validity bounds test for actors
		_isInCameraViewPart	= true;
	}

	public override void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId=-1, bool quiet=false, int damageType=0) {
		base.TakeDamage(amount, pos, normal, damagerActorId, quiet, damageType);
	}
}
