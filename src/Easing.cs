using UnityEngine;

/// <summary>
/// Easing curves for tweens: a value between from and to at time t of duration.
/// </summary>
public static class Easing
{
	public enum EaseType
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public static float Ease(Easing.EaseType type, float t, float duration, float from, float to)
	{
		float p = duration > 0f ? Mathf.Clamp01(t / duration) : 1f;
		switch (type)
		{
			case EaseType.EaseIn:		p = p * p;										break;
			case EaseType.EaseOut:		p = p * (2f - p);								break;
			case EaseType.EaseInOut:	p = p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;	break;
		}
		return from + (to - from) * p;
	}
}
