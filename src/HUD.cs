/*
 * Runs the in-fight heads-up display. Each time it is shown, it resets a 3-2-1 countdown and
 * builds one FighterCharacter panel per team slot for each side. It freezes Time.timeScale on its
 * first Update, and only the countdown's last tween callback sets it back to 1. Every Update then
 * reads ManagerFight for health, super meter, and active and knocked-out fighters, and rotates the
 * panel layout when the tracked fighter is no longer active. When the fight ends it shows a win or
 * lose message, waits three seconds and follows the GameOver link, while FixedUpdate publishes the
 * super bars' positions as game-world points.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HUD : ProjectScreenBase
{
	/// <summary>
	/// Panel pools for each team. They are kept across showings, so SetFighters and SetEnemies only
	/// create or destroy the difference from NUM_FIGHTERS_PER_TEAM.
	/// </summary>
	private List<FighterCharacter> _fighterCharacters = new List<FighterCharacter>();
	private List<FighterCharacter> _enemyCharacters = new List<FighterCharacter>();

	/// <summary>
	/// Indexed by a panel's _fighterIndex in CheckActiveFighters to ask ManagerFight whether that
	/// colour's fighter is active.
	/// </summary>
	private List<GameDefines.EColour> _fighterColors = new List<GameDefines.EColour>(GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
	{
		GameDefines.EColour.BLUE,
		GameDefines.EColour.GREEN,
		GameDefines.EColour.YELLOW,
	};
	private List<GameDefines.EColour> _enemyColors = new List<GameDefines.EColour>(GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
	{
		GameDefines.EColour.RED,
		GameDefines.EColour.ORANGE,
		GameDefines.EColour.PURPLE,
	};

	/// <summary>
	/// Index into the panel list of the fighter shown in front. ChangeIndex advances it and wraps
	/// it to 0 at NUM_FIGHTERS_PER_TEAM.
	/// </summary>
	private int _currentIndex = 0;
	private int _enemyIndex = 0;

	private Camera _cameraHud;
	public Camera _pCameraHud
	{
		// Fetched lazily from the children on first use and cached. It stays null, and is looked
		// up again on every access, if no child camera exists.
		get
		{
			if (_cameraHud == null)
			{
				_cameraHud = transform.GetComponentInChildren<Camera>();
			}

			return _cameraHud;
		}
	}

	/// <summary>
	/// Half-range of the random per-frame offset applied to the swap button while the player's
	/// super is active.
	/// </summary>
	private const float BUZZ_MAGNITUDE = 5.0f;

	public UILabel _finishMessage;

	public GameObject[] _mobileControls;

	/// <summary>
	/// Ensures the finish tracking, message and timer start only once per fight. OnShowScreen
	/// clears it.
	/// </summary>
	private bool _hadFinished = false;

	private const float TIME_SHOW_FINISHMESSAGE = 3.0f;
	/// <summary>
	/// Viewport depth used when turning a HUD point into a game-camera world point in
	/// UpdateStudCollectionPositions.
	/// </summary>
	private const float OFFSET_STUD_COLLECTION_POS = 2.0f;

	public GameObject _fighterCharacterPrefab;
	public UIWidget _fightersContainer;

	public UIWidget[] _fighterPositions;
	public UIWidget[] _enemyPositions;

	public UISprite[] _tutorialMarkers;
	
	public UISprite[] _tutorialMarkersWeb;

	public UILabel _tutorialTitle;
	public UILabel _tutorialSubTitle;

	/// <summary>
	/// Indexed by tutorial stage. Entry 0 is string.Empty, so it only gets a subtitle if it differs
	/// from _cEmptyString.
	/// </summary>
	private readonly string[] LOCAL_TEXT_ID_TUTORIAL =
	new string[] {
		string.Empty,
		"Tutorial.Movement",
		"Tutorial.Jump",
		"Tutorial.Attack",
		"Tutorial.Charge",
		"Tutorial.Swap",
		"Tutorial.Studs",
		"Tutorial.Super",
	};

    public UILabel _countdownText;
    public UISprite _countdownFinal;

    public TweenScale _countdownTween;
    public TweenScale _countdownTweenFinal;


    /// <summary>
    /// Countdown step. Values 1 to 3 show "3", "2" and "1", 4 shows the final sprite, and 0 means
    /// the countdown is done.
    /// </summary>
    private int _countDownState = 1;

    /// <summary>
    /// A negative value means no exit is pending. Once the fight ends it is set to
    /// TIME_SHOW_FINISHMESSAGE and counted down in Update.
    /// </summary>
    private float _finishTimer = -1.0f;

	/// <summary>
	/// Set on show so the next Update only freezes time and returns, leaving the countdown to
	/// restore it.
	/// </summary>
	private bool _firstUpdateSinceShown = false;

	public UISprite[] _superBarFXPlayer;
	public UISprite[] _superBarFXEnemy;
	
	public UISprite _fxButtonLightning;
	public UISprite _buttonIconSwap;
	public UISprite _buttonIconPower;

	public UISprite _enemyHealthProgress;
	public UISprite _enemySuperProgress;

	public UILabel _fighterScoreLabel;
	
	public UISprite _fighterHealthProgress;
	public UISprite _fighterSuperProgress;

	public TweenColor _tweenSuperProgress;

	public UIButton _swapButton;

	public float _transitionTime;

	public Easing.EaseType _easeType;

	private const string LOCAL_TEXT_ID_PLAYERWON = "Hud.Win";
	private const string LOCAL_TEXT_ID_PLAYERLOST = "Hud.Lose";

	private const string TRACKER_ID_PLAYERWON = "PlayerWin";
	private const string TRACKER_ID_PLAYERLOST = "PlayerLose";

	/// <summary>
	/// Recomputed every FixedUpdate and left at Vector3.zero when either camera is missing.
	/// </summary>
	private Vector3 _studPosPlayerWorldSpace = Vector3.zero;
	public Vector3 _pPosStudCollectionPlayer { get { return _studPosPlayerWorldSpace; } }

	private Vector3 _studPosEnemyWorldSpace = Vector3.zero;
	public Vector3 _pPosStudCollectionEnemy { get { return _studPosEnemyWorldSpace; } }

	public void Back()
	{
        // Exits with no delay, then follows the flow link once the exit callback fires.
        ExitScreen(() =>
        {
            Facades<FlowFacade>.Instance.FollowLink("GameOver");

        }, 0.0f
        );
	}

	public void Pause()
	{
		Navigate("Paused");
	}

	/// <summary>
	/// Logs the tag tracking only when the tracking facade exists, then injects a one-frame-style
	/// SWAP input at full value for the player.
	/// </summary>
	public void Swap()
	{
		if(Facades<TrackingFacade>.Instance != null)
		{
			Facades<TrackingFacade>.Instance.LogEvent("ButtonTag");
			Facades<TrackingFacade>.Instance.LogMetric("Tag", "Button");
		}
		InputHandlerFighter.SetInputPlayer(EInput.SWAP, 1.0f);
	}

	/// <summary>
	/// Clears all tutorial UI first, then shows only the web marker for this stage. The stage must
	/// be non-negative, and values past either array's end are skipped for that array. The title is
	/// set only if the subtitle label exists and the stage has a text ID.
	/// </summary>
	public void RegisterTutorialStage(int stage)
	{
		ClearTutorial();
		PersonalLogs.KayLog("<color=#f0f>TUTORIAL STAGE:</color>" + stage);
		if (stage < _tutorialMarkersWeb.Length)
		{
			_tutorialMarkersWeb[stage].gameObject.SetActive(true);
		}
		if (_tutorialSubTitle != null && stage < LOCAL_TEXT_ID_TUTORIAL.Length)
		{
			if (_tutorialTitle != null && LocalisationFacade.Instance != null)
			{
				_tutorialTitle.gameObject.SetActive(true);
				_tutorialTitle.text = LocalisationFacade.Instance.GetString("Tutorial.Title");
			}

			if (LOCAL_TEXT_ID_TUTORIAL[stage] != GameDefines.GlobalDefines._cEmptyString && Facades<LocalisationFacade>.Instance != null)
			{
				_tutorialSubTitle.text = Facades<LocalisationFacade>.Instance.GetString(LOCAL_TEXT_ID_TUTORIAL[stage]);
			}
		}

	}

	public void ClearTutorial()
	{
		if (_tutorialTitle != null)
		{
			_tutorialTitle.gameObject.SetActive(false);
		}

		if (_tutorialSubTitle != null)
		{
			_tutorialSubTitle.text = GameDefines.GlobalDefines._cEmptyString;
		}

		for (int i = 0; i < _tutorialMarkers.Length; i++)
		{
			_tutorialMarkers[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < _tutorialMarkersWeb.Length; i++)
		{
			_tutorialMarkersWeb[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the countdown's initial state before the panels are built. SetPanelPositions runs after
	/// SetFighters and SetEnemies because it needs the resized lists and their _fighterIndex
	/// values.
	/// </summary>
	protected override void OnShowScreen()
	{
		_firstUpdateSinceShown = true;

        _countDownState = 1;
        _countdownText.text = "3";
        _finishTimer = -1.0f;

        _countdownTweenFinal.enabled = false;
        _countdownFinal.enabled = false;
        _countdownText.enabled = true;
        _countdownTween.ResetToBeginning();
        _countdownTween.PlayForward();
		ClearTutorial();

		if(_tweenSuperProgress != null)
		{
			_tweenSuperProgress.ResetToBeginning();
			_tweenSuperProgress.enabled = false;
		}
		SetFighters();
		SetEnemies();
		// The 0.2 transition slides the panels into place even on the first showing.
		SetPanelPositions(0.2f, EAllegiance.PLAYER, "#F00");
		SetPanelPositions(0.2f, EAllegiance.ENEMY, "#00f");
		
		_showMobileControls = GameDefines.GlobalDefines.IS_MOBILE;

		_hadFinished = false;
		if(_finishMessage != null)
		{
			_finishMessage.gameObject.SetActive(false);
		}

		if(_mobileControls != null)
		{
			for (int i = 0; i < _mobileControls.Length; i++)
			{
				if (_mobileControls[i] == null) continue;
				_mobileControls[i].SetActive(_showMobileControls);
			}
		}


		// The base call comes last, after every widget has been reset.
		base.OnShowScreen();
	}

	private bool _showMobileControls = false;

	protected override void Update()
	{
		base.Update();
		// The first frame after showing pauses time and skips all polling.
		// onCountDownTweenFinished in state 4 is what sets timeScale back to 1.
		if ( _firstUpdateSinceShown)
		{
			_firstUpdateSinceShown = false;
			Time.timeScale = 0;
			return;
		}
		// Runs only while a finish exit is pending. For example, 3.0 minus frame deltas crosses
		// below zero after about three seconds of scaled time, triggering one exit and ending this
		// Update early.
		if(_finishTimer > 0.0f)
		{
			_finishTimer -= Time.deltaTime;
			if(_finishTimer < 0.0f)
			{
				_hadFinished = false;
                ExitScreen(() =>
                {
                    Facades<FlowFacade>.Instance.FollowLink("GameOver");
                }, 0.0f);
				return;
			}
		}

		bool playerSuper = ManagerFight._pInstance.IsSuperActive(EAllegiance.PLAYER);
		bool enemySuper = ManagerFight._pInstance.IsSuperActive(EAllegiance.ENEMY);

		if (enemySuper)
		{
			if(_superBarFXEnemy != null)
			{
				int superBarFXEnemyLen = _superBarFXEnemy.Length;
				// Random.Range with ints excludes the upper bound, so exactly one non-null FX
				// sprite is lit each frame, giving a flicker. With an empty array it returns 0 and
				// the loop does nothing.
				int displayIndex = UnityEngine.Random.Range(0, superBarFXEnemyLen);
				for(int i = 0; i < superBarFXEnemyLen; i++)
				{
					if(_superBarFXEnemy[i] == null) continue;
					_superBarFXEnemy[i].enabled = i == displayIndex;
					// Copies the super bar's fill as set in the previous Update, since the bars
					// are refreshed further down.
					_superBarFXEnemy[i].fillAmount = _enemySuperProgress.fillAmount;
				}
			}
		}
		else
		{
			if(_superBarFXEnemy != null)
			{
				int superBarFXEnemyLen = _superBarFXEnemy.Length;
				int displayIndex = UnityEngine.Random.Range(0, superBarFXEnemyLen);
				for(int i = 0; i < superBarFXEnemyLen; i++)
				{
					if(_superBarFXEnemy[i] == null) continue;
					_superBarFXEnemy[i].enabled = false;
				}
			}
		}

		if (playerSuper)
		{
			if(_fxButtonLightning != null)
			{
				Vector3 rotation = _fxButtonLightning.transform.localEulerAngles;
				// Turns the lightning at 360 degrees per second of scaled time.
				rotation.z += 360.0f * Time.deltaTime;
				_fxButtonLightning.transform.localEulerAngles = rotation;
			}

			// Gives the swap button a new random offset of up to ±5 on x and y every frame. The
			// else branch snaps it back to zero.
			_swapButton.transform.localPosition = new Vector3(UnityEngine.Random.Range(-BUZZ_MAGNITUDE, BUZZ_MAGNITUDE), UnityEngine.Random.Range(-BUZZ_MAGNITUDE, BUZZ_MAGNITUDE), 0.0f);

			if(_superBarFXPlayer != null)
			{
				int superBarFXPlayerLen = _superBarFXPlayer.Length;

				int displayIndex = UnityEngine.Random.Range(0, superBarFXPlayerLen);
				for(int i = 0; i < superBarFXPlayerLen; i++)
				{
					if(_superBarFXPlayer[i] == null) continue;
					_superBarFXPlayer[i].enabled = i == displayIndex;
					_superBarFXPlayer[i].fillAmount = _fighterSuperProgress.fillAmount;
				}
			}
		}
		else
		{
			_swapButton.transform.localPosition = Vector3.zero;

			if(_superBarFXPlayer != null)
			{
				int superBarFXPlayerLen = _superBarFXPlayer.Length;
				for(int i = 0; i < superBarFXPlayerLen; i++)
				{
					if(_superBarFXPlayer[i] == null) continue;
					_superBarFXPlayer[i].enabled = false;
				}
			}
		}

		if (_fxButtonLightning != null)
		{
			_fxButtonLightning.gameObject.SetActive(playerSuper);
		}
	
		if(_buttonIconSwap != null)
		{
			_buttonIconSwap.gameObject.SetActive(!playerSuper);
		}

		if(_buttonIconPower != null)
		{
			_buttonIconPower.gameObject.SetActive(playerSuper);
		}


		if (_tweenSuperProgress != null)
		{
			_tweenSuperProgress.enabled = playerSuper;
		}

		// Re-checks which fighter is active before the health bars read the active colour.
		// CheckActiveFighters advances at most one slot per team per frame.
		CheckActiveFighters();
		CheckKOFighter();

		if(_fighterHealthProgress != null)
		{
			// Clamped to at least 0.02 so a fighter at 0 health still shows a sliver of bar.
			_fighterHealthProgress.fillAmount = Mathf.Clamp(ManagerFight._pInstance.GetFighterHealthPercentFromColour(ManagerFight._pInstance.GetActiveFighterColour(EAllegiance.PLAYER)), 0.02f, 1.0f);
		}

		if(_fighterSuperProgress != null)
		{
			_fighterSuperProgress.fillAmount = ManagerFight._pInstance.GetSuperValueForTeamNormalised(EAllegiance.PLAYER);
		}

		if(_enemyHealthProgress != null)
		{
			_enemyHealthProgress.fillAmount = Mathf.Clamp(ManagerFight._pInstance.GetFighterHealthPercentFromColour(ManagerFight._pInstance.GetActiveFighterColour(EAllegiance.ENEMY)), 0.02f, 1.0f);
		}

		if(_enemySuperProgress != null)
		{
			_enemySuperProgress.fillAmount = ManagerFight._pInstance.GetSuperValueForTeamNormalised(EAllegiance.ENEMY);
		}

		if(_fighterScoreLabel != null)
		{
			SetText(_fighterScoreLabel, GameDefines.GlobalDefines._inGameStuds.ToString());
		}

		// The finish sequence, including the timed exit, starts only when _finishMessage is
		// assigned, and only once per fight through _hadFinished.
		if(_finishMessage != null && ManagerFight._pInstance._pHasFinished && !_hadFinished)
		{
			if(Facades<TrackingFacade>.Instance != null)
			{
				Facades<TrackingFacade>.Instance.LogEvent((ManagerFight._pInstance._pPlayerWon ? TRACKER_ID_PLAYERWON : TRACKER_ID_PLAYERLOST));
				Facades<TrackingFacade>.Instance.LogMetric((ManagerFight._pInstance._pPlayerWon ? TRACKER_ID_PLAYERWON : TRACKER_ID_PLAYERLOST), "Result");
			}

			_finishMessage.gameObject.SetActive(true);
			if(Facades<LocalisationFacade>.Instance != null)
			{
				_finishMessage.text = Facades<LocalisationFacade>.Instance.GetString(ManagerFight._pInstance._pPlayerWon ? LOCAL_TEXT_ID_PLAYERWON : LOCAL_TEXT_ID_PLAYERLOST);
			}
			_hadFinished = true;
			_finishTimer = TIME_SHOW_FINISHMESSAGE;
		}
	}







	/// <summary>
	/// Called at the end of each countdown tween and advances the state 1 → 2 → 3 → 4 → 0. Each
	/// step restarts the tween that calls back here. State 3 switches to the final sprite and its
	/// own tween. State 4 hides both, hooks up the tutorial if it is active, clears the pause flag,
	/// restores timeScale to 1 and wipes any input collected during the countdown. Calls made in
	/// state 0 do nothing.
	/// </summary>
	public void onCountDownTweenFinished()
	{
		if (_countDownState == 1)
		{
            _countDownState = 2;
            _countdownText.text = "2";
            _countdownText.enabled = true;
            _countdownTween.ResetToBeginning();
            _countdownTween.PlayForward();
            _countdownFinal.enabled = false;
		}
		else if (_countDownState == 2)
		{
            _countDownState = 3;
            _countdownText.text = "1";
            _countdownText.enabled = true;
            _countdownTweenFinal.enabled = false;
            _countdownTween.ResetToBeginning();
            _countdownTween.PlayForward();
            _countdownFinal.enabled = false;
		}
		else if (_countDownState == 3)
		{
            _countDownState = 4;
            _countdownText.text = "3";
            _countdownText.enabled = false;
            _countdownFinal.enabled = true;
            _countdownTweenFinal.enabled = true;
            _countdownTweenFinal.ResetToBeginning();
            _countdownTweenFinal.PlayForward();
		}
        else if (_countDownState == 4)
        {
            _countDownState = 0;
            _countdownText.text = "3";
            _countdownText.enabled = false;
            _countdownFinal.enabled = false;

			if(GameDefines.GlobalDefines._pTutorialActive)
			{
				ManagerTutorial._pInstance._pScreenHud = this;
				PersonalLogs.KayLog("Show Screen in Tutorial Mode at stage " + ManagerTutorial._pInstance._pCurrentStage);
				RegisterTutorialStage(ManagerTutorial._pInstance._pCurrentStage);
			}

            GameDefines.GlobalDefines._pPauseScreenActive = false;
            Time.timeScale = 1;
            InputHandlerFighter.WipeAllInputs();
        }
	}




	private void FixedUpdate()
	{
		UpdateStudCollectionPositions();
	}

	/// <summary>
	/// Projects each super bar's HUD position into the HUD camera's viewport, fixes the depth at 2,
	/// and unprojects it through the active game camera. This gives a world point in front of that
	/// camera behind the bar. Both results are then written to GlobalDefines, which receives zero
	/// if a camera is missing.
	/// </summary>
	private void UpdateStudCollectionPositions()
	{
		_studPosEnemyWorldSpace	= Vector3.zero;
		_studPosPlayerWorldSpace= Vector3.zero;

		if(_pCameraHud != null && GameDefines.GlobalDefines._pActiveCamera != null && GameDefines.GlobalDefines._pActiveCamera._camera != null)
		{
			if(_fighterSuperProgress != null)
			{
				_studPosPlayerWorldSpace = _pCameraHud.WorldToViewportPoint(_fighterSuperProgress.transform.position);
				_studPosPlayerWorldSpace.z = OFFSET_STUD_COLLECTION_POS;
				_studPosPlayerWorldSpace = GameDefines.GlobalDefines._pActiveCamera._camera.ViewportToWorldPoint(_studPosPlayerWorldSpace);
			}
			
			if(_enemySuperProgress != null)
			{
				_studPosEnemyWorldSpace = _pCameraHud.WorldToViewportPoint(_enemySuperProgress.transform.position);
				_studPosEnemyWorldSpace.z = OFFSET_STUD_COLLECTION_POS;
				_studPosEnemyWorldSpace = GameDefines.GlobalDefines._pActiveCamera._camera.ViewportToWorldPoint(_studPosEnemyWorldSpace);
			}
		}

		GameDefines.GlobalDefines._pPosStudHudPlayer 	= _studPosPlayerWorldSpace;
		GameDefines.GlobalDefines._pPosStudHudEnemy 	= _studPosEnemyWorldSpace;
	}

	/// <summary>
	/// Grows the pool by instantiating prefabs, or shrinks it by destroying from the front, until
	/// it holds NUM_FIGHTERS_PER_TEAM panels. Slots 0 to 2 then get the three player team entries,
	/// and any slot past 2 gets no data.
	/// </summary>
	private void SetFighters()
	{
		if (_fighterCharacters.Count < GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			while (_fighterCharacters.Count < GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
			{
				AddNewCharacterToList(_fighterCharacters);
			}
		}
		else if (_fighterCharacters.Count > GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			while (_fighterCharacters.Count > GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
			{
				RemoveCharacterFromList(_fighterCharacters);
			}
		}

		int fighterCount = _fighterCharacters.Count;
		for (int i = 0; i < fighterCount; i++ )
		{
			switch (i)
			{
				case 0:
					_fighterCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamPlayer1, i);
					break;
				case 1:
					_fighterCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamPlayer2, i);
					break;
				case 2:
					_fighterCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamPlayer3, i);
					break;
				default:
					break;
			}
		}

	}

	/// <summary>
	/// Same resize and assignment as SetFighters, using the enemy pool and the three enemy team
	/// entries.
	/// </summary>
	private void SetEnemies()
	{
		if (_enemyCharacters.Count < GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			while (_enemyCharacters.Count < GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
			{
				AddNewCharacterToList(_enemyCharacters);
			}
		}
		else if (_enemyCharacters.Count > GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			while (_enemyCharacters.Count > GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
			{
				RemoveCharacterFromList(_enemyCharacters);
			}
		}

		int fighterCount = _enemyCharacters.Count;
		for (int i = 0; i < fighterCount; i++)
		{
			switch (i)
			{
				case 0:
					_enemyCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamEnemy1, i);
					break;
				case 1:
					_enemyCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamEnemy2, i);
					break;
				case 2:
					_enemyCharacters[i].SetFighterData(ManagerFight._pInstance._pTeamEnemy3, i);
					break;
				default:
					break;
			}
		}

	}

	/// <summary>
	/// Pushes each panel's dead state from ManagerFight on every frame, for both teams.
	/// </summary>
	private void CheckKOFighter()
	{
		int count = _fighterCharacters.Count;
		for (int i = 0; i < count; i++)
		{
			_fighterCharacters[i].SetFighterDead(ManagerFight._pInstance.IsFighterDead(_fighterCharacters[i]._pFighter));
		}

		int enemyCount = _enemyCharacters.Count;
		for(int j = 0; j < enemyCount; ++j)
		{
			_enemyCharacters[j].SetFighterDead(ManagerFight._pInstance.IsFighterDead(_enemyCharacters[j]._pFighter));
		}
	}

	/// <summary>
	/// If the fighter shown at the tracked index is no longer active, the index moves one slot
	/// forward. For example, if slot 1 is inactive and slot 2 is also inactive, it takes two frames
	/// to reach slot 0.
	/// </summary>
	private void CheckActiveFighters()
	{
		int currentIndex = _fighterCharacters[_currentIndex]._fighterIndex;
		if (!ManagerFight._pInstance.GetFighterActiveFromColour(_fighterColors[currentIndex]))
		{
			ChangeIndex(EAllegiance.PLAYER);
		}

		int enemyIndex = _enemyCharacters[_enemyIndex]._fighterIndex;
		if (!ManagerFight._pInstance.GetFighterActiveFromColour(_enemyColors[enemyIndex]))
		{
			ChangeIndex(EAllegiance.ENEMY);
		}
	}

	/// <summary>
	/// Parents the new panel under the container and resets its scale to one. It then passes this
	/// screen to the panel before adding it to the list.
	/// </summary>
	private void AddNewCharacterToList(List<FighterCharacter> characterList)
	{
		GameObject newGameObject = (GameObject)GameObject.Instantiate(_fighterCharacterPrefab);
		newGameObject.transform.parent = _fightersContainer.transform;
		newGameObject.transform.localScale = Vector3.one;
		FighterCharacter newFighterCharacter = newGameObject.GetComponent<FighterCharacter>();
		newFighterCharacter.setScreen(this);
		characterList.Add(newFighterCharacter);
	}

	/// <summary>
	/// Removes from the front of the list and destroys the panel's GameObject.
	/// </summary>
	private void RemoveCharacterFromList(List<FighterCharacter> characterList)
	{
		GameObject removeObject = characterList[0].gameObject;
		characterList.RemoveAt(0);
		Destroy(removeObject);
	}

	/// <summary>
	/// Steps the team's index forward with wraparound, for example 2 becomes 0 when there are three
	/// fighters. It then animates the panels to their new order over _transitionTime.
	/// </summary>
	private void ChangeIndex(EAllegiance allegiance)
	{
		int currentIndex = allegiance == EAllegiance.PLAYER ? _currentIndex: _enemyIndex;
		++currentIndex;
		if (currentIndex >= GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM)
		{
			currentIndex = 0;
		}

		if (allegiance == EAllegiance.PLAYER)
		{
			_currentIndex = currentIndex;
		}
		else
		{
			_enemyIndex = currentIndex;
		}

		SetPanelPositions(_transitionTime, allegiance, "#F0F");
	}

	/// <summary>
	/// Places each panel at its _fighterIndex minus the team's current index, wrapped by
	/// NUM_FIGHTERS_PER_TEAM, so the tracked fighter lands at position 0. For example, with three
	/// fighters and index 1, fighters 0, 1 and 2 go to positions 2, 0 and 1.
	/// </summary>
	private void SetPanelPositions(float transitionTime, EAllegiance allegiance, string debugColor)
	{
		List<FighterCharacter> characters = allegiance == EAllegiance.PLAYER ? _fighterCharacters : _enemyCharacters;
		UIWidget[] positions = allegiance == EAllegiance.PLAYER ? _fighterPositions : _enemyPositions;
		int index = allegiance == EAllegiance.PLAYER ? _currentIndex : _enemyIndex;

		int count = characters.Count;
		for(int i = 0; i < count; i++)
		{
			int posIndex = characters[i]._fighterIndex - index;
			if (posIndex < 0)
			{
				posIndex = GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM + characters[i]._fighterIndex - index;
			}
			characters[i].moveTo(positions[posIndex], transitionTime, posIndex, debugColor);
		}
	}
}
