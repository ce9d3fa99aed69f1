/*
 * Drives one fighter card on the fighter selection screen. SetFighterData loads the fighter's
 * entry from the global table, fills the special move, stats, name and texture, and sets up the
 * costume pips and button. OnCostumePressed reloads the card as the fighter's swap type.
 * OnAddPressed asks the screen to add the fighter to the team. moveTo and Update animate the
 * card's position, size and colour toward a target widget, with the easing type taken from the
 * screen. setScreen must be called first, since Update reads the screen every frame even when no
 * transition is running.
 */
using UnityEngine;

public class FighterPanel : MonoBehaviour
{
    const string                LOCAL_PREFIX   = "Fighters";
    const string                SPECIAL_MOVE_PREFIX = "SpecialMove";
    const string                PIP_SELECTED_SPRITE  = "SelectedPip";
    const string                PIP_NOT_SELECTED_SPRITE = "nonSelectedPip";
    public UIButton             _buttonAdd;
    public UIWidget             _fighterPanel;
    public int                  _fighterIndex;
    public UISprite             _fighterImage;
    public UITexture            _fighterTexture;
    public UILabel              _fighterLabel;
    public UISprite             _stat1Icon;
    public UISprite             _stat2Icon;
    public UISprite             _stat3Icon;
    public UILabel              _stat1Label;
    public UILabel              _stat2Label;
    public UILabel              _stat3Label;
    public UILabel              _statSpecialMove;

    public UISprite[]           _costumePips;
    public UISprite             _costumeBtn;
    public UISprite             _costumeBar;

    ComponentTextShadow[]       _textShadows;
    bool                        _isTransitioning;
    public bool                 _pIsTransitioning { get { return _isTransitioning; } }
    float                       _transitionTime;
    float                       _currentTransitionTime;
    Vector3                     _startPosition;
    int                         _startWidth;
    int                         _startHeight;
    Color                       _startColour;
    Color                       _endColour;
    
    /// <summary>
    /// NUM_FIGHTERS stands for no fighter here, and in the swap checks below it means no alternate
    /// costume.
    /// </summary>
    GameDefines.EFighters       _fighter                    = GameDefines.EFighters.NUM_FIGHTERS;
    /// <summary>
    /// _costumeIndex selects the highlighted pip; _numCostumes counts alternates, so pip indices
    /// run from 0 to _numCostumes.
    /// </summary>
    int                         _costumeIndex               = 0;
    int                         _numCostumes                = 0;
    GameDefines.FighterDetails   _fighterDetails;

    UIWidget                    _targetposition; 
    SelectFighterScreen         _screen;

    void                        Update()
    {
        if (_buttonAdd != null)
        {
            // Runs every frame before the transition check, so even an idle card's add button
            // follows team changes. It is enabled only when the team has room and this fighter is
            // not in it.
            _buttonAdd.isEnabled = !_screen._pHasFullTeam && _screen.IsFighterInTeam(_fighter) == false;
        }

        if (!_isTransitioning)
        { return; }

        _currentTransitionTime += RealTime.deltaTime; 
        float timePercentage = Mathf.Clamp01(_currentTransitionTime / _transitionTime);
        float positionPerc = Easing.Ease(_screen._easeType, timePercentage, 1.0f, 0.0f, 1.0f); 

        _fighterPanel.transform.position = Vector3.Lerp(_startPosition, _targetposition.transform.position, positionPerc); 
          
        int currentWidth = (int)Mathf.Lerp(_startWidth, _targetposition.width, positionPerc);
        int currentHeight = (int)Mathf.Lerp(_startHeight, _targetposition.height, positionPerc);
        _fighterPanel.SetDimensions(currentWidth, currentHeight);
        _fighterPanel.color = Color.Lerp(_startColour, _endColour, positionPerc);
         
        if (positionPerc == 1.0f)
        {  
            _isTransitioning = false;  
        }
    }
    
