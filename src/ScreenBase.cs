using System;
using UnityEngine;

/// <summary>
/// MonoBehaviour base of all screens. The flow shows a screen when its location's view is shown: the screen sets
/// itself up the first time (OnInitialise) and on every showing (OnShowScreen), and leaves along a flow link.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	private bool _initialised = false;
	private Action _onExited = null;
	private float _exitTimer = 0.0f;

	// Called by the flow each time the screen's view is shown.
	internal void ShowScreen()
	{
		if (!_initialised)
		{
			_initialised = true;
			OnInitialise();
		}
		OnShowScreen();
	}

	// Leaves the screen: onExited is called once the delay (real time, as screens run while the game is paused) is over.
	protected void ExitScreen(Action onExited, float delay = 0)
	{
		_onExited = onExited;
		_exitTimer = delay;
		if (delay <= 0.0f)
		{
			Exited();
		}
	}

	// Follows the flow link, leaving the screen first.
	protected void Navigate(string link)
	{
		Navigate(link, true);
	}

	protected void Navigate(string link, bool exitScreen)
	{
		if (exitScreen)
		{
			ExitScreen(() => { Facades<FlowFacade>.Instance.FollowLink(link); });
		}
		else
		{
			Facades<FlowFacade>.Instance.FollowLink(link);
		}
	}

	protected virtual void OnInitialise()
	{
	}

	protected virtual void OnShowScreen()
	{
	}

	protected virtual void Update()
	{
		if (_onExited == null)
		{
			return;
		}
		_exitTimer -= RealTime.deltaTime;
		if (_exitTimer <= 0.0f)
		{
			Exited();
		}
	}

	private void Exited()
	{
		Action onExited = _onExited;
		_onExited = null;
		onExited();
	}
}
