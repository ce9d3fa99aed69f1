/*
 * Animates one fighter portrait in a HUD. moveTo either snaps the widget onto a target widget or
 * starts a timed transition. Update then moves the position, size and overlay colour toward that
 * target each frame until the eased progress reaches 1. setScreen must run before any transition,
 * because Update reads the easing type from the stored HUD. SetFighterData picks the portrait
 * sprite by the fighter enum's name and clears the KO marker, and a highlight index from 0 to 2
 * chooses both the overlay alpha and the draw depths.
 */
using System.Collections.Generic; 
using UnityEngine;

public class FighterCharacter : MonoBehaviour
{ 
    public int                  _fighterIndex;
    public UISprite             _fighterImage;
    public UISprite             _overlay; 
    public UISprite             _ko; 
    public UIWidget             _fighterCharacter;  

    bool                        _isTransitioning; 
    float                       _transitionTime;
    float                       _currentTransitionTime; 
    Vector3                     _startPosition; 
    int                         _startWidth;
    int                         _startHeight; 
    Color                       _startColour; 
    Color                       _endColour; 
    /// <summary>
    /// Overlay colours indexed by highlightIndex, with alpha 0, 0.4 and 0.75 for indices 0, 1 and
    /// 2, so the index passed to moveTo must stay within 0 to 2.
    /// </summary>
    List<Color>                 _highlightColors;  

    GameDefines.EFighters       _fighter;
    public GameDefines.EFighters _pFighter { get { return _fighter; } }
    UIWidget                    _targetposition; 
    HUD                         _screen;   
    
    public FighterCharacter()
    { 
        List<Color> col = new List<Color>(3);
        col.Add(new Color(1.0f, 1.0f, 1.0f, 0.0f));
        col.Add(new Color(1.0f, 1.0f, 1.0f, 0.4f));
        col.Add(new Color(1.0f, 1.0f, 1.0f, 0.75f));
        _highlightColors = col;  
    }

    void                        Update()
    {
        if (!_isTransitioning)
        { return; }

        _currentTransitionTime += RealTime.deltaTime; 
        // Progress is elapsed time over the duration, clamped to 0..1; e.g. with a 0.5 s
        // transition, timePercentage is 0.5 after 0.25 s, before easing.
        float timePercentage = Mathf.Clamp01(_currentTransitionTime / _transitionTime);
        float positionPerc = Easing.Ease(_screen._easeType, timePercentage, 1.0f, 0.0f, 1.0f); 

        // Start values were captured in moveTo, but the target widget is read again each frame, so
        // a target that moves during the transition is followed.
        _fighterCharacter.transform.position = Vector3.Lerp(_startPosition, _targetposition.transform.position, positionPerc); 
          
        int currentWidth = (int)Mathf.Lerp(_startWidth, _targetposition.width, positionPerc);
        int currentHeight = (int)Mathf.Lerp(_startHeight, _targetposition.height, positionPerc);
        _fighterCharacter.SetDimensions(currentWidth, currentHeight);
        if (_overlay != null)
        { _overlay.color = Color.Lerp(_startColour, _endColour, positionPerc); }
         
        // The transition stops only once the eased value equals exactly 1.0; until then every
        // frame rewrites position, size and overlay colour.
        if (positionPerc == 1.0f)
        {  
            _isTransitioning = false;  
        }
    }

    public void                 setScreen(HUD screen)
    {
        _screen = screen;
        // The true argument includes inactive children, so branding reaches every
        // ComponentBranding below this object.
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
        SetSprite(_fighterImage, fighter.ToString());
        SetFighterDead(false);
    }

    public void                 SetFighterDead(bool isDead)
    {
        if (_ko != null)
        {
            _ko.gameObject.SetActive(isDead);
        }
    }
    
    public void                 hide()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    public void                 moveTo(UIWidget newPositionWidget, float transitionTime, int highlightIndex = 0, string debugColor = "#f0f")
	{
        // Read before activating, so a portrait that was hidden snaps straight to the target
        // instead of animating from wherever it was left.
        bool activeAlready = gameObject.activeInHierarchy; 
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
         
        // The KO marker stays above the character widget, overlay and image, and each highlight
        // step lowers the whole stack by 2; e.g. index 0 gives 105, 102, 101, 100 and index 2
        // gives 101, 98, 97, 96.
        _ko.depth = 105 - (highlightIndex * 2);
        _fighterCharacter.depth = 102 - (highlightIndex * 2);
        if (_overlay != null)
        { _overlay.depth = 101 - (highlightIndex * 2); }
        _fighterImage.depth = 100 - (highlightIndex * 2);
        
        // A zero duration snaps too, and the overlay takes its final highlight colour at once.
        if (transitionTime == 0 || !activeAlready)
        { 
            _fighterCharacter.transform.position = newPositionWidget.transform.position; 
            _fighterCharacter.SetDimensions(newPositionWidget.width, newPositionWidget.height);
            if (_overlay != null)
            { _overlay.color = _highlightColors[highlightIndex]; }
        }
        else
        { 
            _targetposition = newPositionWidget;   
            _transitionTime = transitionTime; 
            _currentTransitionTime = 0; 
            _isTransitioning = true;
             
            // Start values come from the widget's current state, so calling moveTo during a
            // running transition restarts it from the current spot.
            _startPosition = _fighterCharacter.transform.position;
            _startWidth = _fighterCharacter.width;
            _startHeight = _fighterCharacter.height;
            if (_overlay != null)
            {
                _startColour = _overlay.color; 
                _endColour = _highlightColors[highlightIndex];
            }
        }  
	}
	

    void                        SetSprite(UISprite obj, string image) 
	{
		if (obj != null)
        { obj.spriteName = image; } 
    }
}
