/*
 * Abstract root behaviour. Each frame it copies the brain's current behaviour id for every
 * behaviour type into an array, then calls the subclass's move, attack and misc hooks in that
 * order. Subclasses change the brain's behaviours through SwitchToBehaviour and PopBehaviour. Both
 * refresh the array afterwards, so hooks that run later in the same frame read the new ids.
 */
using UnityEngine;

public abstract class BehaveRootBase : BehaveBase {

	protected float	_timerBehaviour;
	/// <summary>
	/// One slot per EBType, indexed by the enum value. InitialiseData sets every slot to zero.
	/// </summary>
	protected int[]	_currentBehaviours = new int[(int)EBType.NUM_BTYPE];

	#region setup/helper functions
	protected int _pCurrentMove					{ get { return _currentBehaviours[(int)EBType.MOVE]; } }
	protected int _pCurrentAttack				{ get { return _currentBehaviours[(int)EBType.ATTACK]; } }
	protected int _pCurrentMisc					{ get { return _currentBehaviours[(int)EBType.MISC]; } }

	private bool _debugLogs = false;
	private BehaveBase _dummyBehaviour;
	

	public BehaveRootBase() {
		_timerBehaviour		= 0f;
	}

	public override void InitialiseData() {
		for(int i = 0; i < (int)EBType.NUM_BTYPE; ++i) {
			_currentBehaviours[i] = 0;
		}
	}

	protected abstract void UpdateMoveBehaviour();
	protected abstract void UpdateAttackBehaviour();
	protected abstract void UpdateMiscBehaviour();
	#endregion

	protected override void OnUpdate () {
		_timerBehaviour += Time.deltaTime;

		UpdateCurrentBehaviours();
		
		UpdateMoveBehaviour();
		UpdateAttackBehaviour();
		UpdateMiscBehaviour();
	}

	private void UpdateCurrentBehaviours() {
		if(_pOwnerBrain == null) {
			return;
		}

		for(int i = 0; i < (int)EBType.NUM_BTYPE; ++i) {
			_currentBehaviours[i] = _pOwnerBrain.GetCurrentBehaviourIdFromType((EBType)i);
		}
	}
	
	/// <summary>
	/// Returns the behaviour the brain pushed. Returns null when the type is out of range, the id
	/// lies outside 0 to 22, or there is no brain.
	/// </summary>
	protected BehaveBase SwitchToBehaviour(EBType type, int behaviour, bool replace) {
		if((int)type >= (int)EBType.NUM_BTYPE) {
			return null;
		}

		if(behaviour < 0) {
			return null;
		}

		if(behaviour >= 23) {
			return null;
		}

		if(_pOwnerBrain == null) {
			return null;
		}
		
		if(_debugLogs ) {
			Debug.Log(_pOwnerActor._pIdActor + " - adding behaviour " + behaviour + " to " + type);
		}
		_dummyBehaviour = _pOwnerBrain.PushBehaviour(behaviour, type, replace);

		UpdateCurrentBehaviours();
		
		return _dummyBehaviour;				
	}

	protected void PopBehaviour(EBType type) {
		if((int)type >= (int)EBType.NUM_BTYPE) {
			return;
		}

		if(_pOwnerBrain == null) {
			return;
		}

		if(_debugLogs) {
			Debug.Log(_pOwnerActor._pIdActor + " - popping behaviour type: " + type);
		}

		// Refreshing first makes sure the id popped is the one the brain is currently running for
		// that type.
		UpdateCurrentBehaviours();
		_pOwnerBrain.PopBehaviour(_currentBehaviours[(int)type], EBType.NUM_BTYPE);
		UpdateCurrentBehaviours();
	}
	#region debug functions
	public override void OnDrawGizmos() {
		
	}
	
	public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style) {
		for(int i = 0; i < (int)EBType.NUM_BTYPE; ++i) {
			string layerText;
			// Ids below 12 are labelled with EBehaviourCore names and the rest with
			// EBehaviourProject names.
			if(_currentBehaviours[i] < 12) {
				layerText = ((EBehaviourCore)_currentBehaviours[i]).ToString();
			} else {
				layerText = ((EBehaviourProject)_currentBehaviours[i]).ToString();
			}
			GUI.Box(	new Rect((int)textPos.x, (int)textPos.y, width, 25f),
				        ((EBType)i).ToString() + " - " + layerText,
				        style);
			textPos.y += 25f;
		}
	}
	#endregion
}