    public void                 OnCostumePressed()
    {
        // A swap type of NUM_FIGHTERS or beyond means there is no alternate, so the press is
        // ignored.
        if (_fighterDetails._swapType >= GameDefines.EFighters.NUM_FIGHTERS)
        { return; }

        // Advances and wraps to 0 once it passes _numCostumes; e.g. with one alternate, 0 goes to
        // 1 and 1 goes back to 0.
        _costumeIndex ++;
        if (_costumeIndex > _numCostumes)
        { _costumeIndex = 0; }

        SoundGUIPress();

        // The card is reloaded as the swap fighter. SetFighterData sets the costume index again
        // from that fighter's details before the pips are redrawn.
        SetFighterData(_fighterDetails._swapType, _fighterIndex);
        refreshPips();
    }
    
	public void                 OnAddPressed()
    {
        SoundGUIPress();
        // Adds the type held in the currently loaded details, which after a costume swap is the
        // swap fighter's entry.
        _screen.SetTeamFighter(_fighterDetails._type);
    }

    public void                 setScreen(SelectFighterScreen screen)
    {
        _screen = screen;
        ComponentBranding[] branders = gameObject.GetComponentsInChildren<ComponentBranding>(true);
        foreach (ComponentBranding brander in branders)
        {
            brander.setBrandingColor();
        }
    }
    
    public void                 SetFighterData(GameDefines.EFighters fighter, int index)
    {
        _fighter = fighter; 
        _fighterIndex = index;

        // The enum value indexes the global fighter table directly, so it must be a valid index
        // into that table.
        _fighterDetails = GameDefines.GlobalDefines._fighters[(int)fighter];
        // A fighter with its own select panel starts on pip 0, otherwise on pip 1.
        _costumeIndex = _fighterDetails._hasOwnSelectPanel ? 0 : 1;
        PersonalLogs.KayLog("FIGHTER NAME : Fighters." + _fighterDetails._type.ToString());
        SetLocalText(_statSpecialMove, SPECIAL_MOVE_PREFIX + "." + _fighterDetails._localisationIdSpecialMove);

        SetText(_stat1Label, _fighterDetails._statStrength.ToString());
        SetText(_stat2Label, _fighterDetails._statSpeed.ToString());
        SetText(_stat3Label, _fighterDetails._statLife.ToString());

        // Order matters: setNumCostumes reads _fighterDetails and _costumeIndex as set above to
        // show the pips and highlight the current one.
        setNumCostumes();
        setCostumeVisuals(_fighterDetails);
    }
    
    public void                 hide()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    public void                 moveTo(UIWidget newPositionWidget, float transitionTime, bool doHighlight = false)
	{
        // Read before activating, so a card that was hidden snaps to its target instead of
        // animating.
        bool activeAlready = gameObject.activeInHierarchy; 
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        
        if (transitionTime == 0 || !activeAlready)
        { 
            _fighterPanel.transform.position = newPositionWidget.transform.position; 
            _fighterPanel.SetDimensions(newPositionWidget.width, newPositionWidget.height);
            // Snapping also applies the final colour: COLOR_ENABLED when highlighted, otherwise
            // COLOR_DISABLED.
            _fighterPanel.color = doHighlight ? GameDefines.GlobalDefines.COLOR_ENABLED : GameDefines.GlobalDefines.COLOR_DISABLED;
        }
        else
        { 
            _targetposition = newPositionWidget;   
            _transitionTime = transitionTime; 
            _currentTransitionTime = 0; 
            _isTransitioning = true;
             
            _startPosition = _fighterPanel.transform.position;
            _startWidth = _fighterPanel.width;
            _startHeight = _fighterPanel.height;
            _startColour = _fighterPanel.color; 
            _endColour = doHighlight ? GameDefines.GlobalDefines.COLOR_ENABLED : GameDefines.GlobalDefines.COLOR_DISABLED;
        }  
	}
	


