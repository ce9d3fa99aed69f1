using UnityEngine;
using LitJson;

// A behaviour on one layer of a brain (BrainActorBase). The brain creates it, starts it (InitialiseData) when it is
// pushed, updates it while it is on top of its layer, pauses it while another is pushed over it and shuts it down when
// it is popped or removed.
public abstract class BehaveBase
{
	protected JsonData _dummyData;
	protected Vector3 _ourPosCurrent;	// the owner's position this update
	protected Vector3 _ourPosLast;		// and at the update before

	private BrainActorBase _ownerBrain;
	private bool _isPaused;

	protected ActorBase _pOwnerActor { get { return (_ownerBrain != null) ? _ownerBrain._pOwnerActor : null; } }
	protected BrainActorBase _pOwnerBrain { get { return _ownerBrain; } }
	protected bool _pHasOwner { get { return _pOwnerActor != null; } }
	protected bool _pShouldUpdate { get { return _pHasOwner && !_isPaused; } }

	public virtual int _pBehaviourType { get { return 0; } }

	// the behaviour is done: it takes itself off its brain
	protected void Finish() {
		if(_ownerBrain != null) { _ownerBrain.PopBehaviour(_pBehaviourType, EBType.NUM_BTYPE); }
	}

	public virtual void InitialiseData() { }
	protected virtual void OnUpdate() { }
	protected virtual void OnFixedUpdate() { }
	protected virtual void OnLateUpdate() { }
	protected virtual void OnPause() { }
	protected virtual void OnUnPause() { }
	protected virtual void OnShutdown() { }
	public virtual void OnDrawGizmos() { }
	public virtual void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) { }

	#region called by the owner brain
	internal void StartUp(BrainActorBase ownerBrain) {
		_ownerBrain = ownerBrain;
		_isPaused = false;
		if(_pHasOwner) { _ourPosCurrent = _ourPosLast = _pOwnerActor._pPosition; }
		InitialiseData();
	}
	internal void Update() {
		_ourPosLast = _ourPosCurrent;
		if(_pHasOwner) { _ourPosCurrent = _pOwnerActor._pPosition; }
		OnUpdate();
	}
	internal void FixedUpdate() { OnFixedUpdate(); }
	internal void LateUpdate() { OnLateUpdate(); }
	internal void Pause() {
		_isPaused = true;
		OnPause();
	}
	internal void UnPause() {
		_isPaused = false;
		OnUnPause();
	}
	// after this it has no owner, so handlers it left subscribed do nothing
	internal void Shutdown() {
		OnShutdown();
		_ownerBrain = null;
	}
	#endregion
}
