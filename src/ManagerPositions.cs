/*
 * Holds team start and swap point transforms for a fight and exposes their positions, with fixed
 * fallbacks when unassigned. Start registers the singleton, applies editor-only fighter overrides
 * to ManagerFight, then calls LoadOutFight. OnDestroy calls ShutDownFight. Each frame, Update
 * moves each swap point under its team's actual position transform, which is given from outside
 * through write-only setters.
 */
using UnityEngine;

public class ManagerPositions : MonoBehaviour {
	
	private const float DEBUG_SPHERE_RADIUS = 0.2f;
	
	// Debug Stuff
	public bool _renderPositions = false;
	
	// Private Attributes
	[SerializeField] private Transform _playerTeamPosStart;
	[SerializeField] private Transform _playerTeamPosSwap;	
	[SerializeField] private Transform _enemyTeamPosStart;
	[SerializeField] private Transform _enemyTeamPosSwap;
	private Transform _playerTeamPosActual;
	private Transform _enemyTeamPosActual;
	
	
	// Overrides for testing
	public GameDefines.EFighters _player1Override = GameDefines.EFighters.NUM_FIGHTERS;
	public GameDefines.EFighters _player2Override = GameDefines.EFighters.NUM_FIGHTERS;
	public GameDefines.EFighters _player3Override = GameDefines.EFighters.NUM_FIGHTERS;
	public GameDefines.EFighters _enemy1Override = GameDefines.EFighters.NUM_FIGHTERS;
	public GameDefines.EFighters _enemy2Override = GameDefines.EFighters.NUM_FIGHTERS;
	public GameDefines.EFighters _enemy3Override = GameDefines.EFighters.NUM_FIGHTERS;
	
	// Private Temp Stuff
	private Vector3 _dummyVec = Vector3.zero;
	
	// Public Attributes
	private static ManagerPositions _instance = null;
	public static ManagerPositions _pInstance { set{_instance = value;} get{return _instance;} }
	
	/// <summary>
	/// A null value turns off swap-point tracking and the gizmo line for that team.
	/// </summary>
	public Transform _pTeamPosActualPlayer { set{_playerTeamPosActual = value;}}
	public Transform _pTeamPosActualEnemy { set{_enemyTeamPosActual = value;}}
	
	/// <summary>
	/// Missing start points fall back to (-1,0,0) for the player and (1,0,0) for the enemy, so the
	/// default facing is along the x axis.
	/// </summary>
	public Vector3 _pTeamPosStartPlayer { get {return (_playerTeamPosStart != null ? _playerTeamPosStart.position : -Vector3.right);} }
	/// <summary>
	/// If both start points coincide, normalizing gives a zero vector.
	/// </summary>
	public Vector3 _pTeamDirStartPlayer { get {return (_pTeamPosStartEnemy - _pTeamPosStartPlayer).normalized;} }
	public Vector3 _pTeamPosStartEnemy { get {return (_enemyTeamPosStart != null ? _enemyTeamPosStart.position : Vector3.right);} }
	public Vector3 _pTeamDirStartEnemy { get {return (_pTeamPosStartPlayer - _pTeamPosStartEnemy).normalized;} }
	
	public Vector3 _pTeamPosSwapPlayer { get {return (_playerTeamPosSwap != null ? _playerTeamPosSwap.position : -Vector3.right);} }
	public Vector3 _pTeamPosSwapEnemy { get {return (_enemyTeamPosSwap != null ? _enemyTeamPosSwap.position : Vector3.right);} }
	
	// Use this for initialization
	private void Start () {
		_pInstance = this;

		// The overrides apply only when running in the editor.
		if(Application.isEditor) {
		
			if(_player1Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamPlayer1 = _player1Override;
			
			if(_player2Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamPlayer2 = _player2Override;
			
			if(_player3Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamPlayer3 = _player3Override;
			
			if(_enemy1Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamEnemy1 = _enemy1Override;
			
			if(_enemy2Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamEnemy2 = _enemy2Override;
			
			if(_enemy3Override != GameDefines.EFighters.NUM_FIGHTERS)
				ManagerFight._pInstance._pTeamEnemy3 = _enemy3Override;
		
		}
		
		// Called after the overrides so the chosen fighters are loaded.
		ManagerFight._pInstance.LoadOutFight();
	}
	
	// Called on destroy
	private void OnDestroy() {
		ManagerFight._pInstance.ShutDownFight();
		_pInstance = null;
	}

	// Called every frame
	private void Update () {
		// Stop the swapping from messing around the vertical positions or swap indication points
		if(_playerTeamPosActual != null && _playerTeamPosSwap != null) {
			// Only x and z follow the actual position; the swap point keeps its own height, e.g.
			// actual (3,0,2) with swap height 1 gives (3,1,2).
			_dummyVec = _playerTeamPosActual.position;
			_dummyVec.y = _playerTeamPosSwap.position.y;
			_playerTeamPosSwap.position = _dummyVec;
		}
		
		if(_enemyTeamPosActual != null && _enemyTeamPosSwap != null) {
			_dummyVec = _enemyTeamPosActual.position;
			_dummyVec.y = _enemyTeamPosSwap.position.y;
			_enemyTeamPosSwap.position = _dummyVec;
		}	
	}
	
	#region Render and Debug

	// Render
	private void OnDrawGizmos() {
		// Player points are drawn green and enemy points red; the actual position and its line
		// show only when a swap point exists.
		if(_renderPositions) {
			
			// Player
			Gizmos.color = Color.green;
			if(_playerTeamPosStart != null) {
				Gizmos.DrawSphere(_playerTeamPosStart.position, DEBUG_SPHERE_RADIUS);
			}
			if(_playerTeamPosSwap != null) {
				Gizmos.DrawSphere(_playerTeamPosSwap.position, DEBUG_SPHERE_RADIUS);
				
				if(_playerTeamPosActual != null) {
					Gizmos.DrawSphere(_playerTeamPosActual.position, DEBUG_SPHERE_RADIUS);
					Gizmos.DrawLine(_playerTeamPosActual.position, _playerTeamPosSwap.position);
				}
			}
			
			// Enemy
			Gizmos.color = Color.red;
			if(_enemyTeamPosStart != null) {
				Gizmos.DrawSphere(_enemyTeamPosStart.position, DEBUG_SPHERE_RADIUS);
			}
			if(_enemyTeamPosSwap != null) {
				Gizmos.DrawSphere(_enemyTeamPosSwap.position, DEBUG_SPHERE_RADIUS);
				
				if(_enemyTeamPosActual != null) {
					Gizmos.DrawSphere(_enemyTeamPosActual.position, DEBUG_SPHERE_RADIUS);
					Gizmos.DrawLine(_enemyTeamPosActual.position, _enemyTeamPosSwap.position);
				}
			}
		}
	}
	
	#endregion
}
