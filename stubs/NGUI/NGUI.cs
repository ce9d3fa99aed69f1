// Stand-in for NGUI (Tasharen Entertainment's UI library), in its global namespace: the widgets, buttons, tweens, event
// delegates and event messages that src uses. Nothing is drawn: widgets hold their state for the host to print.
using System;
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

// NGUI's clock: the frame time without Time.timeScale, so that screens still move while the game is paused.
public static class RealTime
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

// A call set up in the editor: a method of a script, by name, with an optional argument.
[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	public object parameter;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Execute()
	{
		if (target != null)
			target.CallMessage(methodName, parameter);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		foreach (EventDelegate del in list.ToArray())
			del.Execute();
	}
}

// NGUI's input: it sends touches and clicks (OnClick, OnPress, OnDrag...) to the GameObject under the pointer.
public class UICamera : MonoBehaviour
{
	// Sends the message, with its argument if any, to every script on the GameObject, as Unity's SendMessage does.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj);
	}
}

public class UIAtlas : MonoBehaviour
{
}

public abstract class UIRect : MonoBehaviour
{
}

public class UIPanel : UIRect
{
	// Rebuilds the panel's draw calls; nothing is drawn here.
	public void Refresh() { }
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public abstract class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool _isEnabled = true;

	// A disabled button takes no clicks.
	public virtual bool isEnabled
	{
		get { return enabled && _isEnabled; }
		set { _isEnabled = value; }
	}

	void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}

// Lays its children out in cells, row by row (maxPerLine a row; 0 for one row).
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in transform)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i;
			int y = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(x * cellWidth, -y * cellHeight, child.localPosition.z);
			i++;
		}
	}
}

public class UIScrollView : MonoBehaviour
{
	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// Scrolls back to the start; nothing scrolls here (no drags reach a scroll view), so it is always there.
	public void ResetPosition() { }
}

// Moves a value from `from` to `to` over `duration` seconds of real time while enabled, then disables itself and
// calls onFinished. PlayForward / PlayReverse set the way it runs and start it.
public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _factor;
	bool _forward = true;

	public Direction direction { get { return _forward ? Direction.Forward : Direction.Reverse; } }

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	void Play(bool forward)
	{
		_forward = forward;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		_factor = _forward ? 0f : 1f;
		OnUpdate(_factor);
	}

	void Update()
	{
		float step = duration > 0f ? RealTime.deltaTime / duration : 1f;
		_factor = Mathf.Clamp01(_factor + (_forward ? step : -step));
		OnUpdate(_factor);
		if (_factor == (_forward ? 1f : 0f))
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color.a = Mathf.Lerp(from, to, factor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = Color.Lerp(from, to, factor);
	}
}
