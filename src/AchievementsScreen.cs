using UnityEngine;

// The battle achievements, a panel each in the order of the achievements' data: its title and reward from the data,
// open when it is completed and locked when not.
public class AchievementsScreen : ProjectScreenBase
{
	protected override void OnShowScreen()
	{
		AchievementPanel[] panels = GetComponentsInChildren<AchievementPanel>(true);
		int[] indexes = AchievementSystem.Instance.GetAchievementIndexesInCategory("Battles");

		for (int i = 0; i < panels.Length && i < indexes.Length; ++i)
		{
			Achievement achi = AchievementSystem.Instance.achievements[indexes[i]];
			SetLocalText(panels[i]._titleLabel, achi.GetMetaString("NODEID"));
			SetText(panels[i]._studsLabel, achi.GetMetaString("REWARD"));
			panels[i]._openBG.SetActive(achi.completed);
			panels[i]._lockedBG.SetActive(!achi.completed);
		}

		ScreenBranding();
		ScreenShadowText();
	}
}
