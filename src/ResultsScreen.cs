/*
 * Plays the end-of-fight results. It counts each of the fight's stud awards into the player's
 * stored stud total over time, then shows each achievement completed during this showing and
 * counts its reward the same way. OnShowScreen builds the list of awards and updates the fight
 * stats. Update then runs the tally as a state machine driven by the flags, pausing while a stud
 * tween plays or an unlock panel is on screen, and resuming through the tween callbacks. The
 * running total is written to the "totalStuds" stat on every step, capped at the next unlock's
 * threshold. When every award is counted, the buttons are enabled and the total is saved.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ResultsScreen : ProjectScreenBase, AchievementSystem.IAchievementListener
{
    public TweenScale[]		 _scoreStud;
	public GameObject[]		 _scoreStuds;	// Used to activate gameobject containing score stud
	public UILabel			 _totalLabel;
    public UILabel			 _totalShadowLabel;
	public UIButton			 _nextButton;
	public UIButton			 _retryButton;
    public GameObject        _achievementPanelRef;
    public AchievementPanel  _achiRef;
    public UISprite          _fillBar;
    public UILabel           _studsValueLabel;
    public UILabel			 _victoryValueLabel;
    public UILabel			 _victoryTextLabel;
    public UILabel			 _bonusValueLabel;
    public UILabel			 _studsCollectedValueLabel;
    public UILabel           _titleLabel;
    public UILabel           _titleShadowLabel;

    public GameObject        _flawlessLabel;

    public GameObject        _unlockPanel;
    public TweenPosition     _unlockPanelTween;
    public UIButton          _unlockPanelButton;
	public UILabel			 _unlockLabel;
    public UISprite          _unlockSprite;
    public UIAtlas           _itemsAtlas;

    /// <summary>
    /// Stud amounts counted one after another: the victory award, studs collected in the fight, the
    /// pickup bonus and, for a flawless result, a further 100.
    /// </summary>
    private List<int>		 _scores                 = new List<int>();
    /// <summary>
    /// Sum of this fight's awards plus the reward of each non-unlock achievement completed since
    /// the screen was shown; it is sent to the leaderboard and compared with the stored high score.
    /// </summary>
    private int              _totalScoreForSavingPurposes;
    /// <summary>
    /// Index into _scores of the award being counted; it also picks the entry of _scoreStuds whose
    /// tweens play for that award.
    /// </summary>
    private int              _scoreIndex             = 0;
    /// <summary>
    /// Seconds taken to count one award or one achievement reward.
    /// </summary>
    private float			 _addTime                = 1.0f;
    private int              _unlockCount            = 0;    // Number of unlock achievements
	/// <summary>
	/// Indices of the "Unlocks" achievements in category order, read in OnShowScreen; the next and
	/// last thresholds are found by walking them.
	/// </summary>
	private int[]		     _unlockCatIndices;
	/// <summary>
	/// True while an achievement panel is shown; onAlphaTweenDone clears it once the panel has
	/// faded.
	/// </summary>
	private bool			 _achiPanelFlag          = false;
   	/// <summary>
   	/// While true, Update returns at once, so the tally waits until the unlock panel has slid back
   	/// off.
   	/// </summary>
   	private bool			 _unlockPanelFlag         = false;
	/// <summary>
	/// Set while the current award's stud tweens play; Update does nothing until onStudTweenDone
	/// clears it.
	/// </summary>
	private bool			 _studTween              = false;
    private bool			 _resultsDone            = false;
    private bool             _achiDone               = false;
	/// <summary>
	/// Set by onAchiTweenPosDone once the panel has moved in; only then is the reward counted.
	/// </summary>
	private bool			 _achiAward              = false;
    /// <summary>
    /// Set by updateStudsProgress once no unlock is left; each count then finishes in one frame and
    /// stud tweens are skipped.
    /// </summary>
    private bool			 _maxLevel               = false;
    private List<Achievement> _achiList              = new List<Achievement>();
    private List<Achievement> _unlockList            = new List<Achievement>();
	private float			 _scDelta;
    private float		     _scTimer;
    /// <summary>
    /// Studs counted so far of the current award, from 0 up to _studsAwarded.
    /// </summary>
    private float			 _tempStuds;
    /// <summary>
    /// Stored stud total before the current award; it is re-read from the stat after each award is
    /// counted.
    /// </summary>
    private float            _baseStuds;
    /// <summary>
    /// Stored total when the screen was shown; OnNewUnlocked uses it to rebuild the final total.
    /// </summary>
    private int              _studsAtShow;
    /// <summary>
    /// Size of the award or reward being counted now.
    /// </summary>
    private float			 _studsAwarded;
	private int				 _achiIndex;

    public void Awake()
    {
        // Registering lets OnAchievementCompleted queue the achievements and unlocks that complete
        // while this screen exists.
        if (AchievementSystem.Instance != null)
        {
            AchievementSystem.Instance.RegisterForNotifications(this);
        }
        else
        {
            Debug.LogError("Achievement Sytem not found!");
        }
    }

    public void Update()
    {
		// Both pauses keep the timer still, so counting resumes exactly where it stopped.
		if(_studTween)
		{
			return;
		}

        if (_unlockPanelFlag == true) // Unlock achievement completed
        {
            return;
        }

		calculateScores();

        // Results screen
        if ((_scoreIndex <= _scores.Count) && (_resultsDone == false))
        {
            // The timer uses real time and advances the counting of the current award.
            _scTimer += RealTime.deltaTime;

            // At max level nothing more can be unlocked, so the award is finished in the same
            // frame.
            if(_maxLevel == true)
            {
                _scTimer = _addTime;
            }

            // Award fully counted: it is finalised at exactly its full amount and stored, and the
            // stored value is read back as the base for the next award.
            if(_scTimer >= _addTime)
            {
                _scTimer = _addTime;
                calculateScores();
                updateStudsProgress();  // Last updateStudsProgress of tween
                // Reading the stat back makes the base the capped value written by
                // updateStudsProgress, not the base plus the award.
                int studs = AchievementSystem.Instance.stats.GetStatInteger("totalStuds");
                _baseStuds = studs;

                _scoreIndex++;
                // Move on to the next award and start its stud tweens; after the last award, the
                // amounts are zeroed so the achievement stage starts from rest.
                if (_scoreIndex < _scores.Count)
                {
                    _scTimer = 0.0f;
                    _tempStuds = 0.0f;
                    playStudTweens();
					_studsAwarded = _scores[_scoreIndex];
                }
                else
                {
                    _resultsDone = true;
					_studsAwarded = 0;
					_scTimer = 0.0f;
					_tempStuds = 0.0f;
                }
            }
        }
        // Achievement screen
        else if (_achiIndex >= _achiList.Count && (_achiDone == false))
        {
            // All awards and queued achievements have been shown: enable the buttons and save the
            // score and achievement state; _achiDone stops this branch from running again.
            _achiDone = true;
            onIntroFinished(); //set AchievementSystem progress

			Debug.LogError("Total studs earned: " + _totalScoreForSavingPurposes);
			
			AchievementSystem achiSys = AchievementSystem.Instance;
			if(achiSys != null)
			{
                achiSys.saveAchievementsToPrefs();
		    }
            return;
        }
        else
        {
            // Show the next queued achievement, taking its reward as the amount to count; at max
            // level the panel's scale tweens are switched off.
            if(!_achiPanelFlag && (_achiIndex < _achiList.Count))
            {
                populateAchiPanel();
                ScreenBranding();
                ScreenShadowText();
                _achievementPanelRef.SetActive(true);
				disableAchiStudTween(!_maxLevel);
                _achiPanelFlag = true;
			    _achiAward = false;
            }

            if(_achiAward == true) // Wait for tween position to stop before continuing
            {
                _scTimer += RealTime.deltaTime;

                // Reward fully counted: store it as the new base, as in the award phase, then fade
                // the panel out; onAlphaTweenDone then moves on to the next achievement.
                if(_scTimer >= _addTime)
                {
                    _scTimer = _addTime;
                    calculateScores();
                    updateStudsProgress();  // Last updateStudsProgress of tween
                    int studs = AchievementSystem.Instance.stats.GetStatInteger("totalStuds");
                    _baseStuds = studs;
                    
                    _scTimer = 0.0f;
                    _tempStuds = 0.0f;
                    _achiAward = false;
                    fadeAchievementPanel();
                }
            }
        }

		// The display refreshes every frame while awards are counted, but during achievements only
		// while a reward is being counted, so the bar stays still while a panel waits.
		if(_resultsDone == false)
		{
			updateStudsProgress();
		}
		else if(_achiAward == true)
		{
            updateStudsProgress();
		}

		//KeyStrokes for achievement screen
		if(Input.GetKeyDown(KeyCode.A) && !_achiPanelFlag)
		{
			_achievementPanelRef.SetActive(true);
			_achiPanelFlag = true;
		}

		// F2 runs OnShowScreen again, restarting the whole results sequence.
		if(Input.GetKeyDown(KeyCode.F2))
		{
			OnShowScreen();
		}
    }



    public void OnRetryPressed()
    {
        Navigate("Retry", false);
    }

	public void OnNextPressed()
    {
        Navigate("Next", false);
    }

    public void OnNewUnlocked()
    {
        Navigate("Unlocked", false);

        // left before the tally ends: the rest of it is counted (up to each unlock in turn) and saved, as its end does
        if (!_achiDone)
        {
            // The final total is the stored value at show time plus every award and reward, so it
            // is rebuilt directly instead of from the partial tally.
            _baseStuds = _studsAtShow + _totalScoreForSavingPurposes;
            _tempStuds = 0.0f;
            // Each call caps the count at the current next threshold, so the loop repeats it once
            // per unlock plus once more to let the count pass several thresholds in turn.
            for (int i = 0; i <= _unlockCount; ++i)
                updateStudsProgress();
            _achiDone = true;
            onIntroFinished();
            AchievementSystem.Instance.saveAchievementsToPrefs();
        }
    }

    public void OnUnlockButton()
    {
        // Slides the unlock panel back out; the button stays disabled until the panel is next
        // shown and has finished sliding in.
        _unlockPanelButton.isEnabled = false;
        _unlockPanelTween.PlayReverse();
        _unlockPanelTween.enabled = true;
    }

    // IAcheivementListener
    public bool HasGameObject() 
    {
        return true;
    }

    // currently not used
    public void OnStatChanged(string statName)
    {}

    // Same
    public void OnAchievementChanged(string achiName, Achievement achi)
    {
    }

    // Reward player with studs earned
    public void OnAchievementCompleted(string achiName, Achievement achi)
    {
        // Dont show for partner version
        if(GameDefines.GlobalDefines._pPartnerVersion)
        {
            return;
        }

        // Non-unlock achievements are queued for the achievement panel and their reward is added
        // to the saved total; REWARD must parse as an integer or int.Parse throws.
        if (achi.category != "Unlocks")
        {
            Debug.LogError(achiName + " completed");
            _achiList.Add(achi);
            // Update total score 
            string reward =  achi.GetMetaString("REWARD");
             _totalScoreForSavingPurposes += int.Parse(reward);
        }
        else
        {
            Debug.LogError(achiName + " completed");
            _unlockList.Add(achi);
            _unlockPanelFlag = true; // Pause

            // Show Unlocked panel
            SetLocalText(_unlockLabel, achi.GetMetaString("NODEID"));
            SetItemImage(_unlockSprite, PoolPickUp.GetTypeFromString(achi.GetMetaString("PICKUP")));
            // Restart the slide-in from its start; onUnlockTweenDone enables the button when it
            // ends.
            _unlockPanelTween.ResetToBeginning();
            _unlockPanelTween.enabled = true;

            _unlockPanel.SetActive(true);
            _unlockPanelButton.isEnabled = false;
        }
    }


    public void SetItemImage(UISprite obj, GameDefines.EPickupType type)
    {
        // Out-of-range pickup types are ignored; otherwise the sprite named after the enum value
        // is shown from _itemsAtlas.
        if (type >= GameDefines.EPickupType.NUM_PICKUPS) { return; }

        if (obj != null)
        {
            if (_itemsAtlas != null)
            {
                obj.atlas = _itemsAtlas;
                obj.spriteName = type.ToString();
            }
        }
    }

    public void onUnlockTweenDone()
    {
        //Tween off screen
        if(_unlockPanelTween.direction == AnimationOrTween.Direction.Reverse)
        {
            // The slide-out has ended: restore the forward direction and start point for the next
            // unlock, hide the panel and resume the tally.
            _unlockPanelTween.PlayForward();
            _unlockPanelTween.ResetToBeginning();
            _unlockPanel.SetActive(false);
            _unlockPanelFlag = false;
        }
        else
        {
            // The slide-in has ended, and only now can the player dismiss the panel.
            _unlockPanelButton.isEnabled = true; 
        }
    }

    // Slide off inactive
    public void onAlphaTweenDone()
    {
        // Resets every tween of the achievement panel for the next achievement. Position and scale
        // tweens are re-enabled so they replay when the panel is activated again, while alpha
        // tweens stay off until fadeAchievementPanel starts them.
        _achievementPanelRef.SetActive(false);

        TweenPosition [] posTween     = _achievementPanelRef.GetComponentsInChildren<TweenPosition>(true);
        TweenAlpha    [] alphaTween   = _achievementPanelRef.GetComponentsInChildren<TweenAlpha>(true);
        TweenScale    [] scaleTween   = _achievementPanelRef.GetComponentsInChildren<TweenScale>(true);

		for (int i = 0; i < posTween.Length; ++i)
		{
			posTween[i].ResetToBeginning(); 
			posTween[i].enabled = true;
		}

		for (int i = 0; i < alphaTween.Length; ++i)
        {
            alphaTween[i].ResetToBeginning();
            alphaTween[i].enabled = false;
        }

		for(int i = 0; i < scaleTween.Length; ++i)
		{
			scaleTween[i].ResetToBeginning();
			scaleTween[i].enabled = true;

			scaleTween[i].transform.localScale = Vector3.one;
		}

        _achiPanelFlag = false;
        // Advancing here moves Update on to the next queued achievement or, after the last one, to
        // the final save.
        _achiIndex++; 
    }

    // Tween studs from 0
    public void onStudTweenDone()
    {
        _studTween = false;
    }

	// Tween in achievement icons
	public void onAchiTweenPosDone()
	{
		_achiAward = true;
    }

    // Tween showing up
    protected override void OnShowScreen()
    {
        // The list is rebuilt on every show, so the total restarts from this fight's values before
        // any achievement rewards are added.
        _scores.Clear();
        if (ManagerFight._pInstance._pPlayerWon)
        {
            MusicFlowHandlerProject._pInstance.PlaySoundConnection( MusicFlowHandlerProject.EMusicInstance.WIN );
            _scores.Add(100);
            _totalScoreForSavingPurposes = 100;
            _victoryTextLabel.text = Facades<LocalisationFacade>.Instance.GetString("Results.TitleWin");
			_victoryValueLabel.text = "100";
        }
        else
        {
            MusicFlowHandlerProject._pInstance.PlaySoundConnection( MusicFlowHandlerProject.EMusicInstance.LOSE );
            _scores.Add(0);
            _totalScoreForSavingPurposes = 0;
            _victoryTextLabel.text = Facades<LocalisationFacade>.Instance.GetString("Results.TitleLose");
			_victoryValueLabel.text = "0";
        }

        _scores.Add(GameDefines.GlobalDefines._inGameStuds);
		_studsCollectedValueLabel.text = string.Empty + GameDefines.GlobalDefines._inGameStuds;
        _totalScoreForSavingPurposes += GameDefines.GlobalDefines._inGameStuds;

        // Each pickup is worth 25 studs; for example, 4 pickups give 100.
        int pUpStuds = GameDefines.GlobalDefines._pickUpsCollected * 25;
        _scores.Add(pUpStuds);
        _bonusValueLabel.text = pUpStuds.ToString();
        _totalScoreForSavingPurposes += pUpStuds;

        // A flawless result: every team member is still alive.
        if( ManagerFight._pInstance.GetTeamMembersAlive() == GameDefines.GlobalDefines.NUM_FIGHTERS_PER_TEAM )
        {
            _scores.Add(100);
            _totalScoreForSavingPurposes += 100;
            _flawlessLabel.SetActive(true);
        }
        else
        {
            _flawlessLabel.SetActive(false);
        }

		// Counting starts with the first award, the victory amount.
		_studsAwarded = _scores[0];
        _scTimer = 0.0f;
        _tempStuds = 0.0f;
        _achiPanelFlag = false;
        _unlockPanelFlag = false;
		
		_resultsDone = false;
        _scDelta = 0.0f;

        _achiIndex = 0;
        _achiDone = false;
        // Cleared before the stats are updated, so the achievements queued from then on are the
        // ones from this fight.
        _achiList.Clear();

        _unlockPanelTween.enabled = false;
        _unlockPanel.SetActive(false);

        updateAchievementStats();
        _unlockCatIndices = AchievementSystem.Instance.GetAchievementIndexesInCategory("Unlocks");
        _unlockCount = _unlockCatIndices.Length;
		_baseStuds = AchievementSystem.Instance.stats.GetStatInteger("totalStuds");
		_studsAtShow = (int)_baseStuds;
		// Shows the starting total and bar before counting begins; _tempStuds is 0, so the stored
		// value only changes if it is above the next threshold.
		updateStudsProgress();

		// Start with the first award's stud tweens; Update waits until they finish.
		_scoreIndex                 = 0;
        playStudTweens();

        ScreenBranding();
        ScreenShadowText();
    
        // The buttons stay off until the tally ends in Update or in OnNewUnlocked.
        setButtonsEnabled(false);

        if((_titleLabel != null) && (_titleShadowLabel != null) && (Facades<LocalisationFacade>.Instance != null))
        {
            _titleLabel.text = Facades<LocalisationFacade>.Instance.GetString("Results.Title");
            _titleShadowLabel.text = _titleLabel.text;
        }
    }

	// After score screen is finalized
    private void playStudTweens()
    {
		// At max level no tweens play and _studTween stays false, so Update does not wait.
		if(_maxLevel)
		{
			return;
		}

        //Activate/ Animate new studs
        TweenScale [] studTween = _scoreStuds[_scoreIndex].GetComponentsInChildren<TweenScale>(true);
        // _scoreStuds needs an entry for every index of _scores; each child scale tween, inactive
        // ones included, restarts from its start.
        foreach (TweenScale item in studTween)
        {
            item.ResetToBeginning();
            item.enabled = true;
            item.PlayForward();
        }
		
        // Update pauses until onStudTweenDone clears this.
        _studTween = true;
    }

    private void calculateScores()
    {
		// _tempStuds grows linearly with the timer: with _addTime 1 and 100 studs awarded, it is
		// 25 at _scTimer 0.25 and the full 100 once _scTimer reaches _addTime.
		_scDelta = _addTime / _studsAwarded;
		// scTimer is [0 - _addTime(default 1)]
		_tempStuds =  _scTimer * _studsAwarded / _addTime;
    }

    private void updateStudsProgress()
    {
        // Fractional counted studs are truncated toward zero.
        int studs = (int) (_baseStuds + _tempStuds);

        int nextUnlock = nextUnlockStudValue(); // No achievement found -1
        int lastUnlock = lastUnlockStudValue(); // for fillbar progress

        // No unlock is left: the threshold becomes the last one reached and the screen is marked
        // as at max level.
        if(nextUnlock < 0)
        {
            nextUnlock = lastUnlock;
            _maxLevel = true;
        }
        
        // Clamp studs awarded
        if(studs >= nextUnlock)
        {
             // The count never passes the next threshold, so at most the threshold is shown and
             // stored.
             studs = nextUnlock;
        }

        // Show to player
        _studsValueLabel.text = studs + " / " + nextUnlock;

        // The bar shows the share of the way from the last threshold to the next: with last 500,
        // next 1000 and studs 750, it fills 250 × 1/500 = 0.5.
        float intervalScale = 1.0f / ((float)nextUnlock - (float)lastUnlock);
        float deltaStuds = (float)studs - (float)lastUnlock; 

        // At the threshold the bar is full; this also covers max level, where next equals last and
        // the interval would be zero.
        if(studs == nextUnlock)
        {
            deltaStuds = 1.0f;
            intervalScale = 1.0f;
        }

        _fillBar.fillAmount =  deltaStuds * intervalScale;

        // The capped count is stored on every call, which is how each award and reward reaches the
        // saved total.
        AchievementSystem.Instance.stats.SetStatInteger("totalStuds", studs);
    }

    public void fadeAchievementPanel()
    {
        // Enables every alpha tween under the achievement panel, inactive ones included, to start
        // its fade.
        TweenAlpha [] alphaTween   = _achievementPanelRef.GetComponentsInChildren<TweenAlpha>(true);
        for ( int i = 0; i < alphaTween.Length; ++i )
        {
            alphaTween[i].enabled = true;
        }
    }

	// For Max level
	private void disableAchiStudTween(bool show)
	{
		// When show is false (max level), the panel's scale tweens are switched off so its stud
		// icons don't animate.
		TweenScale [] scaleTween   = _achievementPanelRef.GetComponentsInChildren<TweenScale>(true);
		foreach(TweenScale item in scaleTween)
		{
			item.enabled = show;
		}
	}
	
	private void updateAchievementStats()
	{
		AchievementSystem achiSys = AchievementSystem.Instance;

		if(achiSys != null)
		{

            // Stored progress is loaded before this fight's results are added to it.
            achiSys.loadAchievementsFromPrefs();

			//Total studs earned
            int studs = achiSys.stats.GetStatInteger("totalStuds");
            achiSys.stats.SetStatInteger("totalStuds", studs);

			// Results for achievements below
			if(ManagerFight._pInstance._pPlayerWon)
			{
				// A won fight sets the win flag, the number of surviving teammates and whether the
				// team was picked at random.
				achiSys.stats.SetStatBoolean("BattleWon", true);
				int teammates = ManagerFight._pInstance.GetTeamMembersAlive();
				achiSys.stats.SetStatInteger("TeamCount", teammates);
				
                if(GameDefines.GlobalDefines._randomTeam)
                {
                    achiSys.stats.SetStatBoolean("RandomTeam", true);
                }
			}

			// These per-fight values are stored as they are; only FightCount is counted up across
			// fights.
			achiSys.stats.SetStatInteger("SuperMegaJumps", GameDefines.GlobalDefines._megaSuperJumpCount);

			//Increment 
			int fight = achiSys.stats.GetStatInteger("FightCount");
			fight++;
			
			achiSys.stats.SetStatInteger("FightCount", fight);
			achiSys.stats.SetStatBoolean("TagTeamMate", GameDefines.GlobalDefines._taggedTeamMate);
			achiSys.stats.SetStatInteger("PickUpCount", GameDefines.GlobalDefines._pickUpsCollected);
			achiSys.stats.SetStatBoolean("DrumStickKill", GameDefines.GlobalDefines._drumStickKill);

            achiSys.saveAchievementsToPrefs();
		}
	}

    private int nextUnlockStudValue()
    {
        // Unlocks are taken in category order, and the first one not yet completed gives the next
        // threshold, read from the stat named by its first rule pair's B value; the result is -1
        // when all are completed.
        for(int i = 0; i < _unlockCount; ++i)
        {
            int index = _unlockCatIndices[i];
            if (AchievementSystem.Instance.achievements[index].completed == false)
            {
                string pairB = AchievementSystem.Instance.achievements[index].rulePairs[0].valBName;
                int studVal = AchievementSystem.Instance.stats.GetStatInteger(pairB);
                return studVal;
            } 
        }

        return -1;  // No available achievements. You're awesome!
    }

    private int lastUnlockStudValue()
    {
        int completedAchievements = 0;
        int achiID = 0;

        // The last completed unlock in category order gives the threshold already passed; the
        // result is 0 when none is completed, so the bar starts from zero.
        for(int i = 0; i < _unlockCount; ++i)
        {
            int index = _unlockCatIndices[i];
            if (AchievementSystem.Instance.achievements[index].completed == true)
            {
                completedAchievements++;
                achiID = index;
            } 
        }

        if(completedAchievements == 0)
        {
            return 0;
        }

        string pairB = AchievementSystem.Instance.achievements[achiID].rulePairs[0].valBName;
        int studVal = AchievementSystem.Instance.stats.GetStatInteger(pairB);

        return studVal;
    }

    private void populateAchiPanel()
    {
        // Set localised text
        string achiName = _achiList[_achiIndex].GetMetaString("NODEID");
        // Falls back to the raw NODEID when no localised string exists.
        string localisedString = Facades<LocalisationFacade>.Instance.GetString(achiName);

        if(!string.IsNullOrEmpty(localisedString))
        {
            _achiRef._titleLabel.text = localisedString;
        }
        else
        {
            _achiRef._titleLabel.text = achiName;
        }
        
        _achiRef._studsLabel.text = _achiList[_achiIndex].GetMetaString("REWARD");

		// The shown reward becomes the amount counted for this achievement; it must parse as an
		// integer.
		_studsAwarded = int.Parse(_achiRef._studsLabel.text);
		
        if (Facades<TrackingFacade>.Instance != null)
        {
            Facades<TrackingFacade>.Instance.LogProgress("Unlock-" + achiName);
            Facades<TrackingFacade>.Instance.LogMetric(achiName, "Progress");
        }
    }

    // Set progress after intro has finished (To avoid crash)
    private void onIntroFinished()
    {
        setButtonsEnabled(true);
        saveTotalScore();
    }

    private void setButtonsEnabled(bool doEnable)
    {
        _nextButton.isEnabled = doEnable;
        _retryButton.isEnabled = doEnable;
    }

    private void saveTotalScore()
    {
        // Sends the fight's total to every active database under the "Total" leaderboard, with the
        // user's name.
        UserData newData = new UserData();
        newData._name = DatabaseFacade.Instance._userData._name;
        newData.addData("leaderboardName", "Total");
        newData.addData("score",_totalScoreForSavingPurposes.ToString());

        DatabaseFacade.Instance.saveUserToAllActiveDatabases( newData, null, null );

        int highScore = 0;

        // The stored high score is only ever raised; the first save stores the total as it is.
        if (ObscuredPrefs.HasKey("HighScore") == false)
        {
            ObscuredPrefs.SetInt("HighScore", _totalScoreForSavingPurposes);
        }
        else
        {
            highScore = ObscuredPrefs.GetInt("HighScore");
            if(highScore < _totalScoreForSavingPurposes)
            {
                ObscuredPrefs.SetInt("HighScore", _totalScoreForSavingPurposes);
            }
			else
			{
				// Do nothing
			}
        }
    }
}
