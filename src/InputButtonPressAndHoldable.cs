/*
 * Tells a tap from a hold. A release before _pPlayerInputChargeTime sends one press input, and
 * holding at least that long sends the held input every frame.
 */
using UnityEngine;

public class InputButtonPressAndHoldable : MonoBehaviour
{
	public EInput _inputTypeHeld;
	public EInput _inputTypePress;

	public UISprite _background;

	public string _spriteNamePress;
	public string _spriteNameRelease;

	private bool _buttonHeld = false;
	private bool _buttonReleased = false;

	private float _timerButtonHold = 0.0f;

	private void OnPress(bool isDown)
	{
		if (_buttonHeld && !isDown)
		{
			_buttonReleased = true;
		}

		if (_buttonHeld != isDown && _background != null)
		{
			_background.spriteName = isDown ? _spriteNamePress : _spriteNameRelease;
		}
		_buttonHeld = isDown;
	}

	private void LateUpdate()
	{
		// The release is handled before the timer reset below, so the timer still holds the length
		// of the hold.
		if (_buttonReleased)
		{
			_buttonReleased = false;
			if (_timerButtonHold < GameDefines.GlobalDefines._pPlayerInputChargeTime)
			{
				InputHandlerFighter.SetInputPlayer(_inputTypePress, 1.0f);
			}
		}

		if(_buttonHeld)
		{
			_timerButtonHold += Time.deltaTime;
			if(_timerButtonHold >= GameDefines.GlobalDefines._pPlayerInputChargeTime)
			{
				InputHandlerFighter.SetInputPlayer(_inputTypeHeld, 1.0f);
			}
		}
		else
		{
			_timerButtonHold = 0.0f;
		}
	}
}
