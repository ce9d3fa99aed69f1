/*
 * Sends its input once when pressed down, and swaps the background sprite only when the pressed
 * state changes.
 */
using UnityEngine;

public class InputButtonPressable : MonoBehaviour
{
	public EInput _inputTypePress = EInput.NUM_INPUTS;

	public UISprite _background;

	public string _spriteNamePress;
	public string _spriteNameRelease;

	private bool _pressed;

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			InputHandlerFighter.SetInputPlayer(_inputTypePress, 1.0f);
		}

		if (_pressed != isDown && _background != null)
		{
			_background.spriteName = isDown ? _spriteNamePress : _spriteNameRelease;
		}
		_pressed = isDown;
	}
}
