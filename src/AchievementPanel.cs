using UnityEngine;

/// <summary>
/// Inspector-assigned widgets for one achievement entry; it has no logic of its own.
/// </summary>
public class AchievementPanel : MonoBehaviour {

	public UISprite _stateIcon;
	public UILabel _titleLabel;
	public UILabel _studsLabel;
	public GameObject _lockedBG;
	public GameObject _openBG;
}
