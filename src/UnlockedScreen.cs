using UnityEngine;

public class UnlockedScreen : ProjectScreenBase
{
    public UILabel      _itemLabel;
    public UISprite     _itemImage;

    public void OnNextPressed()
    {
       Facades<FlowFacade>.Instance.FollowLink("Next");
    }

    protected override void OnShowScreen()
    {
        // Not local
        SetText(_itemLabel, "BATMAN UTILITY BELT");

        ScreenBranding();
        ScreenShadowText();

       
    }
}
