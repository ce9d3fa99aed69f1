/*
 * Scales this object from startScale to endScale over duration seconds with the chosen easing,
 * after delay; Awake snaps to startScale and starts at once when playAutomatically is set.
 */
using UnityEngine;

public class TweenObjectScale : MonoBehaviour
{
		public Vector3 startScale = Vector3.zero;
		public Vector3 endScale = Vector3.one;

		public float duration = 0.25f;
		public float delay;

		public bool playAutomatically = true;
		public Easing.EaseType easeType;

		private bool _tweening;
		private float _startTime;

		private void Awake()
		{
				transform.localScale = startScale;

				if ( playAutomatically )
				{
						BeginEffect();
				}
		}

		private void Update()
		{
				if ( !_tweening )
				{	return;		}

				if ( Time.time < _startTime )
				{	return;		}

				float elapsedTime = Time.time - _startTime;

				if ( elapsedTime < duration )
				{
						// With duration 0.25, at 0.1 seconds Easing.Ease gets 0.1 of 0.25, and its
						// 0-to-1 result blends the scales.
						float scalePerc = Easing.Ease( easeType, elapsedTime, duration, 0.0f, 1.0f );
						transform.localScale = Vector3.Lerp( startScale, endScale, scalePerc );
				}
				else
				{
						transform.localScale = endScale;
						_tweening = false;
				}
		}

		public void SetStartScale()
		{
				transform.localScale = startScale;
		}

		public void BeginEffect()
		{
				_tweening 	= true;
				_startTime 	= Time.time + delay;
		}
}
