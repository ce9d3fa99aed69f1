/*
 * Applies the screen branding each time this sidebar layer is shown.
 */
using UnityEngine;

public class SidebarLayer : ProjectScreenBase
{
    protected override void OnShowScreen()
    {
        ScreenBranding();
    }
}
