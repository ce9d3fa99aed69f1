/*
 * Lets the player build a team from a sliding carousel of fighter panels, one per available hero,
 * and then starts the fight. OnShowScreen builds or trims the panels to match the available list,
 * snaps them into place and empties the team slots. Left and right move the centred index and
 * slide the panels over a transition. Team slots mark an empty place with NUM_FIGHTERS, and Update
 * enables Fight only when no slot is empty. Fight and Random copy the first three slots into the
 * fight manager before following their flow link.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SelectFighterScreen : ProjectScreenBase
{
    private const string TEAM_UNSET = "unknown";
    private const string TEAM_TEMP  = "teamSlot1";

    public UIButton _buttonFight;
    public UIButton _buttonLeft;
    public UIButton _buttonRight;

    public UIAtlas _atlasDC;
    public UIAtlas _atlasMarvel;

    public GameObject    _fighterPanelPrefab;
    public UIWidget      _fighterPanelContainer;
    public UIWidget[]    _fighterPanelPositions;
    public TeamFighterPanel[]  _teamFighters;

    public float         _transitionTime;
    public Easing.EaseType _easeType;

    List<FighterPanel>   _fighterPanels = new List<FighterPanel>();
    List<GameDefines.EFighters> _fighters;

    /// <summary>
    /// Index in _fighters of the fighter at the centre position.
    /// </summary>
    int _currentIndex;
    /// <summary>
    /// Index in _fighterPanels of the panel at the centre position, set by SetPanelPositions.
    /// </summary>
    int _transitionIndex;

    /// <summary>
    /// Recomputed every frame by Update; it is true only when no team slot holds NUM_FIGHTERS.
    /// </summary>
    private bool _hasFullTeam = true;

    public bool _pHasFullTeam
    {
        get { return _hasFullTeam; }
    }

    // Full team check
    private void Update()
    {
        _hasFullTeam = true;
        for (int i = 0; i < _teamFighters.Length; ++i)
        {
            if (_teamFighters[i]._pFighter == GameDefines.EFighters.NUM_FIGHTERS)
            {
                _hasFullTeam = false;
                break;
            }
        }

        if(_buttonFight != null)
        {
            _buttonFight.isEnabled = _hasFullTeam;
        }
    }

    public void OnLeftPressed()
    {
        // Presses are ignored while the centre panel is still sliding, so the index cannot move
        // ahead of the animation.
        if (_fighterPanels[_transitionIndex]._pIsTransitioning)
        {
            return;
        }

        SoundGUIPress();

        ChangeIndex(false);
        SetOptionData();
    }

    public void OnRightPressed()
    {
        if (_fighterPanels[_transitionIndex]._pIsTransitioning)
        {
            return;
        }

        SoundGUIPress();

        ChangeIndex(true);
        SetOptionData();
    }

    public void OnBackPressed()
    {
        SoundGUIPress();
        Facades<FlowFacade>.Instance.FollowLink("Back");
    }

    public void OnRandomPressed()
    {
        if (Facades<TrackingFacade>.Instance != null)
        {
            Facades<TrackingFacade>.Instance.LogMetric("Random", "Button");
        }

        // A copy is taken so picked heroes can be removed without altering the manager's list;
        // there must be at least one hero per slot, since Random.Range gives 0 on an empty list
        // and indexing then throws.
        List<GameDefines.EFighters> tempHeroList = new List<GameDefines.EFighters>(ManagerFight._pInstance._pHerosAvailableInReleaseList);

        ResetTeam();

        for (int i = 0; i < _teamFighters.Length; ++i)
        {
            // Random.Range with int bounds excludes the maximum, so every index is valid.
            int index = UnityEngine.Random.Range(0, tempHeroList.Count);

            // Removing the pick means no hero is drawn twice; a pick that IsFighterInTeam rejects
            // leaves its slot empty.
            SetTeamFighter(tempHeroList[index]);

            tempHeroList.RemoveAt(index);
        }

        // Achievements result
        GameDefines.GlobalDefines._randomTeam = true;

        SoundGUIPress();

        ManagerFight._pInstance.ChooseEnemiesForMatch();
        // Slots 0 to 2 are read directly, so the team needs at least three slots.
        ManagerFight._pInstance._pTeamPlayer1 = _teamFighters[0]._pFighter;
        ManagerFight._pInstance._pTeamPlayer2 = _teamFighters[1]._pFighter;
        ManagerFight._pInstance._pTeamPlayer3 = _teamFighters[2]._pFighter;
        Facades<FlowFacade>.Instance.FollowLink("Random");
    }

    public void OnFightPressed()
    {
       
        ManagerFight._pInstance.ChooseEnemiesForMatch();
        SoundGUIPress();

        // Set fighters to fighter manager

        for (int i = 0; i < _teamFighters.Length; ++i)
        {
            // Slots beyond the third are not passed on.
            switch (i)
            {
                case 0:
                    ManagerFight._pInstance._pTeamPlayer1 = _teamFighters[i]._pFighter;
                    break;
                case 1:
                    ManagerFight._pInstance._pTeamPlayer2 = _teamFighters[i]._pFighter;
                    break;
                case 2:
                    ManagerFight._pInstance._pTeamPlayer3 = _teamFighters[i]._pFighter;
                    break;
                default:
                    break;
            }
        }

        // The flow link is followed only once the exit transition ends.
        ExitScreen(() =>
        {
            Facades<FlowFacade>.Instance.FollowLink("Fight");

        });

    }

    public void SetTeamFighter(GameDefines.EFighters fighter)
    {
        // Does nothing when the fighter or its swap counterpart is already chosen, or when every
        // slot is full.
        if (IsFighterInTeam(fighter))
        {
            return;
        }

        for(int i = 0; i < _teamFighters.Length; ++i)
        {
            if(_teamFighters[i]._pFighter == GameDefines.EFighters.NUM_FIGHTERS)
            {
                _teamFighters[i].SetFighterData(fighter);
                break;
            }
        }
    }

    public bool IsFighterInTeam(GameDefines.EFighters fighter)
    {
        GameDefines.FighterDetails fd = GameDefines.GlobalDefines._fighters[(int)fighter];
        for (int i = 0; i < _teamFighters.Length; ++i)
        {
            if(_teamFighters[i]._pFighter == fighter)
            {
                return true;
            }

            // A slot also matches when the fighter in it has this fighter as its swap type; the
            // bound check keeps empty slots from indexing _fighters.
            if (_teamFighters[i]._pFighter < GameDefines.EFighters.NUM_FIGHTERS && GameDefines.GlobalDefines._fighters[(int)_teamFighters[i]._pFighter]._swapType == fighter)
            {
                return true;
            }
        }

        return false;
    }

    public void ResetTeam()
    {
        for (int i = 0; i < _teamFighters.Length; ++i)
        {
            // Each slot is given this screen first, which it needs for its branding colours and
            // its atlas lookup.
            _teamFighters[i].setScreen(this);
            _teamFighters[i].ResetFighterData();
        }
    }

    protected override void OnShowScreen()
    {
        _currentIndex = 0;

        // Nullify Randomness
        GameDefines.GlobalDefines._randomTeam = false;

        // The panels show the manager's own list, not a copy.
        _fighters = ManagerFight._pInstance._pHerosAvailableInReleaseList;

        ScreenBranding();
        SetFighters();
        // A time of zero places the panels at once.
        SetPanelPositions(0);
        ResetTeam();
        SetOptionData();
        ScreenShadowText();
    }

    private void SetFighters()
    {
        // Grows by instantiating under the container, or shrinks by destroying from the front,
        // until there is one panel per fighter; each panel is then given the fighter at its own
        // index.
        if (_fighterPanels.Count < _fighters.Count)
        {
            while (_fighterPanels.Count < _fighters.Count)
            {
                GameObject go = (GameObject)UnityEngine.Object.Instantiate(_fighterPanelPrefab);
                go.transform.parent = _fighterPanelContainer.transform;

				// global scale back to 1
				go.transform.localScale = Vector3.one;

                FighterPanel fp = go.GetComponent<FighterPanel>();
                fp.setScreen(this);
                _fighterPanels.Add(fp);
            }
        }
        else if (_fighterPanels.Count > _fighters.Count)
        {
            while (_fighterPanels.Count > _fighters.Count)
            {
                GameObject go = _fighterPanels[0].gameObject;
                _fighterPanels.RemoveAt(0);
                UnityEngine.Object.Destroy(go);
            }
        }

        for (int i = 0, icount = _fighterPanels.Count; i < icount; ++i)
        {
            _fighterPanels[i].SetFighterData(_fighters[i], i);
        }
    }

    private void SetOptionData()
    {
        if (_buttonLeft != null)
        {
            // Left is possible only away from the first fighter, and right only before the last.
            _buttonLeft.isEnabled = _currentIndex > 0;
        }

        if (_buttonRight != null)
        {
            _buttonRight.isEnabled = _currentIndex < _fighters.Count - 1;
        }
    }

    private void ChangeIndex(bool doIncrement)
    {
        // Keeps the index between 0 and the last fighter.
        if (doIncrement == true && _currentIndex >= _fighters.Count - 1)
        {
            return;
        }

        if (doIncrement == false && _currentIndex <= 0)
        {
            return;
        }

        _currentIndex += doIncrement == true ? 1 : -1;

        SetPanelPositions(_transitionTime);
        ScreenShadowText();
    }

    private void SetPanelPositions(float transitionTime) 
    {
        // The centre position is the middle of the positions array, for example 2 of 5.
        int index = Mathf.FloorToInt(_fighterPanelPositions.Length / 2);
        for (int i = 0, icount = _fighterPanels.Count; i < icount; ++i)
        {
            // A panel's position is its fighter's offset from the current index, shifted to the
            // centre: with 5 positions and current index 3, fighter 1 goes to position 0, fighter
            // 3 to the centre, and fighter 6 falls outside and is hidden.
            int transitionIndex = _fighterPanels[i]._fighterIndex - _currentIndex + index;

            if (transitionIndex < 0 || transitionIndex >= _fighterPanelPositions.Length)
            {
               _fighterPanels[i].hide();
                continue;
            }

            // The last argument tells the panel whether it is the centre one.
            _fighterPanels[i].moveTo(_fighterPanelPositions[transitionIndex], transitionTime, transitionIndex == index);

            if (transitionIndex == index)
            {
                _transitionIndex = i;
            }
        }
    }
}
