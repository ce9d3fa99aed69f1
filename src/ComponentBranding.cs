using UnityEngine;

/// <summary>
/// Colours the widget it sits on in the brand of the game's release: Marvel or DC.
/// </summary>
public class ComponentBranding : MonoBehaviour
{
	public Color _marvelColour = Color.red;
	public Color _dcColour = Color.blue;

	public void setBrandingColor()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = GameDefines.GlobalDefines._pMarvel ? _marvelColour : _dcColour;
		}
	}
}
