/*
 * Holds one unlock entry's UI references, plus its achievement name and pickup type, which are
 * hidden from the Inspector.
 */
using UnityEngine;

public class UnlocksPanel : MonoBehaviour
{
	public UISprite			_stateIcon;
	public UILabel			_studsLabel;
	public UILabel			_nameLabel;
	public GameObject		_lockedBG;

    [HideInInspector]
    public string _achiName;

    [HideInInspector]
    public GameDefines.EPickupType _pickUpType;
}
