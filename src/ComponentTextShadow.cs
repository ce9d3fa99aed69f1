using UnityEngine;

/// <summary>
/// A label's drop shadow: sits on a label under the one it shadows (its parent) and shows the same text.
/// </summary>
public class ComponentTextShadow : MonoBehaviour
{
	public void setShadowText()
	{
		UILabel shadow = GetComponent<UILabel>();
		UILabel source = transform.parent != null ? transform.parent.GetComponent<UILabel>() : null;
		if (shadow != null && source != null)
		{
			shadow.text = source.text;
		}
	}
}
