/*
 * Runs a special-move cutscene as a state machine driven from Update while the global special-move
 * flag is set. LoadOutFight must run first: it pools one hidden jumper per fighter type and
 * pre-makes special attacks. StartSpecialMove sets the flag and enters SMS_INITIALISE, which picks
 * the alive fighters of the team and the opposing victim, then places springs, jumpers and
 * attacks. Later states swap cameras, drop and animate the jumpers, play each special attack in
 * turn, move the camera back, and then shut down. Any failed check goes through SMS_ERROR to
 * SMS_SHUTDOWN, which returns pooled objects, restores the game camera and clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;

// -----------------------------------
// Manager to control the MEGA SUPER Special Move
/// permits game to control the actual "logic"
/// of the special move.
/// States for the special move are as follows
/// Initialise - setup requirements for special move
/// Swap off (or on) fighters
/// Swap off camera control and on the special move camera control
/// Start
/// Init Jumpers
/// drop jumpers to correct position (away later also)
/// Look-At jumpers
/// set camera to look at jumpers
/// start jumping anim
/// Look-At victim - camera
/// trigger hit effects
/// seamless transition back to game
/// fade up
/// return objects to pool if needs be
/// swap cameras off (or on) if needed
// -----------------------------------

public class ManagerSpecialMove : MonoBehaviour
{
	// Type definitions
	// ---

	private enum EState
	{
		/// <summary>
		/// Entered by StartSpecialMove and again at the end of shutdown; Update ignores it until
		/// the flag is set again.
		/// </summary>
		SMS_INITIALISE,

		SMS_SWAP_OUT_FIGHTER,

		SMS_SWAP_CAMERAS,

		SMS_DROP_FIGHERS,

		SMS_PLAY_ANIM,

		SMS_MOVE_CAMERA_TO_VICTIM,

		SMS_TRIGGER_EFFECTS,

		SMS_MOVE_CAMERA_TO_GAME_CAM,

		/// <summary>
		/// Update never runs this state: entering it logs the previous state and switches straight
		/// to SMS_SHUTDOWN.
		/// </summary>
		SMS_ERROR,

		SMS_SHUTDOWN,

		NUM_STATES
	};

	// Constants
	// ---

	// Readonly / Const

	private readonly Vector3 POS_UNUSED_JUMPER = new Vector3(-30f, -30f, -30f);

	private const float DEBUG_SPHERE_RADIUS = 0.2f;

	/// <summary>
	/// Rows are indexed by jumper count minus one and columns by slot, giving offsets along
	/// transform.right: one jumper sits at 0, two at +1.5 and -1.5, and three at +3, 0 and -3.
	/// </summary>
	private readonly float[ , ] _lookUpTableFighterOffset = 
	{	{ 0f, 0f, 0f }, 
		{ DIST_BETWEEN_JUMPER / 2f, -(DIST_BETWEEN_JUMPER / 2f), 0f },
		{ DIST_BETWEEN_JUMPER, 0f, -DIST_BETWEEN_JUMPER }
	};

	private const float DIST_BETWEEN_JUMPER = 3f;

	/// <summary>
	/// Springs sit this far (1.5) along transform.forward from their jumper's sideways slot.
	/// </summary>
	private const float DIST_SPRING_OFFSET = (DIST_BETWEEN_JUMPER /2 );

	private const float TIME_TO_WAIT_FOR_FIGHTER_SWAP_OUT = 1f;

	/// <summary>
	/// Seconds of freeze frame after all jump animations finish; the fade starts once the timer
	/// passes 1.25.
	/// </summary>
	private const float TIME_TO_WAIT_FOR_FREEZE_FRAME = 1.75f;

	private const float TIME_TO_WAIT_FOR_CAM_SHOT = 0.75f;

	/// <summary>
	/// Jumpers start 10 units above this transform and fall at 18 units per second, so they land
	/// after about 0.56 s.
	/// </summary>
	private const float HEIGHT_JUMPER_START = 10f;

	/// <summary>
	/// Units per second for both camera moves; it also decides when the return to the game camera
	/// finishes.
	/// </summary>
	private const float SPEED_CAMERA_MOVE = 17.5f;

	/// <summary>
	/// The far offset is 4 units and the close-range offset below is 2.5 units, measured from the
	/// game camera toward _posCamFarMove.
	/// </summary>
	private const float OFFSET_CAMERA_LARGE = 2f * 2f;

	private const float OFFSET_CAMERA_SMALL = 1.25f * 2f;

	// Consts - debug
	private const string DEBUG_PREFIX = "<color=#bb1155><b>SPECIAL MOVE - </b></color>";

	private const string SFX_SPECIAL_START = "SPECIAL_Start";

	// Serialised Fields
	// ---

	// Public
	public CameraControllerSpecialMove _camera;

	/// <summary>
	/// Moved each frame during SMS_PLAY_ANIM to the average look-at point of the active jumpers, so
	/// the camera can pan to it.
	/// </summary>
	public Transform _lookAtPosJumping;

	/// <summary>
	/// Pose the special-move camera takes when it is switched on, and again when it is switched off
	/// at shutdown.
	/// </summary>
	public Transform _posCamStart;

	public Transform _posCamCloseMove;

	public Transform _posCamFarMove;

	/// <summary>
	/// There must be at least as many entries as alive jumpers, or PositionSprings fails and the
	/// move errors out.
	/// </summary>
	public List<GameObject> _springs;

	// Members
	// ---

	private int _numJumpers;

	/// <summary>
	/// Makes sure the exit request to ManagerFight is sent only once per SMS_SWAP_OUT_FIGHTER.
	/// </summary>
	private bool _swapRequested;

	/// <summary>
	/// False on the first SMS_PLAY_ANIM frame, when the jump animations are started; from then on
	/// the frames check for completion.
	/// </summary>
	private bool _animRequested;

	/// <summary>
	/// Reset to zero by every SwitchToState; the timed states compare it against their wait
	/// constants.
	/// </summary>
	private float _timeInState;

	private float _timerFreezeFrame;

	/// <summary>
	/// Scratch vector shared by the update and helper methods; each one overwrites it before use.
	/// </summary>
	private Vector3 _dummyVector = Vector3.zero;

	private Vector3 _cameraStartPos = Vector3.zero;

	private EState _state;

	private EState _statePrev;

	private EAllegiance _allegiance = EAllegiance.NEUTRAL;

	private Jumper _dummyJumper;

	private ActorFighter _fighterVictim;

	/// <summary>
	/// Jumpers taken out of _jumpers for the current move; ReturnAllObjects puts them back and
	/// clears the list.
	/// </summary>
	private List<Jumper> _jumpersActive;

	private List<GameDefines.EFighters> _fighterTypes;

	private ActorSpecialAttack _dummyAttack;

	/// <summary>
	/// Special attacks are played one at a time from index 0, and each one is removed once it
	/// reports finished.
	/// </summary>
	private List<ActorSpecialAttack> _specialAttacks;

	/// <summary>
	/// Pool of hidden jumpers keyed by fighter type, filled by LoadOutFight.
	/// </summary>
	private Dictionary<GameDefines.EFighters, List<Jumper>> _jumpers;

	// ---

	// Singleton access
	// ---

	private static ManagerSpecialMove _instance = null;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still refers to the instance being
	/// destroyed.
	/// </summary>
	public static ManagerSpecialMove _pInstance {
		get { return _instance; }
		set { _instance = value; }
	}

	// returns true IF special move is for player team
	private bool _pPlayerTeam {
		 get { return _allegiance == EAllegiance.PLAYER; }
	}

	// Awake
	private void Awake ()
	{
		_pInstance = this;
	}

	// Update
	private void Update ()
	{

		// Nothing runs, not even SMS_INITIALISE, until StartSpecialMove sets this flag.
		if ( !GameDefines.GlobalDefines._pSpecialMoveActive )
		{	
			return;
		}
		
		// Refreshes the victim every frame, so later states follow whichever opposing fighter is
		// active now.
		GetVictim();

		_timeInState += Time.deltaTime;
		switch ( _state )
		{
			case EState.SMS_INITIALISE:
			{
				UpdateInitialise();
			}
			break;
			
			case EState.SMS_SWAP_OUT_FIGHTER:
			{
				UpdateSwapOutFighter();
			}
			break;
			
			case EState.SMS_SWAP_CAMERAS:
			{
				UpdateSwapCamera();
			}
			break;

			case EState.SMS_DROP_FIGHERS:
			{
				UpdateDropFighters();
			}
			break;

			case EState.SMS_PLAY_ANIM:
			{
				UpdatePlayAnim();
			}
			break;
			
			case EState.SMS_MOVE_CAMERA_TO_VICTIM:
			{
				UpdateMoveCameraToVictim();
			}
			break;

			case EState.SMS_TRIGGER_EFFECTS:
			{
				UpdateTriggerEffects();
			}
			break;

			case EState.SMS_SHUTDOWN:
			{
				UpdateShutDown();
			}
			break;

			case EState.SMS_MOVE_CAMERA_TO_GAME_CAM:
			{
				UpdateMoveCameraToGameCam();
			}
			break;
		}
	}

	// On de-activate
	private void OnDestroy ()
	{
		// A newer instance may already have replaced the singleton; only clear it if it still
		// points here.
		if ( GameObject.ReferenceEquals( _pInstance, this ) )
		{
			_pInstance = null;
		}
		
		if ( _jumpers != null )
		{
			_jumpers.Clear();
		}
	}
	
	//
	public void LoadOutFight()
	{

		// Jumpers
	
		_jumpers = new Dictionary<GameDefines.EFighters, 
		                          List<Jumper>>( 6 );

		_fighterTypes = new List<GameDefines.EFighters>( 6 );

		_jumpersActive = new List<Jumper>( 3 );

		_specialAttacks = new List<ActorSpecialAttack>( 3 );

		// Every fighter type is listed here (NEUTRAL allegiance), so jumpers and attacks are ready
		// for either team.
		ManagerFight._pInstance.PopulateListOfFighters( ref _fighterTypes, EAllegiance.NEUTRAL );

		for ( int i = 0; i < _fighterTypes.Count; i++ )
		{
			// Jumper

			UnityEngine.Object jumper = 
				Resources.Load( GameDefines.GlobalDefines._fighters[ ( int )_fighterTypes[ i ] ]._prefabJumper );
			
			// Types with no loadable jumper prefab are skipped; PositionJumpers later ignores
			// types missing from the dictionary.
			if ( jumper == null )
			{
				continue;
			}
			
			GameObject jumperObject = Instantiate( jumper ) as GameObject;
			
			if ( jumperObject == null )
			{
				continue;
			}
			
			_dummyJumper = jumperObject.GetComponent< Jumper >();
			
			// An instance without a Jumper component is destroyed and not pooled.
			if ( _dummyJumper == null )
			{
				Destroy( jumperObject );
			}
			else
			{
				_dummyJumper._pTypeFighter = _fighterTypes[ i ];
				
				_dummyJumper.transform.parent = transform;
				// Pooled jumpers are parked at POS_UNUSED_JUMPER and deactivated until a move
				// needs them.
				_dummyJumper.transform.position = POS_UNUSED_JUMPER;				
				_dummyJumper.gameObject.SetActive( false );

				// Set into the dictionary

				if ( !_jumpers.ContainsKey( _fighterTypes[ i ] ) )
				{
					_jumpers.Add( _fighterTypes[ i ], 
					             new List<Jumper>( 3 ) );
				}
				
				// A fighter type listed twice gets two pooled jumpers under the same key.
				_jumpers[ _fighterTypes[ i ] ].Add( _dummyJumper );
				_dummyJumper = null;
			}
		}

		if ( _springs != null )
		{
			for ( int i = 0; i < _springs.Count; i++ )
			{
				if ( _springs[ i ] == null )
				{
					continue;
				}
				
				// Springs are hidden the same way as the jumpers until PositionSprings shows them.
				_springs[ i ].transform.position = POS_UNUSED_JUMPER;				
				_springs[ i ].SetActive( false );
			}
		}

		for ( int i = 0; i < _fighterTypes.Count; i++ )
		{		
			// One special attack per listed type is pre-made in the pool, so
			// PositionSpecialAttacks can fetch it during the move.
			PoolSpecialAttack._pInstance.PreMakeInstance( GameDefines.GlobalDefines._fighters[ ( int )_fighterTypes[ i ] ]._specialAttackType, 1 );
		}
	}
	
	// Public methods

	// Start special move
	public void StartSpecialMove( EAllegiance allegiance )
	{
		_allegiance = allegiance;

		if ( allegiance == EAllegiance.PLAYER )
		{
			// Only moves made by the player team add to this count.
			GameDefines.GlobalDefines._megaSuperJumpCount += 1;
		}

		// Delayed inputs must be cleared at this point for all special moves
		InputHandlerFighter.WipeAllInputs();

		// Setting the flag lets Update run the state machine from the next frame on.
		GameDefines.GlobalDefines._pSpecialMoveActive = true;

		SwitchToState( EState.SMS_INITIALISE );
	}

	// Private Methods
	
	// Switch to state
	private void SwitchToState( EState state )
	{
		// Exit actions for the state being left; leaving SMS_PLAY_ANIM drops the pan toward the
		// jumpers.
		switch ( _state )
		{
			case EState.SMS_INITIALISE:
			{

			}
			break;

			case EState.SMS_PLAY_ANIM:
			{
				if ( _camera != null )
				{
					// remove the pan when jumping
					_camera.SetLookAtTransform( null );
				}
			}
			break;

			default:
			{
				// Do nothing

			}
			break;
		}
		
		_statePrev = _state;
		_state = state;
		
		// Each entry action below runs once, right after the state change.
		_timeInState = 0f;
		switch ( _state )
		{
			case EState.SMS_INITIALISE:
			{

			}
			break;
			
			case EState.SMS_SWAP_OUT_FIGHTER:
			{
				_swapRequested = false;
			}
			break;
			
			case EState.SMS_PLAY_ANIM:
			{
				// The freeze-frame timer and the animation request are reset every time the
				// jumping state starts.
				_timerFreezeFrame = 0f;
				_animRequested = false;

				if ( _lookAtPosJumping != null )
				{
					UpdateLookAtPosJumping();

					if ( _camera != null )
					{
						// set the camera to pan to the jumpers
						_camera.SetLookAtTransform( _lookAtPosJumping, true );
					}
				}

				// play the sound effect at the jump off time
				if ( SFXTriggerManager.Instance != null) 
				{
					SFXTriggerManager.Instance.Fire(SFX_SPECIAL_START, null);	
				}
			}
			break;
			
			case EState.SMS_MOVE_CAMERA_TO_VICTIM:
			{
				if ( _camera != null && _fighterVictim != null )
				{
					// set the camera to pan to the victim
					_camera.SetLookAtTransform( _fighterVictim._pTargetMarker );
				}
			}
			break;

			case EState.SMS_TRIGGER_EFFECTS:
			{			
				if ( _camera != null )
				{
					// Stores the camera pose on entry; UpdateTriggerEffects replaces it with the
					// game camera position when one exists.
					_cameraStartPos = _camera.transform.position;
				}
			}
			break;

			case EState.SMS_ERROR:
			{
				Debug.LogError( DEBUG_PREFIX + "ERROR, finishing move early, coming from state: " + _statePrev.ToString() );
				// The shutdown switch runs here and now, so _statePrev becomes SMS_ERROR and the
				// return skips any further entry code.
				SwitchToState( EState.SMS_SHUTDOWN );
				return;
			}
		}
	}
	
	// Update initialise
	private void UpdateInitialise()
	{
		// Stays in this state while LoadOutFight has not run.
		if ( _fighterTypes == null )
		{
			return;
		}

		// Fail if no fighters
		ManagerFight._pInstance.PopulateListOfAliveFighters( ref _fighterTypes, _allegiance );
		
		// The list now holds only alive fighters of the moving team, so one jumper is used per
		// alive fighter.
		_numJumpers = _fighterTypes.Count;
		
		if ( _numJumpers <= 0 )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}

		// The victim is the active fighter of the other side: PLAYER's opponent is COMPUTER, and
		// any other allegiance targets PLAYER.
		GetVictim();

		if ( _fighterVictim == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}

		// Position springs
		if ( !PositionSprings() )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}

		// Position jumpers
		if ( !PositionJumpers() )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		
		// Position special attacks
		if ( !PositionSpecialAttacks() )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}		
		
		//
		SwitchToState( EState.SMS_SWAP_OUT_FIGHTER );
	}
	
	// Update swap out fighter
	private void UpdateSwapOutFighter()
	{
		if ( _swapRequested == false )
		{
			// Asks ManagerFight once for the fighter to leave, then waits 1 s before the camera
			// swap.
			ManagerFight._pInstance.RegisterExitForSpecialMoveRequest( _allegiance );
			_swapRequested = true;
		}
		
		if ( _timeInState >= TIME_TO_WAIT_FOR_FIGHTER_SWAP_OUT )
		{
			SwitchToState( EState.SMS_SWAP_CAMERAS );
		}
	}
	
	// Update Check to swap camera
	private void UpdateSwapCamera()
	{
		if ( _camera == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		// The normal game camera is turned off if present; otherwise the debug camera, if any, is
		// disabled.
		if(GameDefines.GlobalDefines._pActiveCamera != null) {
			GameDefines.GlobalDefines._pActiveCamera.TurnOnOrOff(false);
		} else if(GameDefines.GlobalDefines._pActiveCameraDebug != null) {
			GameDefines.GlobalDefines._pActiveCameraDebug.enabled = false;
		}
		
		if ( _posCamStart != null )
		{
			_camera.gameObject.transform.position = _posCamStart.position;
			_camera.gameObject.transform.forward = _posCamStart.forward;
		}
		
		_camera.TurnOnOrOff( true );
		
		SwitchToState( EState.SMS_DROP_FIGHERS );
	}
	
	// Update drop fighters
	private void UpdateDropFighters()
	{
		if ( _jumpersActive == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		
		// Jumpers land at this transform's height.
		float yLand = transform.position.y;
		bool landed = true;
		
		for ( int i = 0; i < _jumpersActive.Count; i++ )
		{
			if ( _jumpersActive[ i ] == null )
			{
				continue;
			}
			
			_dummyVector = _jumpersActive[ i ].transform.position;
			_dummyVector.y = Mathf.MoveTowards( _dummyVector.y, yLand, 18f * Time.deltaTime );
			_jumpersActive[ i ].transform.position = _dummyVector;
			
			// The drop ends only when every non-null jumper is within 0.01 of the landing height.
			if ( GameDefines.GlobalDefines.IsApproximately( _dummyVector.y, yLand, 0.01f ) == false )
			{
				landed = false;
			}
		}
		
		if ( landed )
		{
			SwitchToState( EState.SMS_PLAY_ANIM );
		}
	}
	
	// Update play anim
	private void UpdatePlayAnim()
	{
		if ( _jumpersActive == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}

		UpdateLookAtPosJumping();
		
		// On the first frame this starts false and the anims are started; afterwards it starts
		// true and is cleared by any jumper still animating.
		bool animComplete = _animRequested;
		
		for ( int i = 0; i < _jumpersActive.Count; i++ )
		{
			if ( _jumpersActive[ i ] == null )
			{
				continue;
			}
			
			if ( _animRequested == false )
			{
				_jumpersActive[ i ].PlayJumpAnim();
			}
			else
			{
				if ( _jumpersActive[ i ].IsAnimComplete() == false )
				{
					animComplete = false;
				}
			}
		}
		
		_animRequested = true;
		
		if ( animComplete )
		{
			// The timer is checked before it is added to, so the fade starts on the first
			// completed frame after 1.25 s.
			if ( _timerFreezeFrame > 1.25f && _camera._pFading == false )
			{
				_camera.DoFade( 0f, 1f );		
			}
			
			_timerFreezeFrame += Time.deltaTime;
			
			// At 1.75 s the screen is faded with black, the background is hidden and the jumpers
			// are reset before the camera moves to the victim.
			if ( _timerFreezeFrame >= TIME_TO_WAIT_FOR_FREEZE_FRAME )
			{
				_camera.SetCameraFadeColor( Color.black );
				_camera.DoFade( 1f, 0f );
				
				_camera.HideBackground();
				
				for ( int i = 0; i < _jumpersActive.Count; i++ )
				{
					if ( _jumpersActive[ i ] == null )
					{
						continue;
					}
					
					_jumpersActive[ i ].Reset();
				}
				
				SwitchToState( EState.SMS_MOVE_CAMERA_TO_VICTIM );
			}
		}
	}
	
	// Update move camera to victim
	private void UpdateMoveCameraToVictim()
	{
		if ( _posCamCloseMove == null || 
		     _fighterVictim == null ||
		     _camera == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		
		// For 0.75 s the special camera copies the game camera pose, or the debug camera pose,
		// while panning to the victim's marker.
		if ( GameDefines.GlobalDefines._pActiveCamera == null ||
		     GameDefines.GlobalDefines._pActiveCamera._camera == null )
		{
			if ( GameDefines.GlobalDefines._pActiveCameraDebug == null )
			{				
				SwitchToState( EState.SMS_ERROR );
				return;
			}
			
			_camera.transform.position = GameDefines.GlobalDefines._pActiveCameraDebug.transform.position;
			_camera.transform.forward = GameDefines.GlobalDefines._pActiveCameraDebug.transform.forward;
		}
		else
		{
			_camera.transform.position = GameDefines.GlobalDefines._pActiveCamera._pCameraPos;
			_camera.transform.forward = GameDefines.GlobalDefines._pActiveCamera._pCameraForward;		
		}
		
		if ( _timeInState >= TIME_TO_WAIT_FOR_CAM_SHOT )
		{
			SwitchToState( EState.SMS_TRIGGER_EFFECTS );
		}
	}
	
	// Update trigger effects
	private void UpdateTriggerEffects()
	{
		if ( _specialAttacks == null || 
		     _camera == null || 
		     _posCamCloseMove == null ||
		     _posCamFarMove == null ||
		     _fighterVictim == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		
		// An empty attack list goes straight to the camera return with no attack played.
		if ( _specialAttacks.Count <= 0 )
		{
			SwitchToState( EState.SMS_MOVE_CAMERA_TO_GAME_CAM );
			return;
		}
		
		if ( _specialAttacks[ 0 ] == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}
		
		if ( GameDefines.GlobalDefines._pActiveCamera == null )
		{
			if ( GameDefines.GlobalDefines._pActiveCameraDebug != null )
			{
				_cameraStartPos = GameDefines.GlobalDefines._pActiveCameraDebug.transform.position;
			}
		}
		else
		{
			_cameraStartPos = GameDefines.GlobalDefines._pActiveCamera._pCameraPos;
		}
		
		// Attacks that look at the origin move the camera onto _posCamFarMove; otherwise it moves
		// 2.5 (close range) or 4 units from the game camera toward that marker.
		if ( _specialAttacks[ 0 ]._lookAtOrigin )
		{
			_dummyVector = _posCamFarMove.position;
		}
		else
		{
			if ( _specialAttacks [ 0 ]._closeRange )
			{
				_dummyVector = _cameraStartPos + ( _posCamFarMove.position - _cameraStartPos ).normalized * OFFSET_CAMERA_SMALL;
			}
			else
			{
				_dummyVector = _cameraStartPos + ( _posCamFarMove.position - _cameraStartPos ).normalized * OFFSET_CAMERA_LARGE;
			}
		}
		
		if ( _camera.transform.position != _dummyVector )
		{
			_camera.transform.position = Vector3.MoveTowards( _camera.transform.position, _dummyVector, SPEED_CAMERA_MOVE * Time.deltaTime );
		}
		
		// A finished attack goes back to the pool and the next attack moves up to index 0 on the
		// next frame.
		if ( _specialAttacks[ 0 ]._pIsFinished  )
		{
			_specialAttacks[ 0 ].ReturnActor();
			_specialAttacks.RemoveAt( 0 );
		}
		else
		{
			if ( _camera != null && _fighterVictim != null )
			{
				// set the camera to pan to the victim
				_camera.SetLookAtTransform( _fighterVictim._pTargetMarker );
			}
			
			if ( _specialAttacks[ 0 ]._pIsPlaying == false )
			{
				// Start the special attack
				if ( _fighterVictim == null )
				{
					SwitchToState( EState.SMS_SHUTDOWN );
					return;
				}
				
				// The attack starts at the victim's position, dropped to the map's minimum height
				// when map data exists.
				_dummyVector = _fighterVictim.transform.position;

				if ( _fighterVictim._pMapData != null )
				{
					_dummyVector.y = _fighterVictim._pMapData._yMin;
				}
				
				_specialAttacks[ 0 ].StartAttack( _dummyVector );
			}
		}
	}

	// Update move camera to game cam
	private void UpdateMoveCameraToGameCam()
	{
		if ( _camera == null )
		{
			SwitchToState( EState.SMS_ERROR );
			return;
		}

		Vector3 forward = Vector3.forward;
		
		// The target is the game camera pose, else the debug camera pose; the camera also turns
		// toward its forward at 0.8 rad per second.
		if ( GameDefines.GlobalDefines._pActiveCamera != null )
		{
			_dummyVector = GameDefines.GlobalDefines._pActiveCamera._pCameraPos;
			forward = GameDefines.GlobalDefines._pActiveCamera._pCameraForward;
		}
		else if ( GameDefines.GlobalDefines._pActiveCameraDebug != null )
		{
			_dummyVector = GameDefines.GlobalDefines._pActiveCameraDebug.transform.position;
			forward = GameDefines.GlobalDefines._pActiveCameraDebug.transform.forward;
		}
		
		if ( _camera.transform.position != _dummyVector )
		{
			_camera.transform.position = Vector3.MoveTowards( _camera.transform.position, _dummyVector, SPEED_CAMERA_MOVE * Time.deltaTime );
			_camera.transform.forward = Vector3.RotateTowards( _camera.transform.forward, forward, 0.8f * Time.deltaTime, 0f );
		}
		
		// MoveTowards lands exactly on the target once it is within one step, so this equality
		// ends the move.
		if ( _camera.transform.position == _dummyVector )
		{
			SwitchToState( EState.SMS_SHUTDOWN );
		}
	}
	
	// Update shut down
	private void UpdateShutDown()
	{
		// Objects are returned first, then inputs are wiped and the flag is cleared, so the next
		// Update frame no longer runs the state machine.
		ReturnAllObjects();
		
		// Make sure no delayed inputs wasted the combo exception for the next game's first signature move!
		InputHandlerFighter.WipeAllInputs();
		
		GameDefines.GlobalDefines._pSpecialMoveActive = false;
		
		// Remove the camera pan
		if ( _camera != null )
		{
			_camera.SetLookAtTransform( null, true );

			_camera.TurnOnOrOff( false );
			
			if ( _posCamStart != null )
			{
				_camera.gameObject.transform.position = _posCamStart.position;
				_camera.gameObject.transform.forward = _posCamStart.forward;
			}
		}
		
		if ( GameDefines.GlobalDefines._pActiveCamera != null )
		{
			GameDefines.GlobalDefines._pActiveCamera.TurnOnOrOff( true );
		}
		else if ( GameDefines.GlobalDefines._pActiveCameraDebug != null )
		{
			GameDefines.GlobalDefines._pActiveCameraDebug.enabled = true;
		}
		
		// clear the meter
		ManagerFight._pInstance.ResetSuperValueForTeam(_allegiance);
		
		// NOW thats all
		ManagerFight._pInstance.RegisterReEnterFromSpecialMoveRequest();
		
		// Going back to SMS_INITIALISE leaves the machine ready; it stays idle until
		// StartSpecialMove sets the flag again.
		SwitchToState( EState.SMS_INITIALISE );
	}

	// Helpers

	// Update look at pos jumping
	private void UpdateLookAtPosJumping()
	{
		if ( _lookAtPosJumping == null )
		{
			return;
		}
		
		if ( _numJumpers == 0 )
		{
			return;
		}
		
		if ( _jumpersActive == null )
		{
			return;
		}
		
		// Averages the jumpers' look-at points: two jumpers at (1,0,0) and (-1,0,0) give the
		// origin.
		_dummyVector = Vector3.zero;
		
		for ( int i = 0; i < _jumpersActive.Count; i++ )
		{
			if ( _jumpersActive[ i ] == null )
			{
				continue;
			}
			
			_dummyVector += _jumpersActive[ i ]._pLookAtPos;
		}
		
		_dummyVector /= _jumpersActive.Count;
		
		_lookAtPosJumping.position = _dummyVector;
	}

	// Position springs
	private bool PositionSprings()
	{
		if ( _numJumpers == 0 )
		{
			return false;
		}
		
		if ( _springs == null )
		{
			return false;
		}
		
		if ( _springs.Count < _numJumpers )
		{
			return false;
		}
		
		// Uses the lookup-table row for the jumper count; i2 moves on only when a spring is
		// placed, so null springs use no slot.
		int arrayIndex = _numJumpers - 1;
		int i2 = 0;
		for ( int i = 0; i < _numJumpers; i++ )
		{
			_dummyVector = transform.position;
			_dummyVector += transform.right * _lookUpTableFighterOffset[ arrayIndex, i2 ];
			_dummyVector += transform.forward * DIST_SPRING_OFFSET;
			
			if ( _springs[ i ] == null )
			{
				continue;
			}
			
			_springs[ i ].transform.position = _dummyVector;		
			_springs[ i ].SetActive( true );
			
			i2 += 1;
		}
		
		return true;
	}
	
	// Position jumpers
	private bool PositionJumpers()
	{
		if ( _numJumpers == 0 )
		{
			return false;
		}
		
		if ( _jumpersActive == null )
		{
			return false;
		}
		
		// Add jumpers now
		for ( int i = 0; i < _fighterTypes.Count; i++ )
		{
			if ( _jumpers.ContainsKey( _fighterTypes[ i ] ) )
			{
				if ( _jumpers[ _fighterTypes[ i ] ].Count <= 0 )
				{
					return false;
				}
				
				// Takes the first pooled jumper of each alive type and removes it from the pool; a
				// type whose pool is empty fails the move.
				_jumpersActive.Add( _jumpers[ _fighterTypes[ i ] ][ 0 ] );
				
				_jumpers[ _fighterTypes[ i ] ].RemoveAt( 0 );
			}
		}
		
		if ( _jumpersActive.Count <= 0 )
		{
			return false;
		}

		// The table row comes from _numJumpers, while the column comes from each jumper's index in
		// _jumpersActive.
		int arrayIndex = _numJumpers - 1;
		
		for ( int i = 0; i < _jumpersActive.Count; i++ )
		{
			if ( _jumpersActive[ i ] == null )
			{
				continue;
			}
			
			_dummyVector = transform.position;
			_dummyVector += transform.right * _lookUpTableFighterOffset[ arrayIndex, i ];
			_dummyVector += transform.up * HEIGHT_JUMPER_START;
			
			_jumpersActive[ i ].gameObject.transform.position = _dummyVector;			
			_jumpersActive[ i ].gameObject.SetActive( true );
		}
		
		return true;
	}
	
	// Position special attacks
	private bool PositionSpecialAttacks()
	{
		if ( _numJumpers == 0 )
		{
			return false;
		}
		
		if ( _jumpersActive == null )
		{
			return false;
		}
		
		if ( _jumpersActive.Count <= 0 )
		{
			return false;
		}
		
		if ( _fighterVictim == null )
		{
			return false;
		}
		
		for ( int i = 0; i < _jumpersActive.Count; i++ )
		{
			if ( _jumpersActive[ i ] == null )
			{
				continue;
			}

			// Special case, fighters from leon on have no special attack
			if ( _jumpersActive[ i ]._pTypeFighter >= GameDefines.EFighters.NUM_FIGHTERS )
			{
				continue;
			}
			
			// Fetches a pooled attack for the jumper's fighter type; the jumper is skipped if the
			// pool gives none.
			PoolSpecialAttack._pInstance.GetInstance( GameDefines.GlobalDefines._fighters[ ( int )_jumpersActive[ i ]._pTypeFighter ]._specialAttackType, out _dummyAttack );
			
			if ( _dummyAttack == null )
			{
				continue;
			}
			
			_dummyAttack.SetUpForUse( _fighterVictim.transform, _allegiance );
			
			_specialAttacks.Add( _dummyAttack );
			
			_dummyAttack = null;
		}
		
		return true;
	}

	// Get Victim
	private void GetVictim()
	{
		ManagerFight._pInstance.GetFighterCurrentlyActive(
			( ( _allegiance == EAllegiance.PLAYER ) ? EAllegiance.COMPUTER : EAllegiance.PLAYER ), 
		    out _fighterVictim );
	}
	
	// Return all objects to pool place
	private void ReturnAllObjects()
	{
		_fighterVictim = null;
		
		// Remove the camera pan
		if ( _camera != null )
		{
			_camera.SetLookAtTransform( null );
		}
		
		if ( _springs != null )
		{
			for ( int i = 0; i < _springs.Count; i++ )
			{
				if ( _springs[ i ] == null )
				{
					continue;
				}
				
				_springs[ i ].transform.position = POS_UNUSED_JUMPER;
				_springs[ i ].SetActive( false );
			}
		}
		
		// Return jumpers
		if ( _jumpersActive != null )
		{
			for ( int i = 0; i < _jumpersActive.Count; i++ )
			{
				if ( _jumpersActive[ i ] == null )
				{
					continue;
				}
				
				_jumpersActive[ i ].Reset();
				_jumpersActive[ i ].transform.position = POS_UNUSED_JUMPER;
				_jumpersActive[ i ].gameObject.SetActive( false );
				
				// The jumper goes back into its type's pool only if that type still has a
				// dictionary entry.
				if ( _jumpers.ContainsKey( _jumpersActive[ i ]._pTypeFighter ) )
				{
					_jumpers[ _jumpersActive[ i ]._pTypeFighter ].Add( _jumpersActive[ i ] );
				}
			}
			
			_jumpersActive.Clear();
		}
		
		// Return special attacks
		if ( _specialAttacks != null )
		{
			for ( int i = 0; i < _specialAttacks.Count; i++ )
			{
				if ( _specialAttacks[ i ] == null )
				{
					continue;
				}
				
				// Attacks still in the list, such as those left after an early shutdown, are
				// returned to the pool too.
				_specialAttacks[ i ].ReturnActor();
			}
			
			_specialAttacks.Clear();
		}
	}
}