	private void	            refreshPips()
	{
        if (_costumePips == null || _costumePips.Length == 0)
        { return; }

        for (int i = 0, maxI = _costumePips.Length; i < maxI; i++)
        {
            if (_costumePips[i] == null)
            { continue; }

            // Only the pip whose index equals _costumeIndex gets the selected sprite; every other
            // pip gets the unselected one.
            _costumePips[i].spriteName = i == _costumeIndex ? PIP_SELECTED_SPRITE : PIP_NOT_SELECTED_SPRITE;
        }
	}

    
    private void                refreshShadows()
    {
        // Children are searched once and the array is cached for later calls. The default search
        // skips inactive children.
        if (_textShadows == null)
        { _textShadows = gameObject.GetComponentsInChildren<ComponentTextShadow>(); }

        if (_textShadows == null || _textShadows.Length == 0)
        { return; }
        
        for (int i =0, maxI = _textShadows.Length; i < maxI; i ++)
        { _textShadows[i].setShadowText(); }
    }

    private void                setCostumeVisuals(GameDefines.FighterDetails detailsToShow)
    {
        string fighter = detailsToShow._type.ToString();
        PersonalLogs.KayLog("FIGHTER NAME : Fighters." + fighter);
        SetLocalText(_fighterLabel, LOCAL_PREFIX + "." + fighter);
        SetTexture(_fighterTexture, fighter);
        refreshShadows();
    }

    private void                setNumCostumes()
    {
        _numCostumes = 0;
        // One alternate counts only when a swap type exists and the current release id has reached
        // that swap fighter's release id.
        if (_fighterDetails._swapType != GameDefines.EFighters.NUM_FIGHTERS 
            && GameDefines.GlobalDefines._pReleaseId >= GameDefines.GlobalDefines._fighters[(int)_fighterDetails._swapType]._releaseId)
        { _numCostumes ++; }
         
        for (int i = 0, maxI = _costumePips.Length; i < maxI; i++)
        {
            if (_costumePips[i] == null)
            { continue; }

            // Pip i shows when i is at most _numCostumes: with no alternate only pip 0 shows, and
            // with one alternate pips 0 and 1 show.
            _costumePips[i].gameObject.SetActive(_numCostumes >= i);
        }

        if (_costumeBtn != null)
        { _costumeBtn.gameObject.SetActive(_numCostumes >= 1); }
        if (_costumeBar != null)
        { _costumeBar.gameObject.SetActive(_numCostumes >= 1);}
        refreshPips();
    }

    private void                SetLocalText(UILabel obj, string path) 
    {
        PersonalLogs.KayLog("FIGHTER NAME : " + LocalisationFacade.Instance.GetString(path));
        SetText(obj, LocalisationFacade.Instance.GetString(path)); 
    }

    private void                SetText(UILabel obj, string text) 
	{
		if (obj != null)
        { obj.text = text; } 
    }

    void                        SetSprite(UISprite obj, string image) 
	{
		if (obj != null)
        { obj.atlas = GameDefines.GlobalDefines._pMarvel ? _screen._atlasMarvel : _screen._atlasDC; 
            obj.spriteName = image; } 
    }
    
    void                        SetTexture(UITexture obj, string fighterId)
	{
		if(obj != null)
        { 
            // A null id hides the texture by setting alpha to 0; otherwise the loaded texture is
            // shown fully opaque.
            if (fighterId == null)
            { obj.color = new Color(1,1,1,0); }
            else
            {
                obj.mainTexture = Facades<CharacterLoader>.Instance.GetCharacterTexture(fighterId);
                obj.color = new Color(1,1,1,1);
            }
        } 
    }
	
    private void                SoundGUIPress()
    {
        if( SFXTriggerManager.Instance != null )
        {
            AudioSource oSound = SFXTriggerManager.Instance.Fire("GUIBack");
            if( oSound != null )
            {
                // Lets the click sound play even while the AudioListener is paused.
                oSound.ignoreListenerPause = true;
                oSound = null;
            }
        }
    }
}
