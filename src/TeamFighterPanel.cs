/*
 * One team slot on the fighter selection screen. It holds the chosen fighter, with NUM_FIGHTERS
 * meaning empty, and shows either the fighter's character texture or a placeholder sprite.
 * SetFighterData fills the slot and shows its delete button; ResetFighterData and the delete
 * button empty it again. setScreen must be called before SetSprite, which takes its atlas from the
 * screen.
 */
using UnityEngine;

public class TeamFighterPanel : MonoBehaviour
{
    private const string TEAM_UNSET = "unknown";
    private const string TEAM_TEMP  = "BATMAN";

    public UIButton _fighterDelete;
    public UISprite _fighterImage;
    public UITexture _fighterTexture;

    private SelectFighterScreen _screen;
    private GameDefines.EFighters _fighter = GameDefines.EFighters.NUM_FIGHTERS;

    public GameDefines.EFighters _pFighter
    {
        get { return _fighter;  }
        set { _fighter = value; }
    }

    public void setScreen(SelectFighterScreen screen)
    {
        _screen = screen;
        // Colours for MARVEL/DC       
        ComponentBranding [] _brandingData = gameObject.GetComponentsInChildren<ComponentBranding>(true);
        PersonalLogs.KayLog("COLOURING TEXTURE" + _brandingData.Length.ToString());

        for(int i = 0; i < _brandingData.Length; ++i)
        {
            _brandingData[i].setBrandingColor();
        }
    }

    public void OnDeletePressed()
    {
        SoundGUIPress();

        // A hand-edited team no longer counts as random in the achievement stats.
        GameDefines.GlobalDefines._randomTeam = false;
        ResetFighterData();
    }

    public void SetFighterData(GameDefines.EFighters fighter)
    {
        _fighter = fighter;
        SetTexture(_fighterTexture, fighter.ToString());
        if (_fighterDelete != null)
        {
            _fighterDelete.gameObject.SetActive(true);
        }
    }

    public void ResetFighterData()
    {
        _fighter = GameDefines.EFighters.NUM_FIGHTERS;
        SetTexture(_fighterTexture, null);
        if (_fighterDelete != null)
        {
            _fighterDelete.gameObject.SetActive(false);
        }
    }

    private void SetText(UILabel obj, string text)
    {
        if (obj != null)
        {
            obj.text = text;
        }
    }

    private void SetSprite(UISprite obj, string image)
    {
        if (obj != null)
        {
            // The atlas follows the global brand flag, choosing between the screen's two atlases.
            obj.atlas = GameDefines.GlobalDefines._pMarvel ? _screen._atlasMarvel : _screen._atlasDC;
            obj.spriteName = image;
        }
    }

    private void SetTexture(UITexture obj, string fighterId)
    {
        if (obj != null)
        {
            // An empty slot shows the placeholder image and makes the texture fully transparent
            // instead of clearing it.
            if (fighterId == null)
            {
                _fighterImage.gameObject.SetActive(true);
                obj.color = new Color(1,1,1,0);
            }
            else
            {
                _fighterImage.gameObject.SetActive(false);
                // The character texture is looked up by the fighter enum's name.
                obj.mainTexture = Facades<CharacterLoader>.Instance.GetCharacterTexture(fighterId);
                obj.color = new Color(1,1,1,1);
            }
        }
    }

    private void SoundGUIPress()
    {
        if (SFXTriggerManager.Instance != null)
        {
            AudioSource source = SFXTriggerManager.Instance.Fire("GUIBack");
            // SFXTriggerManager ISNT the only method of managing SFX firing, so 
            // provide this temporary solution. Allow the SFX to continue if the
            // flow's metapause is triggered
            if (source != null)
            {
                source.ignoreListenerPause = true;
                source = null;
            }
        }
    }
}
