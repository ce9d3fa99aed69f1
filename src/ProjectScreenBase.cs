/*
 * Extends ScreenBase with static helpers that fire interface sounds and set label text or sprite
 * names, plus instance helpers that refresh branding colours and text shadows under the screen.
 */
using UnityEngine;

public class ProjectScreenBase : ScreenBase
{
	/// <summary>
	/// Scratch holder for the source just fired; each sound helper clears it after use.
	/// </summary>
	private static AudioSource _dummySource = null;

	/// <summary>
	/// Fires the GUIBack trigger if the manager exists and sets ignoreListenerPause so the sound
	/// plays even while the AudioListener is paused.
	/// </summary>
	public static void SoundGUIBack(){
		if (SFXTriggerManager.Instance!=null) {
			_dummySource=SFXTriggerManager.Instance.Fire("GUIBack");
			if (_dummySource!=null) {
				_dummySource.ignoreListenerPause=true;
				_dummySource=null;
			}
		}
		
	}
	
	
	public static void SoundGUIPress(){
		
		if (SFXTriggerManager.Instance!=null) {
			_dummySource=SFXTriggerManager.Instance.Fire("GUIPress");
			if (_dummySource!=null) {
				_dummySource.ignoreListenerPause=true;
				_dummySource=null;
			}
		}
		
	}
	
	public static void SoundGUIRelease(){
		
		if (SFXTriggerManager.Instance!=null) {
			_dummySource=SFXTriggerManager.Instance.Fire("GUIRelease");
			if (_dummySource!=null) {
				_dummySource.ignoreListenerPause=true;
				_dummySource=null;
			}
		}
		
	}
	
	/// <summary>
	/// Plays nothing.
	/// </summary>
	public static void SoundGUIHover(){
		
	}

	/// <summary>
	/// Looks the text up in the localisation table by path, then sets it with SetText.
	/// </summary>
	public static void SetLocalText(UILabel obj, string path)
	{
      SetText(obj, LocalisationFacade.Instance.GetString(path));
	}

    /// <summary>
    /// Null labels are ignored. After setting the text, each ComponentTextShadow under the label,
    /// inactive ones included, is refreshed so shadow copies match.
    /// </summary>
    public static void SetText(UILabel obj, string text)
    {
        if (obj != null)
        {
            obj.text = text;

            ComponentTextShadow[] shadows = obj.GetComponentsInChildren<ComponentTextShadow>(true);
		
            foreach (ComponentTextShadow shadow in shadows)
            {
                shadow.setShadowText();
            }
        }
    }

    public static void SetSprite(UISprite obj, string image)
    {
        if (obj != null)
        {
            obj.spriteName = image;
        }
    }

    public void OnMutePressed()
    {
		PersonalLogs.KayLog("Mute Pressed");
        SoundManager.Mute();

    }
	
	public void ScreenBranding()
	{
        
		// Passing true also collects components on inactive children.
		ComponentBranding[] objects  = this.gameObject.GetComponentsInChildren<ComponentBranding>(true);
		PersonalLogs.KayLog("COLOURING TEXTURE"+objects.Length);
		foreach (ComponentBranding obj in objects) 
		{
            PersonalLogs.KayLog("COLOURING TEXTURE");
			obj.setBrandingColor();
		}
	}

	public void ScreenShadowText()
	{
        
		ComponentTextShadow[] shadows  = this.GetComponentsInChildren<ComponentTextShadow>(true);
		
		foreach (ComponentTextShadow shadow in shadows) 
		{
			shadow.setShadowText();
		}
	}
    
    
}
