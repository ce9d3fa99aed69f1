/*
 * Runs a separate camera that acts only while the global special-move flag is set. It starts
 * disabled; TurnOnOrOff switches it, shows one of two background sets chosen by a global flag, and
 * starts a white fade from opaque to clear while restarting that set's scale tweens. In Update it
 * either keeps a fixed offset from a look-at transform or turns gradually toward it, publishes its
 * position globally, and advances any fade over FADE_TIME by changing the alpha of a plane
 * renderer. DoFade starts other fades on the same timer.
 */
using UnityEngine;

using System.Collections;// used for Coroutines or IEnumerators

public class CameraControllerSpecialMove : MonoBehaviour {
	public const float FADE_TIME = 0.5f;
	
	private const float CAMERA_LOOK_SPEED = 0.4f;
	
	private Vector3 _offsetFromLookAtTrans = Vector3.zero;
	private float _startFade = 1f;
	private bool _lockLookAtTransOffset = false;

	public MeshRenderer _cameraFadePlane = null;
	private Camera _camera = null;
	
	private Transform _lookAtTrans = null;
	private bool _fading = false;
	private float _targetFade = 0f;
	private float _fadeStartTime = 0f;

	public GameObject _backgroundObjectsMarvel;	//bg for the marvel fights
	public TweenObjectScale[] backgroundScalersMarvel;	//go in individually due to complexity of making prefab

	public GameObject _backgroundObjectsDC;	//bg for the DC fights
	public TweenObjectScale[] backgroundScalersDC;	//go in individually due to complexity of making prefab
	
	public bool _pFading { get {return _fading;} }


	void Awake() {
		_camera = this.GetComponent<Camera>();
		// The camera stays off until TurnOnOrOff(true) is called.
		_camera.enabled = false;
	}

	//Using Update and Late update will produce a judder on player but smooths off on background
	void Update() {
		if (!GameDefines.GlobalDefines._pSpecialMoveActive) {return;}
		if (_camera == null) { return; }
		
		if(_lookAtTrans != null) {
			if(_lockLookAtTransOffset) {
				// Locked mode keeps the offset captured in SetLookAtTransform and snaps to face
				// the target.
				transform.position = _lookAtTrans.position + _offsetFromLookAtTrans;
				transform.LookAt( _lookAtTrans.position );
			}
			else {
				// RotateTowards takes radians, so at 0.4 per second a 90 degree turn (about 1.57
				// rad) takes roughly 3.9 s.
				transform.forward = Vector3.RotateTowards( transform.forward, (_lookAtTrans.position-transform.position).normalized, CAMERA_LOOK_SPEED * Time.deltaTime, 0f);
			}
		}
		GameDefines.GlobalDefines._pActiveCameraPos = this.transform.position;
		
		if(_fading) {
			// Example: fading from 1 to 0, 0.25 s in gives 0.25 / 0.5 = 0.5, so alpha 0.5.
			float currFadeTime = Time.time - _fadeStartTime;
			if(currFadeTime / FADE_TIME < 1f) {
				float lerpValue = Mathf.Lerp(_startFade, _targetFade, currFadeTime/FADE_TIME);
				SetCameraFade(lerpValue);
			}
			else {
				// The exact target is applied once at the end so the fade does not stop short of
				// it.
				SetCameraFade(_targetFade);
				_fading = false;
			}
		}
	}

	void LateUpdate() {
		if (!GameDefines.GlobalDefines._pSpecialMoveActive) {return;}
		if (_camera == null) { return; }
	}
	
	public void SetLookAtTransform(Transform lookAtTrans, bool lockOffset = false) {
		_lookAtTrans = lookAtTrans;
		_lockLookAtTransOffset = lockOffset;
		if(lockOffset && _lookAtTrans != null) {
			// The offset is captured only when locking onto a non-null target; unlocking keeps the
			// previous offset.
			_offsetFromLookAtTrans = transform.position - _lookAtTrans.position;
		}
	}
	
	public void SetCameraFadeColor(Color col) {
		// Only RGB is replaced so the current fade alpha is kept.
		Color c = _cameraFadePlane.material.color;
		c.r = col.r;
		c.g = col.g;
		c.b = col.b;
		_cameraFadePlane.material.color = c;
	}
	
	private void SetCameraFade(float a) {
		if(_cameraFadePlane == null) {return;}
		Color c = _cameraFadePlane.material.color;
		c.a = a;
		_cameraFadePlane.material.color = c;
		// The plane renderer is switched off once fully transparent.
		_cameraFadePlane.enabled = (a>0f);
	}
	
	public void DoFade(float start, float target) {
		// The start value is applied at once rather than waiting for the next Update.
		SetCameraFade(start);
		_startFade = start;
		_targetFade = target;
		_fading = true;
		_fadeStartTime = Time.time;
	}
	
	public void HideBackground() {
		_backgroundObjectsMarvel.SetActive(false);
		_backgroundObjectsDC.SetActive(false);
	}
	
	public void TurnOnOrOff(bool on) {
		if (_camera == null) { return; }
		_camera.enabled = on;
		
		// When on, exactly one background set is shown; when off, both are hidden.
		_backgroundObjectsMarvel.SetActive(on && GameDefines.GlobalDefines._pMarvel);	//only if player turned on
		_backgroundObjectsDC.SetActive(on && !GameDefines.GlobalDefines._pMarvel);
		
		if(on && _cameraFadePlane != null) {
			SetCameraFadeColor(Color.white);
			SetCameraFade(1f);
			_startFade = 1f;
			_targetFade = 0f;
			_fading = true;
			_fadeStartTime = Time.time;
			
			//bg
			if( GameDefines.GlobalDefines._pMarvel)
			{
				// Each scaler is reset to its start scale before its effect begins, so every
				// activation replays the tween from the beginning.
				for (int i = 0, max = backgroundScalersMarvel.Length; i < max; i++)
				{
					backgroundScalersMarvel[i].SetStartScale();
					backgroundScalersMarvel[i].BeginEffect();
				}
			}
			else
			{
				for (int i = 0, max = backgroundScalersDC.Length; i < max; i++)
				{
					backgroundScalersDC[i].SetStartScale();
					backgroundScalersDC[i].BeginEffect();
				}
			}
		}
	}
	
	private void OnDrawGizmos() {
		if(!Application.isPlaying) {
		}
	}
}
