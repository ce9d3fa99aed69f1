/*
 * Starts the tutorial when the screen is shown, and follows the flow's "Next" link when next is
 * pressed.
 */
using UnityEngine;

public class TutorialScreen : ScreenBase
{
    public void OnNextPressed()
    {
        Facades<FlowFacade>.Instance.FollowLink("Next");
    }

    protected override void OnShowScreen()
    {
        ManagerTutorial._pInstance.StartTutorial();
    }

    private void SetSprite(UISprite obj, string image)
    {
        if (obj != null)
        {
            obj.spriteName = image;
        }
    }
}
