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
        // the item just unlocked: the last unlock completed, as they complete in the order of their studs
        int[] unlocks = AchievementSystem.Instance.GetAchievementIndexesInCategory("Unlocks");
        // Scans from the end. If nothing is complete, the label keeps its previous text.
        for (int i = unlocks.Length - 1; i >= 0; --i)
        {
            Achievement achi = AchievementSystem.Instance.achievements[unlocks[i]];
            if (achi.completed)
            {
                SetLocalText(_itemLabel, achi.GetMetaString("NODEID"));
                break;
            }
        }

        ScreenBranding();
        ScreenShadowText();

       
    }
}
