/*
 * Works as an on-screen stick. Drag deltas add up, clamped to ±20, and LateUpdate turns their
 * signs into all-or-nothing movement inputs every frame. The thumb sprite follows the same drag,
 * kept inside the container and a circle of half its width. Starting or ending a drag resets
 * everything to neutral.
 */
using UnityEngine;
using System;

public class InputVirtualStick : MonoBehaviour
{
	public bool _renderDebugInfo;

	public UISprite thumbSprite;
	public UIWidget thumbContainer;
	
	public UISprite _background;

	public string _spriteNamePress;
	public string _spriteNameRelease;

	private Vector2 _delta = Vector2.zero;
	private Vector2 _thumbDelta = Vector2.zero;

	private const float PIXEL_AREA_INV = 0.0033333334f;
	private const float INPUT_DELTAS_MAX = 20.0f;

	/// <summary>
	/// The radius is half the container width. It stays 0 if no container is set.
	/// </summary>
	private float _maxThumbDist = 0.0f;
	private float _maxThumbDistSqr = 0.0f;

	private void Start()
	{
		if (thumbContainer != null)
		{
			_maxThumbDist = thumbContainer.width * 0.5f;
			_maxThumbDistSqr = _maxThumbDist * _maxThumbDist;
		}
		Reset();
	}

	private void LateUpdate()
	{
		// Only the sign matters, so any positive y sends MOVE_FORWARD at 1.0, and zero sends 0 to
		// both directions on that axis.
		InputHandlerFighter.SetInputPlayer(EInput.MOVE_FORWARD,		_delta.y > 0.0 ? 1.0f : 0.0f);
		InputHandlerFighter.SetInputPlayer(EInput.MOVE_BACKWARD,	_delta.y < 0.0 ? 1.0f : 0.0f);
		InputHandlerFighter.SetInputPlayer(EInput.MOVE_LEFT,		_delta.x < 0.0 ? 1.0f : 0.0f);
		InputHandlerFighter.SetInputPlayer(EInput.MOVE_RIGHT,		_delta.x > 0.0 ? 1.0f : 0.0f);
	}

	private void OnDragStart()
	{
		Reset();
		if (_renderDebugInfo)
		{
			Debug.Log("ON DRAG -START-");
		}

		if (_background != null)
		{
			_background.spriteName = _spriteNamePress;
		}
	}

	private void OnDrag(Vector2 delta)
	{
		_delta.x += delta.x;
		_delta.y += delta.y;
		
		// The ±20 clamp keeps a long drag from needing an equally long reverse drag before the
		// direction flips.
		_delta.x = Mathf.Clamp(_delta.x, -INPUT_DELTAS_MAX, INPUT_DELTAS_MAX);
		_delta.y = Mathf.Clamp(_delta.y, -INPUT_DELTAS_MAX, INPUT_DELTAS_MAX);

		if (thumbSprite != null && thumbContainer != null)
		{
			Vector2 halfParentSize = new Vector2(thumbContainer.width, thumbContainer.height) * 0.5f;
			_thumbDelta.x += delta.x;
			_thumbDelta.y += delta.y;

			_thumbDelta.x = Mathf.Clamp(_thumbDelta.x, -halfParentSize.x, halfParentSize.x);
			_thumbDelta.y = Mathf.Clamp(_thumbDelta.y, -halfParentSize.y, halfParentSize.y);

			float thumbDeltaSqrMag = _thumbDelta.sqrMagnitude;
			Vector2 thumbNormal = _thumbDelta;

			// Pulls the thumb back onto the circle. For example, with a 100-wide container the
			// radius is 50, so (40, 40) has a squared length of 3200 > 2500 and becomes about
			// (35.4, 35.4).
			if (thumbDeltaSqrMag > _maxThumbDistSqr)
			{
				thumbNormal.Normalize();
				thumbNormal *= _maxThumbDist;
			}

			thumbSprite.transform.localPosition = new Vector3(thumbNormal.x, thumbNormal.y, 0);
		}

		if (_renderDebugInfo)
		{
			Debug.Log("ON DRAG - " + delta);
		}
	}

	private void OnDragEnd()
	{
		Reset();
		if (_renderDebugInfo)
		{
			Debug.Log("ON DRAG -END-");
		}

		if (_background != null)
		{
			_background.spriteName = _spriteNameRelease;
		}
	}

	private void Reset()
	{
		_delta = Vector2.zero;

		if (thumbSprite != null)
		{
			_thumbDelta = Vector2.zero;
			thumbSprite.transform.localPosition = Vector3.zero;
		}
	}
}
