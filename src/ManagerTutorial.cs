/*
 * Runs a seven-stage tutorial as a state machine, and only while GlobalDefines._pTutorialActive is
 * set. SwitchToState sets up each stage: it adds inputs to an allowed list that grows from stage
 * to stage, adds inputs to a waiting list, and tells the HUD the stage number. Stages 1, 4, 5 and
 * 7 advance in Update once RegisterInput has emptied the waiting list. Stages 2, 3 and 6 advance
 * in LateUpdate when ManagerAiEvents reports the player's double jump, combo or pickup. Shutdown
 * records a tracking metric, clears the active flag and goes back to initialisation.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDefines;

public class ManagerTutorial : MonoBehaviour
{
    /// <summary>
    /// Referee.SpawnPickUpsFromHit drops pickups while the current stage is below this value. That
    /// makes stage 6, the stud collection stage, the first stage where hits can produce pickups.
    /// </summary>
    public const int TUTORIAL_STAGE_TO_ALLOW_PICKUPS = 6;              // Lockout of creating pickups until this stage has been achieved

    /// <summary>
    /// The number of point sources that stage 6 spawns on the enemy.
    /// </summary>
    private const int NUM_ENEMY_HITS = 3;

    /// <summary>
    /// The pickup count requested for each point source. It is not scaled by distance, because both
    /// radii passed to the Referee are RADIUS_DAMAGE.
    /// </summary>
    private const int AMOUNT_PICKUPS = 3;

    /// <summary>
    /// How far the point source is pushed from the enemy's target position, along a random
    /// horizontal direction.
    /// </summary>
    private const float OFFSET_DAMAGE_SOURCE = 0.1f;

    /// <summary>
    /// This value is passed as both the maximum and minimum radius, so Referee.RegisterPointSource
    /// keeps the full damage, impulse and pickup count.
    /// </summary>
    private const float RADIUS_DAMAGE = 0.11f;

    private const float AMOUNT_DAMAGE = 5.0f;

    private const float AMOUNT_IMPULSE = 1.0f;  

    /// <summary>
    /// The super bar gain per second in stage 7. At 60 frames per second this adds 1 each frame.
    /// </summary>
    private const float RATE_SUPER_INCREASE = 60.0f;

    private const float TIME_BETWEEN_STUD_SPAWN = 1.0f;                 // Makes sure player has time to move away and out of the way of the point source

    private const string DEBUG_PREFIX = "<color=#CF641E><b>TUTORIAL - </b></color>";

    /// <summary>
    /// GameObject.Find looks up the singleton object by this name before creating a new one.
    /// </summary>
    private const string GAME_OBJECT_NAME_MANAGER_TUTORIAL = "xxxManagerTutorial";

	// Singleton
	private static ManagerTutorial _instance = null;
    /// <summary>
    /// Finds or creates the named object, keeps it across scene loads, and gets or adds the
    /// component. If the component still can't be had, it destroys the object, logs an error and
    /// returns null.
    /// </summary>
    public static ManagerTutorial _pInstance
    {
        get
        {
			if (_instance == null)
			{
				GameObject goManagerTutorial = GameObject.Find(GAME_OBJECT_NAME_MANAGER_TUTORIAL);

				if (goManagerTutorial == null)
				{
					// Add it automatically
					goManagerTutorial = new GameObject(GAME_OBJECT_NAME_MANAGER_TUTORIAL);
				}

				if (goManagerTutorial != null)
				{
					DontDestroyOnLoad(goManagerTutorial);
					
					_instance = goManagerTutorial.GetComponent<ManagerTutorial>();

					// Check the component existed
					if (_instance == null)
					{
						_instance = goManagerTutorial.AddComponent<ManagerTutorial>();
					}

					// Force an escape just in case adding the component to the object failed
					if (_instance == null)
					{
						Object.Destroy(goManagerTutorial);
					}
				}
			}
			
			// If we failed, let us know
			if (_instance == null)
			{
				Debug.LogError("ManagerAiEvents._pInstance - ManagerFight creation failed, AI will not be I.");
			}

			return _instance;
        }
    }

    // Debug
    public bool _renderDebugInfo;
    private GUIStyle _guiStyle = new GUIStyle();

	// State management
    private int _numEnemyHitsRemaining = NUM_ENEMY_HITS;
    private HUD _screenHud;
    private float _timeInState;
    /// <summary>
    /// Starts at zero, so the first point source appears on the first LateUpdate of stage 6.
    /// </summary>
    private float _timeTillStudSpawn;               // Time between instances of the point source appearing

    /// <summary>
    /// Stages only add to this list, and it is cleared only on initialisation. By stage 5 it holds
    /// the four moves plus JUMP, ATTACK, ATTACK_CHARGE and SWAP, eight entries in all.
    /// </summary>
    private List<EInput> _inputsAllowed = new List<EInput>(11);
    /// <summary>
    /// RegisterInput removes entries from this list. Stages 1, 4, 5 and 7 wait for it to be empty.
    /// </summary>
    private List<EInput> _inputsWaitingFor = new List<EInput>(11);

    private EState _state;
    private EState _statePrev;

    private enum EState
    {
        TS_INITIALISE,
        TS_STAGE_1,
        TS_STAGE_2,
        TS_STAGE_3,
        TS_STAGE_4,
        TS_STAGE_5,
        TS_STAGE_6,
        TS_STAGE_7,
        TS_ERROR,
        TS_SHUTDOWN,
        NUM_STATES
    }
	
	/// <summary>
	/// Maps TS_STAGE_1 through TS_STAGE_7 to 1 through 7, and any other state to 0.
	/// </summary>
	public int _pCurrentStage
    {
        get { return GetStageFromState(); }
    }

    /// <summary>
    /// Write-only. While it is null, the HUD stage notices are skipped.
    /// </summary>
    public HUD _pScreenHud
    {
        set { _screenHud = value; }
    }

    void Awake()
    {
    }

	/// <summary>
	/// Only the stages that advance on registered inputs, plus initialise and shutdown, are handled
	/// here. Stages 2, 3 and 6 run in LateUpdate, and TS_ERROR already moved on inside
	/// SwitchToState.
	/// </summary>
	void Update() 
	{
		// Always active tutorial
		if (!GlobalDefines._pTutorialActive)
		{
			return;
		}

        _timeInState += Time.deltaTime;

        switch (_state)
        {
            case EState.TS_INITIALISE:
                UpdateInitialise();
                break;

            case EState.TS_STAGE_1:
                UpdateStage1();
                break;

            case EState.TS_STAGE_4:
                UpdateStage4();
                break;

            case EState.TS_STAGE_5:
                UpdateStage5();
                break;

            case EState.TS_STAGE_7:
                UpdateStage7();
                break;

            case EState.TS_SHUTDOWN:
                UpdateShutDown();
                break;

            default: 
                break;
        }
	}

    /// <summary>
    /// LateUpdate runs after every Update in the frame, so the ManagerAiEvents flags read here
    /// reflect that frame's events.
    /// </summary>
    void LateUpdate()
    {
		// Always active tutorial
		if (!GlobalDefines._pTutorialActive)
		{
			return;
		}

        switch (_state)
        {
            case EState.TS_STAGE_2:
                LateUpdateStage2();
                break;

            case EState.TS_STAGE_3:
                LateUpdateStage3();
                break;

            case EState.TS_STAGE_6:
                LateUpdateStage6();
                break;

            default:
                break;
        }
    }

	void OnDestroy()
	{
		if (GlobalDefines._pTutorialActive)
		{
			// Entering TS_SHUTDOWN only tells the HUD stage 0. The cleanup itself lives in
			// UpdateShutDown, which runs from Update.
			SwitchToState(EState.TS_SHUTDOWN);
		}
	}

    // Public
    public void StartTutorial()
    {
        // The flag has to be set first, because Update, LateUpdate, IsInputAllowed and
        // RegisterInput all do nothing without it.
        GlobalDefines._pTutorialActive = true;

        SwitchToState(EState.TS_INITIALISE);
    }

    public void StopTutorial()
    {
        // The shutdown work happens in UpdateShutDown on the next Update, and only while the
        // tutorial is still active.
        SwitchToState(EState.TS_SHUTDOWN);
    }

    /// <summary>
    /// Returns true when the tutorial is inactive or the list is null. Otherwise it does a linear
    /// search of the inputs allowed so far.
    /// </summary>
    public bool IsInputAllowed(EInput input)
    {
        // Bypass check if tutorial isn't active
        if (!GlobalDefines._pTutorialActive)
        {
            // Always allow
            return true;
        }

        if (_inputsAllowed == null)
        {
            return true;
        }

        for (int i = 0; i < _inputsAllowed.Count; i++)
        {
            if (_inputsAllowed[i] == input)
            {
                return true;
            }
        }

        return false;
    }

    public void RegisterInput(EInput input)
    {
        if (!GlobalDefines._pTutorialActive)
        {
            return;
        }

        if (_inputsWaitingFor == null)
        {
            return;
        }

        // Walks the list backwards so that RemoveAt doesn't skip an element. Every copy of the
        // input is removed.
        for (int i = _inputsWaitingFor.Count - 1; i >= 0; i--)
        {
            if (_inputsWaitingFor[i] == input)
            {
                _inputsWaitingFor.RemoveAt(i);
            }
        }
    }

    // Private
    private void SwitchToState(EState state)
    {
        // The previous state is kept so that the TS_ERROR log can name the state that failed.
        _statePrev = _state;
        _state = state;
        _timeInState = 0.0f;

        switch (_state)
        {
            case EState.TS_INITIALISE:
                // Both lists are cleared here because later stages only ever add to them.
                _inputsAllowed.Clear();
                _inputsWaitingFor.Clear();
                LoadOutFight();
                break;

            case EState.TS_STAGE_1:
                _inputsAllowed.Add(EInput.MOVE_FORWARD);
                _inputsAllowed.Add(EInput.MOVE_BACKWARD);
                _inputsAllowed.Add(EInput.MOVE_LEFT);
                _inputsAllowed.Add(EInput.MOVE_RIGHT);

                _inputsWaitingFor.Add(EInput.MOVE_FORWARD);
                _inputsWaitingFor.Add(EInput.MOVE_BACKWARD);
                _inputsWaitingFor.Add(EInput.MOVE_LEFT);
                _inputsWaitingFor.Add(EInput.MOVE_RIGHT);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(1);
                }
                break;

            case EState.TS_STAGE_2:
                _inputsAllowed.Add(EInput.JUMP);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(2);
                }
                break;

            case EState.TS_STAGE_3:
                _inputsAllowed.Add(EInput.ATTACK);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(3);
                }
                break;

            case EState.TS_STAGE_4:
                _inputsAllowed.Add(EInput.ATTACK_CHARGE);

                _inputsWaitingFor.Add(EInput.ATTACK_CHARGE);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(4);
                }
                break;

            case EState.TS_STAGE_5:
                _inputsAllowed.Add(EInput.SWAP);

                _inputsWaitingFor.Add(EInput.SWAP);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(5);
                }
                break;

            case EState.TS_STAGE_6:
                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(6);
                }
                break;

            case EState.TS_STAGE_7:
                // SWAP has been allowed since stage 5, so here it is only added to the waiting
                // list again.
                _inputsWaitingFor.Add(EInput.SWAP);

                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(7);
                }
                break;

            case EState.TS_ERROR:
                Debug.LogError(DEBUG_PREFIX + "ERROR, finishing early, coming from state: " + _statePrev.ToString());
                // This nested switch sets _statePrev to TS_ERROR, after the log above has already
                // used the earlier value.
                SwitchToState(EState.TS_SHUTDOWN);
                break;

            default:
                if (_screenHud != null)
                {
                    _screenHud.RegisterTutorialStage(0);
                }
                break;
        }
    }

    /// <summary>
    /// Writes fixed player and enemy rosters into ManagerFight, choosing the roster by
    /// GlobalDefines._pMarvel, and turns off random teams.
    /// </summary>
    private void LoadOutFight()
    {
        GlobalDefines._randomTeam = false;

        // Load out correct heroes and villains
        if (GlobalDefines._pMarvel)
        {
            ManagerFight._pInstance._pTeamPlayer1 = EFighters.THOR;
            ManagerFight._pInstance._pTeamPlayer2 = EFighters.IRONMAN;
            ManagerFight._pInstance._pTeamPlayer3 = EFighters.BLACK_WIDOW;

            ManagerFight._pInstance._pTeamEnemy1 = EFighters.BARON_VON;
            ManagerFight._pInstance._pTeamEnemy2 = EFighters.ULTRON_PRIME;
            ManagerFight._pInstance._pTeamEnemy3 = EFighters.HYDRA;
        }
        else
        {
            ManagerFight._pInstance._pTeamPlayer1 = EFighters.BATMAN;
            ManagerFight._pInstance._pTeamPlayer2 = EFighters.WONDERWOMAN;
            ManagerFight._pInstance._pTeamPlayer3 = EFighters.SUPERMAN;

            ManagerFight._pInstance._pTeamEnemy1 = EFighters.CAPTAIN_COLD;
            ManagerFight._pInstance._pTeamEnemy2 = EFighters.SINESTRO;
            ManagerFight._pInstance._pTeamEnemy3 = EFighters.GRODD;
        }
    }

    /// <summary>
    /// Runs on the first active Update after initialisation. It resets the stage 6 counters and
    /// then enters stage 1.
    /// </summary>
    private void UpdateInitialise()
    {
        _numEnemyHitsRemaining = NUM_ENEMY_HITS;
        _timeTillStudSpawn = 0.0f;

        SwitchToState(EState.TS_STAGE_1);
    }

    private void UpdateStage1()
    {
        // The waiting list empties once all four move directions have been registered.
        if (_inputsWaitingFor.Count <= 0)
        {
            SwitchToState(EState.TS_STAGE_2);
        }
    }

    private void LateUpdateStage2()
    {
        // Read in LateUpdate, so a double jump flagged during this frame's Update is seen in the
        // same frame.
        if (ManagerAiEvents._pInstance._pDoubleJumpPlayer)
        {
            SwitchToState(EState.TS_STAGE_3);
        }
    }

    private void LateUpdateStage3()
    {
        if (ManagerAiEvents._pInstance._pThreeOrMoreComboPlayer)
        {
            SwitchToState(EState.TS_STAGE_4);
        }
    }

    private void UpdateStage4()
    {
        if (_inputsWaitingFor.Count <= 0)
        {
            SwitchToState(EState.TS_STAGE_5);
        }
    }

    private void UpdateStage5()
    {
        if (_inputsWaitingFor.Count <= 0)
        {
            SwitchToState(EState.TS_STAGE_6);
        }
    }

    /// <summary>
    /// Spawns at most NUM_ENEMY_HITS point sources, one TIME_BETWEEN_STUD_SPAWN apart. For example,
    /// the first comes on entry, the second about 1 s later and the third about 2 s later. The
    /// stage advances as soon as a pickup is collected, even if spawns remain.
    /// </summary>
    private void LateUpdateStage6()
    {
        if (_numEnemyHitsRemaining > 0)
        {
            _timeTillStudSpawn -= Time.deltaTime;

            if (_timeTillStudSpawn <= 0.0f)
            {
                // The counter drops before SpawnStuds runs, so a failed spawn that switches to
                // TS_ERROR still uses up one hit.
                _numEnemyHitsRemaining--;
                _timeTillStudSpawn = TIME_BETWEEN_STUD_SPAWN;

                SpawnStuds();
            }
        }

		if (ManagerAiEvents._pInstance._pCollectedPickUpPlayer)
        {
            SwitchToState(EState.TS_STAGE_7);
        }
    }

    private void UpdateStage7()
    {
        // If the super is not active, progressively increase the super bar
        if (!ManagerFight._pInstance.IsSuperActive(EAllegiance.PLAYER))
        {
            // Prematurely fill the super bar, avoid issues with transitions taking too long for super ability
            ManagerFight._pInstance._pSuperBarPlayer += RATE_SUPER_INCREASE * Time.deltaTime;
        }
		else if (_inputsWaitingFor.Count <= 0 &&
			!GlobalDefines._pSpecialMoveActive)
        {
			// Last tutorial finished, return to menu
			SwitchToState(EState.TS_SHUTDOWN);
        }
    }

    /// <summary>
    /// Finds the active enemy fighter and registers a player-owned point source next to it. If
    /// there is no enemy or it has no hit manager, the tutorial switches to TS_ERROR.
    /// </summary>
    private void SpawnStuds()
    {
        ActorFighter enemy = null;

        ManagerFight._pInstance.GetFighterCurrentlyActive(EAllegiance.ENEMY, out enemy);

        if (enemy == null || enemy._pHitManager == null)
        {
            SwitchToState(EState.TS_ERROR);
            return;
        }

        // Spawn studs on the enemy at a random direction from the enemy's position, nudged away a bit from the enemy additionally
        Vector3 dir = new Vector3(Random.Range(-1.0f, 1.0f), 0, Random.Range(-1.0f, 1.0f));
        // Unity returns a zero vector when normalizing a near-zero vector, so in that case pos
        // falls on the enemy's target position.
        dir.Normalize();

        Vector3 pos = enemy._pTargetPos + dir * OFFSET_DAMAGE_SOURCE;

        // Passing the PLAYER allegiance makes the Referee skip player fighters, so the point
        // source can only hit the other side.
        Referee._pInstance.RegisterPointSource(pos, RADIUS_DAMAGE, RADIUS_DAMAGE, AMOUNT_DAMAGE, AMOUNT_IMPULSE, AMOUNT_PICKUPS, 3, ManagerFight._pInstance.GetActorIdCurrentlyActive(EAllegiance.PLAYER), EAllegiance.PLAYER);
    }

    /// <summary>
    /// Wipes the inputs and logs the metric, then clears the active flag, marks the tutorial
    /// finished and returns to TS_INITIALISE. That reloads the teams, but Update stays idle until
    /// StartTutorial sets the flag again.
    /// </summary>
    private void UpdateShutDown()
    {
        // Clear inputs, to stop effects from continuing generic process in ActorPlayerControls.cs
        InputHandlerFighter.WipeAllInputs();

        if (Facades<TrackingFacade>.Instance != null)
        {
            if (GlobalDefines._pTutorialActive)
            {
                // _pTutorialFinishedOnce is read here before it is set below, so the first
                // completion logs "First" and later ones log "Repeat".
                Facades<TrackingFacade>.Instance.LogParameterMetric("Tutorial", new Dictionary<string, string>() { { "Visit", GlobalDefines._pTutorialFinishedOnce ? "Repeat" : "First" } });
            }
        }

		// Set to inactive
		GlobalDefines._pTutorialActive = false;

		// Set once done
        GlobalDefines._pTutorialFinishedOnce = true;

		// Report ready for restart
        SwitchToState(EState.TS_INITIALISE);
    }

    /// <summary>
    /// Only the seven stage states report a number. Initialise, error and shutdown report 0, and so
    /// the Referee treats them as below the pickup threshold.
    /// </summary>
    private int GetStageFromState()
    {
        switch (_state)
        {
            case EState.TS_STAGE_1:
                return 1;

            case EState.TS_STAGE_2:
                return 2;

            case EState.TS_STAGE_3:
                return 3;

            case EState.TS_STAGE_4:
                return 4;

            case EState.TS_STAGE_5:
                return 5;

            case EState.TS_STAGE_6:
                return 6;

            case EState.TS_STAGE_7:
                return 7;

            default:
                return 0;

        }
    }

    /// <summary>
    /// Draws the state name and the current stage's goal as stacked 25-pixel rows. The rows start
    /// at the vertical middle of the screen and span half its width, and appear only when
    /// _renderDebugInfo is set and the tutorial is active.
    /// </summary>
    private void OnGUI()
    {
        if (!_renderDebugInfo)
        {
            return;
        }

        if (!GlobalDefines._pTutorialActive)
        {
            return;
        }

        Vector2 xy = new Vector2(10.0f, Screen.height * 0.5f);

        int width = (int)(Screen.width * 0.5f);

        _guiStyle.fontSize = 9;
        _guiStyle.clipping = TextClipping.Clip;
        _guiStyle.normal.textColor = Color.yellow + Color.red;

        GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "TUTORIAL STATE: " + _state.ToString(), _guiStyle);
        xy.y += 25;

        switch (_state)
        {
            case EState.TS_STAGE_1:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "MOVE IN 4 DIRECTIONS", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_2:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "DOUBLE JUMP", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_3:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "THREE COMBO", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_4:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "CHARGE ATTACK", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_5:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "SWAP CHARACTERS", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_6:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "COLLECT STUDS", _guiStyle);
                xy.y += 25;
                break;

            case EState.TS_STAGE_7:
                GUI.Box(new Rect((int)xy.x, (int)xy.y, width, 25), "SUPER MOVE", _guiStyle);
                xy.y += 25;
                break;

            default:
                break;
        }
    }
}
