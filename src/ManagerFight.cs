/*
 * Runs a three-versus-three team fight: it turns six chosen fighter types into pooled actors split
 * into a player team and an enemy team, tracks which member of each team is active, and ends the
 * match once a whole team is dead. Callers request swaps and special-move exits through the
 * Register methods, which only raise flags; Update acts on those flags each frame and retries them
 * until the fighter's animation state allows the change. A super bar per team fills from pickups,
 * and once full it drains over time. The order of calls is: choose or set the team types,
 * LoadOutFight, the per-frame Update and the queries while fighting, then ShutDownFight before the
 * next LoadOutFight. Fighters are told apart by a colour value given out in load order across both
 * teams.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Bem.FSM;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// as responsible for figher selecting
public class ManagerFight : MonoBehaviour 
{
	/// <summary>
	/// Raised from RegisterSuperCollected with the id of the collecting actor, whichever team it
	/// belongs to.
	/// </summary>
	public delegate void DOnCollectedPickup( int idActorBase );
	public event DOnCollectedPickup _onCollectedPickUp = null;

	public delegate void DOnCollectedWeapon( int idActorBase );
	public event DOnCollectedWeapon _onCollectedWeapon = null;

	#region App Constants
	/// <summary>
	/// Drain rate in bar units per second while a team's super is active, so a full bar of 100
	/// empties in 10 seconds.
	/// </summary>
	private const float RATE_SUPER_BAR_DECREASE = 10f;

	private const float VALUE_SUPER_BAR_MAX = 100f;
	/// <summary>
	/// Multiplying by this turns a bar value into a 0 to 1 fraction, e.g. 50 * 0.01 = 0.5.
	/// </summary>
	private const float VALUE_SUPER_BAR_MAX_INV = 1f / VALUE_SUPER_BAR_MAX;

	/// <summary>
	/// The singleton accessor searches for a GameObject with this name and creates one with it when
	/// none is found.
	/// </summary>
	private const string GAME_OBJECT_NAME_MANAGER_FIGHT = "xxxManagerFight";

	private const string SFX_SPECIAL_FULL	= "SPECIAL_BarFull";
	private const string SFX_POP			= "POP";
	#endregion // App Constants

	#region App Variables
	/// <summary>
	/// Index into _teamPlayer or _teamEnemy of the member currently fighting. LoadOutFight resets
	/// both to 0, and CheckAndSwapTeam moves them on to the next member that is not dead.
	/// </summary>
	private int _indexActiveTeamPlayer = 0;
	private int _indexActiveTeamEnemy = 0;

	private bool _inFightScene = false;
	/// <summary>
	/// Pending request flags. The Register methods set them, and Update clears each one only once
	/// its Check method reports the request as done, so a request that must wait for an animation
	/// is retried every frame.
	/// </summary>
	private bool _swapTeamPlayer = false;
	private bool _swapTeamEnemy = false;
	private bool _exitTeamPlayer = false;
	private bool _exitTeamEnemy = false;

	// super bool and values
	private bool _superActivePlayer = false;
	private bool _superActiveEnemy = false;
	/// <summary>
	/// Bars run from 0 to VALUE_SUPER_BAR_MAX. The matching _superActive flag turns on when a bar
	/// reaches the maximum and off when it drains back to 0.
	/// </summary>
	private float _superBarPlayer = 0f;
	private float _superBarEnemy = 0f;

	// characters selected
	private GameDefines.EFighters _teamPlayer1 = GameDefines.EFighters.NUM_FIGHTERS;
	private GameDefines.EFighters _teamPlayer2 = GameDefines.EFighters.NUM_FIGHTERS;
	private GameDefines.EFighters _teamPlayer3 = GameDefines.EFighters.NUM_FIGHTERS;
	private GameDefines.EFighters _teamEnemy1 = GameDefines.EFighters.NUM_FIGHTERS;
	private GameDefines.EFighters _teamEnemy2 = GameDefines.EFighters.NUM_FIGHTERS;
	private GameDefines.EFighters _teamEnemy3 = GameDefines.EFighters.NUM_FIGHTERS;
	/// <summary>
	/// Scratch list reused by ChooseEnemiesForMatch for the shuffled villain types. It is cleared
	/// after each pick, so it holds nothing between calls.
	/// </summary>
	private List<GameDefines.EFighters> _dummyList = null;

	// fight results
	private EAllegiance _winningSide = EAllegiance.NEUTRAL;

	// selectable
	private List<GameDefines.EFighters> _heros = new List<GameDefines.EFighters>(32);
	/// <summary>
	/// Filled by PopulateListsOfAllHerosAndVillansInRelease and cleared again on every repopulate,
	/// so an entry appears once per call.
	/// </summary>
	private List<GameDefines.EFighters> _villans = new List<GameDefines.EFighters>(32);
	#endregion // App Variables

	#region Player Variables
	/// <summary>
	/// One team slot. _dead is the manager's own death flag, set only by OnTeamMemberDeath and kept
	/// apart from the actor's _pIsAlive. _colour is the key the colour-based lookups search by.
	/// </summary>
	public class FighterData
	{
		public bool _dead;
		public GameDefines.EColour _colour;
		public ActorFighter _fighter;
	}

	/// <summary>
	/// Filled in load order by LoadOutFight and emptied by ShutDownFight. Slot 0 starts as the
	/// active fighter. A type the pool could not supply leaves no slot, so the list may hold fewer
	/// than three.
	/// </summary>
	private List<FighterData> _teamPlayer = new List<FighterData>(GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM);

	/// <summary>
	/// Set by CheckAndExitForSpecialTeam when an active fighter steps out for a special move, and
	/// cleared by RegisterReEnterFromSpecialMoveRequest. It holds a single fighter, so a second
	/// exit overwrites the first.
	/// </summary>
	private ActorFighter _fighterLeadingspecialMove = null;

	// dummies for swapping
	private ActorFighter _dummyFighter = null;
	/// <summary>
	/// Holds the dying member found in OnTeamMemberDeath between its search loop and the marking of
	/// its _dead flag.
	/// </summary>
	private FighterData _dummyFighterData = null;
	#endregion // Player Variables

	#region Enemy Variables
	// fightres
	private List<FighterData> _teamEnemy = new List<FighterData>(GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM);
	#endregion // Enemy Variables

	#region Singleton
	private static ManagerFight _instance = null;
	/// <summary>
	/// Lazy lookup. It reuses the cached instance, otherwise it finds or creates the named
	/// GameObject, marks it to survive scene loads and gets or adds the component. If no component
	/// can be obtained the holder is destroyed and an error is logged, so callers must handle a
	/// null result.
	/// </summary>
	public static ManagerFight _pInstance
	{
		get
		{ 
			// if _instance is null after the scene has loaded, we'll get it
			if (_instance == null)
			{
				GameObject _instanceHolder = GameObject.Find( GAME_OBJECT_NAME_MANAGER_FIGHT );

				if (_instanceHolder == null)
				{
					_instanceHolder = new GameObject( GAME_OBJECT_NAME_MANAGER_FIGHT );
				}

				if (_instanceHolder != null)
				{
					// Without this the holder and its team state would be destroyed on the next
					// scene load, and the next access would create an empty manager.
					DontDestroyOnLoad( _instanceHolder );
					_instance = _instanceHolder.GetComponent<ManagerFight>();

					if (_instance == null)
					{
						_instance = _instanceHolder.AddComponent<ManagerFight>();
					}

					// if we failed to add the singleton component  to the game object, remove the game object
					if (_instance == null)
					{
						Destroy( _instanceHolder );
					}
				}
			}

			// if we didn't find an instance of fighter selection, something has gone wrong.  Maybe the appropriate gameobject has not been added to the hierarchy of the scene
			if (_instance == null)
			{
				Debug.LogError( "ManagerFight._pInstance - ManagerFight creation failed, fighter selection will not work." );
			}

			return _instance;
		}
	}
	#endregion // Singleton

	#region Accessors
	/// <summary>
	/// Any winner other than NEUTRAL means the fight is over. _winningSide is reset only by
	/// LoadOutFight, so this stays true after ShutDownFight until the next load.
	/// </summary>
	public bool _pHasFinished
	{
		get { return (_winningSide != EAllegiance.NEUTRAL); }
	}

	public bool _pPlayerWon
	{
		get { return (_winningSide == EAllegiance.PLAYER); }
	}

	public bool _pIsInFightScene
	{
		get { return _inFightScene; }
	}

	public float _pSuperBarPlayer
	{
		get { return _superBarPlayer; }

		// Assignment adds the given value to the current bar and clamps the sum to 0..100. For
		// example, a bar at 90 set with 25 becomes 100, and a bar at 10 set with -30 becomes 0.
		set
		{
			_superBarPlayer = Mathf.Clamp( (_superBarPlayer + value), 0f, VALUE_SUPER_BAR_MAX );
		}
	}

	public GameDefines.EFighters _pTeamPlayer1 
	{ 
		get { return _teamPlayer1; } 
		set { _teamPlayer1 = value; }
	}

	public GameDefines.EFighters _pTeamPlayer2 
	{ 
		get { return _teamPlayer2; } 
		set { _teamPlayer2 = value; }
	}

	public GameDefines.EFighters _pTeamPlayer3 
	{ 
		get { return _teamPlayer3; } 
		set { _teamPlayer3 = value; }
	}

	public GameDefines.EFighters _pTeamEnemy1 
	{ 
		get { return _teamEnemy1; } 
		set { _teamEnemy1 = value; }
	}

	public GameDefines.EFighters _pTeamEnemy2 
	{ 
		get { return _teamEnemy2; } 
		set { _teamEnemy2 = value; }
	}

	public GameDefines.EFighters _pTeamEnemy3 
	{ 
		get { return _teamEnemy3; } 
		set { _teamEnemy3 = value; }
	}

	/// <summary>
	/// The array and list getters repopulate both lists first when the requested one is empty. The
	/// array getters return a new copy, while the list getters hand out the manager's live list.
	/// </summary>
	public GameDefines.EFighters[] _pHerosAvailableInReleaseArray
	{
		get
		{
			if (_heros == null ||
				_heros.Count <= 0)
			{
				PopulateListsOfAllHerosAndVillansInRelease();
			}

			return _heros.ToArray();
		}
	}

	public List<GameDefines.EFighters> _pHerosAvailableInReleaseList
	{
		get
		{
			if (_heros == null ||
				_heros.Count <= 0)
			{
				PopulateListsOfAllHerosAndVillansInRelease();
			}

			return _heros;
		}
	}

	public GameDefines.EFighters[] _pVillansAvailableInReleaseArray
	{
		get
		{
			if (_villans == null ||
				_villans.Count <= 0)
			{
				PopulateListsOfAllHerosAndVillansInRelease();
			}

			return _villans.ToArray();
		}
	}

	public List<GameDefines.EFighters> _pVillansAvailableInReleaseList
	{
		get
		{
			if (_villans == null ||
				_villans.Count <= 0)
			{
				PopulateListsOfAllHerosAndVillansInRelease();
			}

			return _villans;
		}
	}
	#endregion // Accessors

	/// <summary>
	/// Builds the selectable hero and villain lists at startup so the selection accessors and
	/// ChooseEnemiesForMatch have data.
	/// </summary>
	void Start()
	{
		PopulateListsOfAllHerosAndVillansInRelease();
	}

	// Update is called once per frame
	void Update () 
	{
		// Nothing runs outside a loaded fight or after a winner is set, so the flags and bars stay
		// frozen between matches.
		if (_inFightScene == false)
		{
			return;
		}

		if (_pHasFinished == true)
		{
			return;
		}

		if (ManagerPositions._pInstance == null)
		{
			return;
		}

		// A pending special-move exit takes priority over swaps and cancels any swap for the same
		// team. The player's exit is handled before the enemy's, so only one team's request is
		// processed per frame.
		if (_exitTeamPlayer == true)
		{
			_exitTeamPlayer = (CheckAndExitForSpecialTeam( ref _teamPlayer, ref _indexActiveTeamPlayer ) == false);
			_swapTeamPlayer = false;
		}
		else
		if (_exitTeamEnemy == true)
		{
			_exitTeamEnemy = (CheckAndExitForSpecialTeam( ref _teamEnemy, ref _indexActiveTeamEnemy ) == false);
			_swapTeamEnemy = false;
		}
		else
		if (GameDefines.GlobalDefines._pSpecialMoveActive == false)
		{
			// Swaps are held back while a special move runs. Only one team swaps per frame, the
			// player first, and the enemy's flag stays set until a later frame.
			if (_swapTeamPlayer == true)
			{
				_swapTeamPlayer = (CheckAndSwapTeam( ref _teamPlayer, ref _indexActiveTeamPlayer, true ) == false);
			}
			else
			if (_swapTeamEnemy == true)
			{
				_swapTeamEnemy = (CheckAndSwapTeam( ref _teamEnemy, ref _indexActiveTeamEnemy, false ) == false);
			}
		}

		// The bars are updated every frame that passes the early returns above, even while a
		// request is waiting.
		UpdateSuperValues();
	}

	/// <summary>
	/// Spawns both teams from the six type fields. Each team's first member is initialised as
	/// fighting and teleported to its team's start point, which also becomes the tracked position
	/// transform. The other two wait at the swap point, not fighting. Colours are handed out in
	/// load order, player team first. The team lists are appended to and not cleared here, so
	/// ShutDownFight must run between fights. All per-fight state is reset afterwards, and
	/// ManagerSpecialMove loads last.
	/// </summary>
	public void LoadOutFight()
	{
		// no manager gameobject
		if (ManagerPositions._pInstance == null)
		{
			return;
		}

		// Any slot still holding the NUM_FIGHTERS sentinel is replaced with DEV_FIGHTER_MINIFIG,
		// so the pool is never asked for the sentinel.
		ValidateFighters();

		// The colour only advances when a fighter was actually obtained. With all six loaded, the
		// player team gets BLUE and the next two enum values, and the enemies get the three values
		// after those.
		GameDefines.EColour playerColour = GameDefines.EColour.BLUE;

		// team of 3 characters
		PoolFighter._pInstance.GetFighterOfType( _teamPlayer1, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Initialise();
			_dummyFighter._pIsFighting = true;		
			_dummyFighter._pIsPlayer = true;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.PLAYER;
			}

			// Post-increment stores the current colour in this slot and moves the counter on for
			// the next fighter that is created.
			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = playerColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.PLAYER + "1_" + _dummyFighter._pTypeFighter;
			}

			_teamPlayer.Add( newFighterData );

			// move to start position - get manager positions
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosStartPlayer, ManagerPositions._pInstance._pTeamDirStartPlayer );
			// Other systems read the active fighter's position through this transform.
			// CheckAndSwapTeam repoints it at each swap.
			ManagerPositions._pInstance._pTeamPosActualPlayer = _dummyFighter.transform;
		}

		// _dummyFighter is passed by ref and overwritten by the pool for each slot, so each
		// FighterData keeps its own reference and the field itself only points at the last fighter
		// fetched.
		PoolFighter._pInstance.GetFighterOfType( _teamPlayer2, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapPlayer, Vector3.forward );
			_dummyFighter.Initialise();
			// Reserve members start out of the fight. They are only set fighting when
			// CheckAndSwapTeam brings them in.
			_dummyFighter._pIsFighting = false;
			_dummyFighter._pIsPlayer = false;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.PLAYER;
			}

			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = playerColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.PLAYER + "2_" + _dummyFighter._pTypeFighter;
			}

			_teamPlayer.Add( newFighterData );
		}

		PoolFighter._pInstance.GetFighterOfType( _teamPlayer3, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapPlayer, Vector3.forward );
			_dummyFighter.Initialise();
			_dummyFighter._pIsFighting = false;
			_dummyFighter._pIsPlayer = false;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.PLAYER;
			}

			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = playerColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.PLAYER + "3_" + _dummyFighter._pTypeFighter;
			}

			_teamPlayer.Add( newFighterData );
		}

		// The enemy colours continue from wherever the player count left off, so no enemy can
		// share a colour with a player.
		GameDefines.EColour enemyColour = playerColour;
		PoolFighter._pInstance.GetFighterOfType( _teamEnemy1, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Initialise();
			_dummyFighter._pIsFighting = true;
			_dummyFighter._pIsPlayer = false;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.ENEMY;
			}

			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = enemyColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.ENEMY + "1_" + _dummyFighter._pTypeFighter;
			}

			_teamEnemy.Add( newFighterData );

			// move to start position - get manager positions
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosStartEnemy, ManagerPositions._pInstance._pTeamDirStartEnemy );
			ManagerPositions._pInstance._pTeamPosActualEnemy = _dummyFighter.transform;
		}

		PoolFighter._pInstance.GetFighterOfType( _teamEnemy2, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapEnemy, Vector3.forward );
			_dummyFighter.Initialise();
			_dummyFighter._pIsFighting = false;
			_dummyFighter._pIsPlayer = false;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.ENEMY;
			}

			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = enemyColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.ENEMY + "2_" + _dummyFighter._pTypeFighter;
			}

			_teamEnemy.Add( newFighterData );
		}

		PoolFighter._pInstance.GetFighterOfType( _teamEnemy3, ref _dummyFighter );

		// get fighter from GameAssets scene, unity has procedurally loaded in - only using one
		if (_dummyFighter != null)
		{
			// initialise the fighter - start controllers etc
			_dummyFighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapEnemy, Vector3.forward );
			_dummyFighter.Initialise();
			_dummyFighter._pIsFighting = false;
			_dummyFighter._pIsPlayer = false;
			if (_dummyFighter._pBrain != null)
			{
				_dummyFighter._pBrain._pAllegiance = EAllegiance.ENEMY;
			}

			FighterData newFighterData = new FighterData { _fighter = _dummyFighter, _colour = enemyColour++, _dead = false };

			// for debuggin
			if (Application.isEditor == true)
			{
				_dummyFighter.gameObject.name = newFighterData._colour + "_" + EAllegiance.ENEMY + "3_" + _dummyFighter._pTypeFighter;
			}

			_teamEnemy.Add( newFighterData );
		}

		// init values
		_inFightScene = true;
		// Reset after the fighters are created, so a pending request, winner, or bar left over
		// from a previous fight cannot carry into this one.
		_swapTeamPlayer = false;
		_swapTeamEnemy = false;
		_exitTeamPlayer = false;
		_exitTeamEnemy = false;
		_fighterLeadingspecialMove = null;
		GameDefines.GlobalDefines._pSpecialMoveActive = false;
		_indexActiveTeamPlayer = 0;
		_indexActiveTeamEnemy = 0;

		_superActivePlayer = false;
		_superActiveEnemy = false;
		_superBarPlayer = 0f;
		_superBarEnemy = 0f;

		// fight results
		_winningSide = EAllegiance.NEUTRAL;

		// load in special
		if (ManagerSpecialMove._pInstance != null)
		{
			// The special-move manager loads after the teams exist and the special-move flag has
			// been cleared.
			ManagerSpecialMove._pInstance.LoadOutFight();
		}
	}

	/// <summary>
	/// Returns every fighter in both teams to the pool, then empties the lists, clears pickups,
	/// destructibles and the level populator, and leaves fight mode. It does nothing if
	/// ManagerPositions is missing. The winner and super bars are left as they are until the next
	/// LoadOutFight.
	/// </summary>
	public void ShutDownFight()
	{
		if (ManagerPositions._pInstance == null)
		{
			return;
		}

		// set the fighters back to the pool
		if (_teamPlayer != null)
		{
			for (int f = 0; f < _teamPlayer.Count; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}

				_teamPlayer[f]._fighter._pIsFighting = false;
				_teamPlayer[f]._fighter.ReturnActor();
			}
		}

		if (_teamEnemy != null)
		{
			for (int f = 0; f < _teamEnemy.Count; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}	

				_teamEnemy[f]._fighter._pIsFighting = false;
				_teamEnemy[f]._fighter.ReturnActor();
			}
		}

		// Clearing the lists here is what allows the next LoadOutFight to append a fresh team.
		_teamPlayer.Clear();
		_teamEnemy.Clear();

		// detroys any remaining special pickups in the scene, no more will spawn
		ActorPickUp.ReturnAllPickups();
		// Pickups are removed here as well, so none from this fight can fire
		// RegisterSuperCollected after shutdown.
		ActorDestructible.ReturnAllDestructibles();

		// clean out managerLvel
		if (ManagerLevelPopulator._pInstance != null)
		{
			ManagerLevelPopulator._pInstance.ShutDown();
		}

		_inFightScene = false;
	}

	/// <summary>
	/// Shuffles the villain list and draws three distinct villains into the enemy slots. If there
	/// are no villains, or fewer than NUM_FIGHTERS_PER_TEAM, the slots keep their previous values,
	/// which ValidateFighters later replaces if they still hold the sentinel.
	/// </summary>
	public void ChooseEnemiesForMatch()
	{
		// no instance found
		if (_villans == null)
		{
			return;
		}

		// too few characters
		if (_villans.Count <= 0)
		{
			return;
		}

		if (_dummyList == null)
		{
			_dummyList = new List<GameDefines.EFighters>(_villans.Count);
		}

		// mix up the villan types through a simple shuffle
		_dummyList.Clear();

		for (int f = 0, num = _villans.Count; f < num; ++f)
		{
			// Each villain is inserted at a random position from 0 to the current count; the upper
			// bound of the integer Random.Range is exclusive, hence +1. For example, the third
			// villain lands before, between or after the first two.
			_dummyList.Insert( Random.Range( 0, _dummyList.Count + 1 ), _villans[f] );
		}

		// pick at random form villan list
		int index;

		if (_dummyList.Count < GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			return;
		}

		// Removing each pick before the next draw keeps the three enemies distinct.
		index = Random.Range( 0, _dummyList.Count );
		_pTeamEnemy1 = _dummyList[index];
		_dummyList.RemoveAt( index );

		index = Random.Range( 0, _dummyList.Count );
		_pTeamEnemy2 = _dummyList[index];
		_dummyList.RemoveAt( index );

		index = Random.Range( 0, _dummyList.Count );
		_pTeamEnemy3 = _dummyList[index];
		_dummyList.RemoveAt( index );

		_dummyList.Clear();
	}

	/// <summary>
	/// Sends the query to the player or enemy team search. Any other allegiance, or a zero
	/// direction, returns -1 with no fighter.
	/// </summary>
	public float GetNearestFighterToDir( ref Vector3 pos, ref Vector3 dir, out ActorFighter fighter, EAllegiance allegiance )
	{
		float result = -1f;
		fighter = null;

		// needs a direction
		if (dir == Vector3.zero)
		{
			return result;
		}

		if (allegiance == EAllegiance.PLAYER)
		{
			result = GetNearestPlayerToDir( ref	pos, ref dir, out fighter );
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			result = GetNearestEnemyToDir( ref	pos, ref dir, out fighter );
		}

		return result;
	}

	/// <summary>
	/// Finds the living, fighting team member whose direction from pos lines up best with dir. It
	/// compares the dot product of dir with the normalised offset and does not compare distances.
	/// For example, with dir (1,0,0) a fighter at offset (3,0,0) scores 1 and beats one at (0,0,2),
	/// which scores 0. The best score is returned along with the fighter.
	/// </summary>
	public float GetNearestPlayerToDir( ref Vector3 pos, ref Vector3 dir, out ActorFighter fighter )
	{
		// Starting at -1 with a >= test lets even a fighter directly behind, scoring -1 for a unit
		// dir, be chosen. dir is not normalised here, so a longer dir scales the scores and can
		// push some below this start value.
		float result = -1f;
		fighter = null;

		// needs a direction
		if (dir == Vector3.zero)
		{
			return result;
		}

		// bail if we didn't init properly
		if (_teamPlayer == null)
		{
			return result;
		}

		// go through each player in the team and find out the closest alive/fighting player to the direction specified
		for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
		{
			if (_teamPlayer[f]._fighter == null)
			{
				continue;
			}
			else
			if (_teamPlayer[f]._fighter._pIsAlive == false)
			{
				continue;
			}
			else
			if (_teamPlayer[f]._fighter._pIsFighting == false)
			{
				continue;
			}
				
			// A fighter standing exactly at pos gives a zero offset, which normalises to zero and
			// scores 0.
			float dot = Vector3.Dot( dir, (_teamPlayer[f]._fighter._pPosition - pos).normalized );

			if (dot >= result)
			{
				fighter = _teamPlayer[f]._fighter;
				result = dot;
			}
		}
	
		return result;
	}

	public float GetNearestEnemyToDir( ref Vector3 pos, ref Vector3 dir, out ActorFighter fighter )
	{
		float result = -1f;
		fighter = null;

		// needs a direction
		if (dir == Vector3.zero)
		{
			return result;
		}

		// bail if we didn't init properly
		if (_teamEnemy == null)
		{
			return result;
		}

		// go through each player in the team and find out the closest player to the direction specified
		for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
		{
			if (_teamEnemy[f]._fighter == null)
			{
				continue;
			}
			else
			if (_teamEnemy[f]._fighter._pIsAlive == false)
			{
				continue;
			}
			else
			if (_teamEnemy[f]._fighter._pIsFighting == false)
			{
				continue;
			}
				
			float dot = Vector3.Dot( dir, (_teamEnemy[f]._fighter._pPosition - pos).normalized );

			if (dot >= result)
			{
				fighter = _teamEnemy[f]._fighter;
				result = dot;
			}
		}

		return result;
	}

	/// <summary>
	/// Searches the player team and then the enemy team by actor id. If none matches it logs a
	/// warning and returns BLUE, which is also the colour of the first player fighter loaded, so a
	/// miss cannot be told apart from that fighter.
	/// </summary>
	public GameDefines.EColour GetFighterColourFromIdActor( int idActor )
	{
		// bail if we didn't init properly
		if (_teamPlayer != null)
		{
			// go through each player in the team and find the one with this actor id
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamPlayer[f]._fighter._pIdActor != idActor)
				{
					continue;
				}

				return _teamPlayer[f]._colour;
			}
		}

		if (_teamEnemy != null)
		{
			// go through each enemy in the team and find the one with this actor id
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamEnemy[f]._fighter._pIdActor != idActor)
				{
					continue;
				}

				return _teamEnemy[f]._colour;
			}
		}

		Debug.LogWarning( "ManagerFight::GetFighterColourFromId - fighter not found: " + idActor );

		return GameDefines.EColour.BLUE;
	}

	/// <summary>
	/// Any allegiance other than PLAYER, including NEUTRAL, reads the enemy team. An index past the
	/// end of the list falls through to the warning and BLUE.
	/// </summary>
	public GameDefines.EColour GetActiveFighterColour( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			if (_indexActiveTeamPlayer < _teamPlayer.Count)
			{
				return _teamPlayer[_indexActiveTeamPlayer]._colour;
			}
		}
		else
		{
			if (_indexActiveTeamEnemy < _teamEnemy.Count)
			{
				return _teamEnemy[_indexActiveTeamEnemy]._colour;
			}
		}
		
		Debug.LogWarning( "ManagerFight::GetActiveFighterColour - fighter not found for allegiance: " + allegiance );

		return GameDefines.EColour.BLUE;
	}

	/// <summary>
	/// True only when the colour's slot index equals its team's active index. An unknown colour
	/// returns false.
	/// </summary>
	public bool GetFighterActiveFromColour( GameDefines.EColour colour )
	{
		if (_teamPlayer != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamPlayer[f]._colour != colour)
				{
					continue;
				}

				return (f == _indexActiveTeamPlayer);
			}
		}

		if (_teamEnemy != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamEnemy[f]._colour != colour)
				{
					continue;
				}

				return (f == _indexActiveTeamEnemy);
			}
		}

		return false;
	}

	/// <summary>
	/// Leaves fighter null and logs a warning when no slot in either team has the colour.
	/// </summary>
	public void GetFighterFromColour( GameDefines.EColour colour, out ActorFighter fighter )
	{
		fighter = null;

		if (_teamPlayer != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamPlayer[f]._colour != colour)
				{
					continue;
				}

				fighter = _teamPlayer[f]._fighter;

				return;
			}
		}

		if (_teamEnemy != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}
				else
				if (_teamEnemy[f]._colour != colour)
				{
					continue;
				}

				fighter = _teamEnemy[f]._fighter;

				return;
			}
		}

		Debug.LogWarning( "ManagerFight::GetFighterFromColour - fighter not found for colour: " + colour );
	}

	/// <summary>
	/// Yields no fighter once the fight has a winner. Allegiances other than PLAYER read the enemy
	/// team.
	/// </summary>
	public void GetFighterCurrentlyActive( EAllegiance allegiance, out ActorFighter fighter )
	{
		fighter = null;

		if (_pHasFinished == true)
		{
			return;
		}

		if (allegiance == EAllegiance.PLAYER)
		{
			if (_teamPlayer == null)
			{
				return;
			}
			else
			if (_indexActiveTeamPlayer >= _teamPlayer.Count)
			{
				return;
			}
			else
			if (_teamPlayer[_indexActiveTeamPlayer] == null)
			{
				return;
			}

			fighter = _teamPlayer[_indexActiveTeamPlayer]._fighter;
		}
		else
		{
			if (_teamEnemy == null)
			{
				return;
			}
			else
			if (_indexActiveTeamEnemy >= _teamEnemy.Count)
			{
				return;
			}
			else
			if (_teamEnemy[_indexActiveTeamEnemy] == null)
			{
				return;
			}

			fighter = _teamEnemy[_indexActiveTeamEnemy]._fighter;
		}
	}

	/// <summary>
	/// Returns -1 after the fight is finished, or when the team, slot or fighter is missing.
	/// Non-PLAYER allegiances read the enemy team.
	/// </summary>
	public int GetActorIdCurrentlyActive( EAllegiance allegiance )
	{
		if (_pHasFinished == true)
		{
			return -1;
		}
		else
		if (allegiance == EAllegiance.PLAYER)
		{
			if (_teamPlayer == null)
			{
				return -1;
			}
			else
			if (_indexActiveTeamPlayer >= _teamPlayer.Count)
			{
				return -1;
			}
			else
			if (_teamPlayer[_indexActiveTeamPlayer] == null)
			{
				return -1;
			}
			else
			if (_teamPlayer[_indexActiveTeamPlayer]._fighter == null)
			{
				return -1;
			}

			return _teamPlayer[_indexActiveTeamPlayer]._fighter._pIdActor;
		}
		else
		{
			if (_teamEnemy == null)
			{
				return -1;
			}
			else
			if (_indexActiveTeamEnemy >= _teamEnemy.Count)
			{
				return -1;
			}
			else
			if (_teamEnemy[_indexActiveTeamEnemy] == null)
			{
				return -1;
			}
			else
			if (_teamEnemy[_indexActiveTeamEnemy]._fighter == null)
			{
				return -1;
			}

			return _teamEnemy[_indexActiveTeamEnemy]._fighter._pIdActor;
		}
	}

	/// <summary>
	/// Returns the raw health of the fighter with this colour, or 0 when that actor reports it is
	/// not alive or no fighter matches.
	/// </summary>
	public float GetFighterHealthValueFromColour( GameDefines.EColour colour )
	{
		if (_teamPlayer != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}
				else if (_teamPlayer[f]._colour != colour)
				{
					continue;
				}
				else
				if (_teamPlayer[f]._fighter._pIsAlive == false)
				{
					// This reads the actor's own _pIsAlive and not the slot's _dead flag, so a
					// fighter the actor reports as not alive reads as 0 before OnTeamMemberDeath
					// has run.
					return 0f;
				}

				return _teamPlayer[f]._fighter._pHealth;
			}
		}

		if (_teamEnemy != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}
				else 
				if (_teamEnemy[f]._colour != colour)
				{
					continue;
				}
				else
				if (_teamEnemy[f]._fighter._pIsAlive == false)
				{
					return 0f;
				}

				return _teamEnemy[f]._fighter._pHealth;
			}
		}

		Debug.LogWarning( "ManagerFight::GetFighterHealthValueFromColour - fighter not found for colour: " + colour );

		return 0f;
	}

	/// <summary>
	/// Same search as the raw health lookup, but it returns the actor's normalised health.
	/// </summary>
	public float GetFighterHealthPercentFromColour( GameDefines.EColour colour )
	{
		if (_teamPlayer != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}
				else if (_teamPlayer[f]._colour != colour)
				{
					continue;
				}
				else
				if (_teamPlayer[f]._fighter._pIsAlive == false)
				{
					return 0f;
				}

				return _teamPlayer[f]._fighter._pHealthNormalised;
			}
		}

		if (_teamEnemy != null)
		{
			// bail if we didn't init properly
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}
				else 
				if (_teamEnemy[f]._colour != colour)
				{
					continue;
				}
				else
				if (_teamEnemy[f]._fighter._pIsAlive == false)
				{
					return 0f;
				}

				return _teamEnemy[f]._fighter._pHealthNormalised;
			}
		}

		Debug.LogWarning( "ManagerFight::GetFighterHealthPercentFromColour - fighter not found for colour: " + colour );

		return 0f;
	}

	/// <summary>
	/// Counts slots, dead ones included. NEUTRAL returns 0.
	/// </summary>
	public int GetNumTeamMembers( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			if (_teamPlayer == null)
			{
				return 0;
			}

			return _teamPlayer.Count;
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			if (_teamEnemy == null)
			{
				return 0;
			}

			return _teamEnemy.Count;
		}
		
		return 0;
	}

	public float GetSuperValueForTeam( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			return _superBarPlayer;
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			return _superBarEnemy;
		}

		return 0f;
	}

	/// <summary>
	/// Any allegiance other than PLAYER resets the enemy bar. The active flag is left alone, and
	/// UpdateSuperValues turns it off on its next pass because the bar is 0.
	/// </summary>
	public void ResetSuperValueForTeam( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			_superBarPlayer = 0f;
		}
		else
		{
			_superBarEnemy = 0;
		}
	}

	/// <summary>
	/// For example, an enemy bar of 75 gives 0.75. NEUTRAL returns 0.
	/// </summary>
	public float GetSuperValueForTeamNormalised( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			return (_superBarPlayer * VALUE_SUPER_BAR_MAX_INV);
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			return (_superBarEnemy * VALUE_SUPER_BAR_MAX_INV);
		}

		return 0f;
	}

	/// <summary>
	/// True from the frame a bar reaches full until it drains back to 0.
	/// </summary>
	public bool IsSuperActive( EAllegiance allegiance )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			return _superActivePlayer;
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			return _superActiveEnemy;
		}

		return false;
	}

	/// <summary>
	/// Only the active slot of each team is checked. CheckAndExitForSpecialTeam uses this to hold
	/// off an exit while a swap animation is still running.
	/// </summary>
	public bool IsAnyFighterSwapping()
	{
		if (_teamPlayer != null &&
			_indexActiveTeamPlayer < _teamPlayer.Count &&
			_teamPlayer[_indexActiveTeamPlayer] != null &&
			_teamPlayer[_indexActiveTeamPlayer]._fighter != null &&
			_teamPlayer[_indexActiveTeamPlayer]._fighter._pIsSwapping == true)
		{
			return true;
		}
		else
		if (_teamEnemy != null &&
			_indexActiveTeamEnemy < _teamEnemy.Count &&
			_teamEnemy[_indexActiveTeamEnemy] != null &&
			_teamEnemy[_indexActiveTeamEnemy]._fighter != null &&
			_teamEnemy[_indexActiveTeamEnemy]._fighter._pIsSwapping == true)
		{
			return true;
		}

		return false;
	}

	#region Mutators
	/// <summary>
	/// Queues an exit for Update to handle. It is accepted only while a special move is active and
	/// a fight is loaded. Allegiances other than PLAYER queue the enemy exit.
	/// </summary>
	public void RegisterExitForSpecialMoveRequest( EAllegiance allegiance )
	{
		// not in special
		if (GameDefines.GlobalDefines._pSpecialMoveActive == false)
		{
			return;
		}

		if (_inFightScene == false)
		{
			return;
		}

		if (allegiance == EAllegiance.PLAYER)
		{
			if (_teamPlayer == null)
			{
				return;
			}

			_exitTeamPlayer = true;
		}
		else
		{
			if (_teamEnemy == null)
			{
				return;
			}

			_exitTeamEnemy = true;
		}
	}

	/// <summary>
	/// Puts the fighter stored by the last special-move exit back into the fight and clears the
	/// reference, so a second call does nothing.
	/// </summary>
	public void RegisterReEnterFromSpecialMoveRequest()
	{
		if (_fighterLeadingspecialMove == null)
		{
			return;
		}

		_fighterLeadingspecialMove._pIsFighting = true;
		_fighterLeadingspecialMove.OnSwapIn();
		_fighterLeadingspecialMove = null;
	}

	/// <summary>
	/// Queues a swap for Update. It is ignored during a special move, outside a fight, or when the
	/// team has one member or fewer, since there is no one to swap to.
	/// </summary>
	public void RegisterSwapRequest( EAllegiance allegiance )
	{
		// no swapping in special mode
		if (GameDefines.GlobalDefines._pSpecialMoveActive == true)
		{
			return;
		}

		if (_inFightScene == false)
		{
			return;
		}

		if (allegiance == EAllegiance.PLAYER)
		{
			if (_teamPlayer == null)
			{
				return;
			}

			if (_teamPlayer.Count <= 1)
			{
				return;
			}

			_swapTeamPlayer = true;
		}
		else
		{
			if (_teamEnemy == null)
			{
				return;
			}

			if (_teamEnemy.Count <= 1)
			{
				return;
			}

			_swapTeamEnemy = true;
		}
	}

	/// <summary>
	/// Passes the death on to OnTeamMemberDeath with that team's list. NEUTRAL is ignored.
	/// </summary>
	public void RegisterTeamMemberDeath( EAllegiance allegiance, int idActorFighter )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			OnTeamMemberDeath( ref _teamPlayer, idActorFighter, true );
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			OnTeamMemberDeath( ref _teamEnemy, idActorFighter, false );
		}
	}

	/// <summary>
	/// Adds the amount to the team's bar, capped at VALUE_SUPER_BAR_MAX; for example, 80 + 30 gives
	/// 100. The pickup event fires for every allegiance, NEUTRAL included.
	/// </summary>
	public void RegisterSuperCollected( int idActorBase, EAllegiance allegiance, float amount )
	{
		if (allegiance == EAllegiance.PLAYER)
		{
			_superBarPlayer = Mathf.Min( VALUE_SUPER_BAR_MAX, _superBarPlayer + amount );
		}
		else
		if (allegiance == EAllegiance.ENEMY)
		{
			_superBarEnemy = Mathf.Min( VALUE_SUPER_BAR_MAX, _superBarEnemy + amount );
		}

		if (_onCollectedPickUp != null)
		{
			_onCollectedPickUp( idActorBase );
		}
	}

	/// <summary>
	/// Passes only the collector's id on to the weapon listeners.
	/// </summary>
	public void RegisterWeaponCollected( int idActorBase, EAllegiance allegiance )
	{
		if (_onCollectedWeapon != null)
		{
			_onCollectedWeapon( idActorBase );
		}
	}

	/// <summary>
	/// Rebuilds both lists from the global fighter table, which is indexed by the EFighters value.
	/// A fighter is kept only if its entry exists, its _marvel flag matches the current one, its
	/// _releaseId is not above the current release, and it has its own select panel. Kept fighters
	/// are split by their _hero flag.
	/// </summary>
	public void PopulateListsOfAllHerosAndVillansInRelease()
	{
		// no lists setup yet, bail
		if (_heros == null)
		{
			_heros = new List<GameDefines.EFighters>(32);
		}

		if (_villans == null)
		{
			_villans = new List<GameDefines.EFighters>(32);
		}

		if (_heros == null)
		{
			return;
		}

		if (_villans == null)
		{
			return;
		}

		// Both lists are cleared first so repeated calls rebuild them rather than adding
		// duplicates.
		_heros.Clear();
		_villans.Clear();

		// Check each enum in the fighter data and split villans and heros
		for (int f = 0, fnum = (int)GameDefines.EFighters.NUM_FIGHTERS; f < fnum; ++f)
		{
			if (GameDefines.GlobalDefines._fighters[f] == null)
			{
				continue;
			}
			// make sure they are supposed to appear for this release
			else
			if (GameDefines.GlobalDefines._fighters[f]._marvel != GameDefines.GlobalDefines._pMarvel)
			{
				continue;
			}
			else
			if (GameDefines.GlobalDefines._fighters[f]._releaseId > GameDefines.GlobalDefines._pReleaseId)
			{
				continue;
			}
			else
			if (GameDefines.GlobalDefines._fighters[f]._hasOwnSelectPanel == false)
			{
				continue;
			}

			if (GameDefines.GlobalDefines._fighters[f]._hero == true)
			{
				_heros.Add( GameDefines.GlobalDefines._fighters[f]._type );
			}
			else
			{
				_villans.Add( GameDefines.GlobalDefines._fighters[f]._type );
			}
		}
	}

	/// <summary>
	/// Fills the caller's list with type slots, player slots first. The NEUTRAL default adds all
	/// six, PLAYER only the player three and ENEMY only the enemy three. Slots are copied as
	/// stored, so an unvalidated slot still reads NUM_FIGHTERS.
	/// </summary>
	public void PopulateListOfFighters( ref List<GameDefines.EFighters> list, EAllegiance allegiance = EAllegiance.NEUTRAL )
	{
		if (list == null)
		{
			return;
		}

		list.Clear();

		// NEUTRAL passes both tests, which is how the default returns both teams.
		if (allegiance != EAllegiance.ENEMY)
		{
			list.Add( _pTeamPlayer1 );
			list.Add( _pTeamPlayer2 );
			list.Add( _pTeamPlayer3 );
		}

		if (allegiance != EAllegiance.PLAYER)
		{
			list.Add( _pTeamEnemy1 );
			list.Add( _pTeamEnemy2 );
			list.Add( _pTeamEnemy3 );
		}
	}

	/// <summary>
	/// Like PopulateListOfFighters, but it reads the loaded teams and leaves out slots flagged
	/// _dead. Before LoadOutFight or after ShutDownFight the lists are empty, so the result is
	/// empty.
	/// </summary>
	public void PopulateListOfAliveFighters( ref List<GameDefines.EFighters> list, EAllegiance allegiance = EAllegiance.NEUTRAL )
	{
		if (list == null)
		{
			return;
		}

		list.Clear();

		if (allegiance != EAllegiance.ENEMY)
		{
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f] == null)
				{
					continue;
				}

				// don't add dead ones
				if (_teamPlayer[f]._dead == true)
				{
					continue;
				}

				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}

				list.Add( _teamPlayer[f]._fighter._pTypeFighter );
			}
		}

		if (allegiance != EAllegiance.PLAYER)
		{
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f] == null)
				{
					continue;
				}

				// don't add dead ones
				if (_teamEnemy[f]._dead == true)
				{
					continue;
				}

				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}

				list.Add( _teamEnemy[f]._fighter._pTypeFighter );
			}
		}
	}

	/// <summary>
	/// Asks each loaded fighter in both teams to create its own pooled objects, so it must run
	/// after LoadOutFight has filled the teams.
	/// </summary>
	public void PopulateFighterSpecificPoolObjects()
	{
		if (_teamPlayer != null)
		{
			for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
			{
				if (_teamPlayer[f] == null)
				{
					continue;
				}

				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}

				_teamPlayer[f]._fighter.PopulateFighterSpecificPoolObjects();
			}
		}

		if (_teamEnemy != null)
		{
			for (int f = 0, num = _teamEnemy.Count; f < num; ++f)
			{
				if (_teamEnemy[f] == null)
				{
					continue;
				}

				if (_teamEnemy[f]._fighter == null)
				{
					continue;
				}

				_teamEnemy[f]._fighter.PopulateFighterSpecificPoolObjects();
			}
		}
	}

	/// <summary>
	/// Counts player-team slots not flagged _dead. The enemy team is not counted.
	/// </summary>
	public int GetTeamMembersAlive()
	{
		int result = 0;

		for (int f = 0, num = _teamPlayer.Count; f < num; ++f)
		{
			if (_teamPlayer[f]._dead == false)
			{
				result++;
			}
		}

		return result;
	}

	/// <summary>
	/// The global table's _hero flag for the type decides which team is searched. If no loaded
	/// fighter has the type, the result is true.
	/// </summary>
	public bool IsFighterDead( GameDefines.EFighters type )
	{
		if (GameDefines.GlobalDefines._fighters[(int)type]._hero == true)
		{
			for (int f = 0, tnum = _teamPlayer.Count; f < tnum; ++f)
			{
				if (_teamPlayer[f] == null)
				{
					continue;
				}

				if (_teamPlayer[f]._fighter == null)
				{
					continue;
				}

				if (_teamPlayer[f]._fighter._pTypeFighter != type)
				{
					continue;
				}

				return _teamPlayer[f]._dead;
			}
		}
		else
		{
			for (int f = 0, tnum = _teamEnemy.Count; f < tnum; ++f)
			{
				if (_teamEnemy[f] == null)
				{
					continue;
				}

				if (_teamEnemy[f]._dead == true)
				{
					continue;
				}

				if (_teamEnemy[f]._fighter._pTypeFighter != type)
				{
					continue;
				}

				return _teamEnemy[f]._dead;
			}
		}

		return true;
	}
	#endregion // Mutators

	#region App Functionality
	/// <summary>
	/// Tries to bring in the next living member. It returns false only when the outgoing fighter is
	/// alive and not yet in base movement or cannot start idle, and Update then retries the swap
	/// next frame. Every other outcome returns true, whether the swap happened or was abandoned,
	/// which clears the request.
	/// </summary>
	private bool CheckAndSwapTeam( ref List<FighterData> team, ref int indexActive, bool playerTeam )
	{
		if (team == null)
		{
			return true;
		}

		if (team.Count <= 1)
		{
			return true;
		}

		if (indexActive >= team.Count)
		{
			return true;
		}

		if (team[indexActive]._fighter == null)
		{
			return true;
		}

		// get the next alive/playing fighter
		int fail = 1;
		// The do-while steps forward with wraparound, and fail caps it at Count-1 other slots. For
		// example, with 3 members and active 0 it checks slots 1 and then 2. If both are dead it
		// stops on 2, and the _pIsAlive test below abandons the swap.
		int next = indexActive;

		// go through the team looking for next alive/playing fighter
		do
		{
			next++;
			fail++;

			if (next >= team.Count)
			{
				next = 0;
			}

			// found our next one?
			if (team[next]._dead == false)
			{
				break;
			}
		}
		while (fail < team.Count);

		// no change?  bail
		if (next == indexActive)
		{
			// The search can land back on the active index, for example when walking past the end
			// wraps to 0 with index 0 active, and then there is nothing to swap to.
			return true;
		}

		if (team[next]._fighter == null)
		{
			return true;
		}

		if (team[next]._fighter._pIsSwapping == true)
		{
			return true;
		}

		// if the next guy isn't alive, bail
		if (team[next]._fighter._pIsAlive == false)
		{
			return true;
		}

		// if the active guy isn't dead, we'll need to wait for him to be back in position
		if (team[indexActive]._dead == false)
		{
			// A living outgoing fighter must be in the base movement animator state and accept the
			// idle move before it is swapped out. A dead one skips this and is replaced at once.
			if (team[indexActive]._fighter._pMovementSystem != null &&
				team[indexActive]._fighter._pController != null)
			{
				if (team[indexActive]._fighter._pController.IsInAnimatorState( GameDefines.GlobalDefines.ANIM_STATE_BASE_MOVEMENT, GameDefines.GlobalDefines.ANIM_LAYERINDEX_BASE ) == false)
				{
					return false;
				}

				if (team[indexActive]._fighter._pMovementSystem.PlayMove( (uint)GameDefines.GlobalDefines.AnimationIds.STD_CHARACTER_IDLE, true, false ) == false)
				{
					return false;
				}

				team[indexActive]._fighter._pIsPlayer = false;
				team[indexActive]._fighter.OnSwapOut();
			}
		}

		// move to start position - get manager positions
		if (playerTeam == true)
		{
			// The incoming fighter takes the outgoing fighter's facing, and the tracked position
			// transform is moved to it. Only the player team switches _pIsPlayer, so control
			// follows the swap.
			team[next]._fighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapPlayer, team[indexActive]._fighter._pForward );
			team[next]._fighter._pIsPlayer = true;
			ManagerPositions._pInstance._pTeamPosActualPlayer = team[next]._fighter.transform;
		}
		else
		{
			team[next]._fighter.Teleport( ManagerPositions._pInstance._pTeamPosSwapEnemy, team[indexActive]._fighter._pForward );
			ManagerPositions._pInstance._pTeamPosActualEnemy = team[next]._fighter.transform;
		}

		team[next]._fighter._pIsFighting = true;
		team[next]._fighter.OnSwapIn();

		if (team[next]._fighter._pMovementSystem != null)
		{
			team[next]._fighter._pMovementSystem.PlayMove( (uint)GameDefines.GlobalDefines.AnimationIds.STD_CHARACTER_SPAWN, true, false );
		}

		// The index is a ref, so this writes straight into _indexActiveTeamPlayer or
		// _indexActiveTeamEnemy.
		indexActive = next;

		return true;
	}

	/// <summary>
	/// Steps the active fighter out for a special move. Like the swap, it returns false to be
	/// retried while a swap is in progress or the fighter is not yet in base movement or idle, and
	/// true once done or when there is nothing to exit.
	/// </summary>
	private bool CheckAndExitForSpecialTeam( ref List<FighterData> team, ref int indexActive )
	{
		// no exiting if we're swapping, but we'll return true until we've dealt with this exit
		if (IsAnyFighterSwapping() == true)
		{
			// Returning false keeps the exit flag raised in Update, so the exit runs once the swap
			// has finished.
			return false;
		}

		if (team == null)
		{
			return true;
		}

		if (indexActive >= team.Count)
		{
			return true;
		}

		if (team[indexActive]._fighter == null)
		{
			return true;
		}

		if (team[indexActive]._fighter._pMovementSystem != null &&
			team[indexActive]._fighter._pController != null)
		{
			if (team[indexActive]._fighter._pController.IsInAnimatorState( GameDefines.GlobalDefines.ANIM_STATE_BASE_MOVEMENT, GameDefines.GlobalDefines.ANIM_LAYERINDEX_BASE ) == false)
			{
				return false;
			}

			if (team[indexActive]._fighter._pMovementSystem.PlayMove( (uint)GameDefines.GlobalDefines.AnimationIds.STD_CHARACTER_IDLE, true, false ) == false)
			{
				return false;
			}

			// Stored so RegisterReEnterFromSpecialMoveRequest can bring this fighter back. If its
			// movement system or controller is missing, the exit counts as done without storing
			// anyone.
			_fighterLeadingspecialMove = team[indexActive]._fighter;
			team[indexActive]._fighter.OnSwapOut();
		}
	
		return true;
	}

	// is this fighter dead?
	private void OnTeamMemberDeath( ref List<FighterData> team, int idActorFighter, bool playerTeam )
	{
		// Finds the dying member by _pIdActorFighter while checking whether any other member is
		// still not dead, then flags it dead. If others remain it swaps straight away; otherwise
		// the other side wins. An unknown id only logs a warning.
		if (team == null)
		{
			return;
		}

		if (team.Count <= 0)
		{
			return;
		}

		// set the fighter to dead
		bool anyAlive = false;
		// Cleared before the search so a failed lookup is detected by the null check below rather
		// than reusing data from an earlier call.
		_dummyFighterData = null;

		for (int f = 0, num = team.Count; f < num; ++f)
		{
			if (team[f]._fighter == null)
			{
				continue;
			}

			// The dying member is left out of the alive count, so a team whose last living member
			// dies finishes the fight even though that slot is not yet flagged.
			if (team[f]._fighter._pIdActorFighter == idActorFighter)
			{
				_dummyFighterData = team[f];
			}
			else
			if (team[f]._dead == false)
			{
				anyAlive = true;
			}
		}

		if (_dummyFighterData == null)
		{
			Debug.LogWarning( "ManagerFight::OnTeamMemberDeath - fighter not found: " + idActorFighter );
			return;
		}

		if (playerTeam == false &&
		  GameDefines.GlobalDefines._pSpecialMoveActive == false)
		{
			// On an enemy death outside a special move, this reads the weapon held by the player's
			// active fighter and sets the global drumstick flag when it is a DRUMSTICK.
			ActorWeapon killWeapon = _teamPlayer[_indexActiveTeamPlayer]._fighter._pWeapon;

			if (killWeapon != null)
			{
				Debug.LogError( "kill weapon: " + killWeapon._type );

				if (killWeapon._type == GameDefines.EWeaponType.DRUMSTICK)
				{
					GameDefines.GlobalDefines._drumStickKill = true;
				}
			}
		}

		// start death sfx
		if (SFXTriggerManager.Instance != null)
		{
			SFXTriggerManager.Instance.Fire( SFX_POP, null );
		}

		// Flagged before the swap so CheckAndSwapTeam treats a dying active fighter as already out
		// and skips waiting on its animation.
		_dummyFighterData._dead = true;

		// swap if possible
		if (anyAlive == true)
		{
			if (playerTeam == true)
			{
				CheckAndSwapTeam( ref team, ref _indexActiveTeamPlayer, playerTeam );
			}
			else
			{
				CheckAndSwapTeam( ref team, ref _indexActiveTeamEnemy, playerTeam );
			}
		}
		else
		{
			// The losing side is the team that just died, so the winner is the opposite team.
			OnFightFinish( playerTeam == true ? EAllegiance.ENEMY : EAllegiance.PLAYER );
		}
	}

	/// <summary>
	/// Each team's bar is handled on its own. Reaching full turns super on and plays the full
	/// sound. While super is on, the bar drains at RATE_SUPER_BAR_DECREASE per second, and hitting
	/// 0 turns it off. The frame super switches on does not drain.
	/// </summary>
	private void UpdateSuperValues()
	{
		if (_superActivePlayer == false)
		{
			if (_superBarPlayer >= VALUE_SUPER_BAR_MAX)
			{
				_superActivePlayer = true;

				// special collection sound
				if (SFXTriggerManager.Instance != null)
				{
					SFXTriggerManager.Instance.Fire( SFX_SPECIAL_FULL, null );
				}
			}
		}
		else
		if (_superActivePlayer == true)
		{
			if (GameDefines.GlobalDefines._pTutorialActive == false)
			{
				// The player bar does not drain while the tutorial is active, so super stays on.
				// For example, 100 at 10 per second over a 0.02 s frame drops by 0.2.
				_superBarPlayer = Mathf.Max( 0f, _superBarPlayer - (RATE_SUPER_BAR_DECREASE * Time.deltaTime) );

				if (_superBarPlayer <= 0f)
				{
					_superActivePlayer = false;
				}
			}
		}

		if (_superActiveEnemy == false)
		{
			if (_superBarEnemy >= VALUE_SUPER_BAR_MAX)
			{
				_superActiveEnemy = true;

				// special collection sound
				if (SFXTriggerManager.Instance != null)
				{
					SFXTriggerManager.Instance.Fire( SFX_SPECIAL_FULL, null );
				}
			}
		}
		else
		if (_superActiveEnemy == true)
		{
			// The enemy bar drains even during the tutorial.
			_superBarEnemy = Mathf.Max( 0f, _superBarEnemy - (RATE_SUPER_BAR_DECREASE * Time.deltaTime) );

			if (_superBarEnemy <= 0f)
			{
				_superActiveEnemy = false;
			}
		}
	}

	/// <summary>
	/// NUM_FIGHTERS serves as the unselected marker. Each unset slot logs a warning and falls back
	/// to DEV_FIGHTER_MINIFIG, so LoadOutFight always asks the pool for a real type.
	/// </summary>
	private void ValidateFighters()
	{
		// check to see if they were loaded in before, otherwise use the defaults
		if (_teamPlayer1 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Player team 1" );
			_teamPlayer1 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}

		if (_teamPlayer2 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Player team 2" );
			_teamPlayer2 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}

		if (_teamPlayer3 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Player team 3" );
			_teamPlayer3 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}

		if (_teamEnemy1 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Enamy team 1" );
			_teamEnemy1 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}

		if (_teamEnemy2 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Enemy team 2" );
			_teamEnemy2 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}

		if (_teamEnemy3 == GameDefines.EFighters.NUM_FIGHTERS)
		{
			Debug.LogWarning( "ManagerFight::LoadOutFight - no fighter selected for Enemy team 3" );
			_teamEnemy3 = GameDefines.EFighters.DEV_FIGHTER_MINIFIG;
		}
	}

	/// <summary>
	/// Records the winner once. Later calls are ignored by the finished check, so the difficulty
	/// manager hears about each fight only once.
	/// </summary>
	private void OnFightFinish( EAllegiance winningSide )
	{
		if (_pHasFinished) return;
		_winningSide = winningSide;

		// notify the difficulty controller
		ManagerDifficulty._pInstance.OnFightComplete( winningSide == EAllegiance.PLAYER );
	}
	#endregion // App Functionality
}
