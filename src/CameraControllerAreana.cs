using UnityEngine;
using System.Collections.Generic;

public class CameraControllerAreana : MonoBehaviour
{
    /************************************
     * Static and Const stuff
     */
    private const int RIGHT = 0;
    private const int MIDDLE = 1;
    private const int LEFT = 2;
    private const int NUM_RAILS = 3;

    private const float DIST_Y_RAISE = 1.25f;
    private const float DEBUG_SPHERE_RADIUS = 0.15f;

    private const float SPEED_LOOKAT_POS_MAX = 4.0f;
    // max disp to lookat position, use to slow down camera speed  
    private const float DISP_LOOKAT_POS_MAX_SQRD = 20.25f; // 4.5^2
    /// <summary>
    /// The reciprocal is kept so the throttle multiplies instead of divides.
    /// </summary>
    private const float DISP_LOOKAT_POS_MAX_SQRD_INV = 1.0f / 20.25f; // 4.5^2

    // The speed the camera will move at.
    private const float SPEED_CAMERA_POS_MAX = 6.5f;
    // The maximum disp before throttling speed, use to slow down camera speed  
    private const float DISP_CAMERA_POS_MAX_SQRD = 30.25f; // 5.5^2
    private const float DISP_CAMERA_POS_MAX_SQRD_INV = 1.0f / 30.25f; // 5.5^2

    // Border Test
    private const float PROP_OF_SCREEN_TO_ALLOW = 0.3F; // Percent of screen camera will allow
    /// <summary>
    /// Upper border threshold, 0.7 of the screen.
    /// </summary>
    private const float PROP_OF_SCREEN_TO_ALLOW_INVERSE = 1.0F - PROP_OF_SCREEN_TO_ALLOW;
    /// <summary>
    /// 1 / 0.3, about 3.33, maps the 0..0.3 border band onto 0..1.
    /// </summary>
    private const float PROP_OF_SCREEN_TO_ALLOW_INVERTED = 1.0F / PROP_OF_SCREEN_TO_ALLOW;
    private const float STEP_MOVE_BACK_MAX = 15.0f; // The maximum step to move camera back.

    /************************************/

    // Display Controls
    public bool _renderAll = false;
    public bool _renderRails = false;
    public bool _renderPositions = false;
    public bool _renderBorder = false;

    public float _offsetIdeal = 5.0f;              // The back dist we want to be at but not if we are offscreen
    public float _speedMaxPosLookAt = 6.0f;
    public Camera _camera;
    public Transform _startPos;

    public Transform[] _railRight = new Transform[2];
    public Transform[] _railMiddle = new Transform[2];
    public Transform[] _railLeft = new Transform[2];
    private Rail _railSub = new Rail();           // temp rail : nearest point along high / low
    private Rail _railCamera = new Rail();			   // temp rail : suedo player path

    private Rail[] _rails = new Rail[NUM_RAILS];
    private int _indexRailSub;
    private int _indexRailCamera;
    private bool _inError = false;

    private Vector3 _posLookAtCurrent = Vector3.zero;
    private Vector3 _posLookAtDesired = Vector3.zero;
    private Vector3 _posCameraDesired = Vector3.zero;

    private float _offsetCurrent = 0.0f;		           // The great, enlarging "Z"	 
    private float _distAlongSubRailNorm = 0.0f;          // If a sub rail was formed from left plot rail to middle plot rail, where is our current lookat pos on that rail (as a normalized distance)

    private Vector3 _dummyVec1 = Vector3.zero;
    private Vector3[] _dummyBoundsCorners;
    private List<PointOfInterest> _posFighters = new List<PointOfInterest>(6);

	//For PC Control
	public Vector3 _pCameraForward { get { if(_camera == null){return Vector3.forward;} return _camera.gameObject.transform.forward; } }
	/// <summary>
	/// Falls back to a fixed value when no camera is assigned, like the forward getter above.
	/// </summary>
	public Vector3 _pCameraPos { get { if(_camera == null){return Vector3.zero;} return _camera.gameObject.transform.position; } }


    // this is the layout (on the x, z map) of the 3 rails
    /* 
    right   middle    left

     -E-         -E-         -E-
      \           |           /
      | \         |         / |
      |  \        |        /  |
      |   -E-   -E-   -E-/   |
      |       camspot       | 
      |       -E-------E-  ---z
      |     /               |
      |   /                 |
      |-E-                -E-
     /         |
    x        | 
            y
     

         side   middle	   side     	
     right  -E-     -E-      -E-    left

                  camspot
          \         |       /
           \        |      /
            \       |     /
             \      |    /
              \     |   / 
               \    |  / 
                -----E- 
     right \          | 
            \         | /left		  View from above (x,z)
             \        |/			    
              -----camspot---    c	  
                  		 <- -z(ss)    h
      forward ->     
              z-- < -z            n     A
                                  i    /
                                  l   /   
                                  d  /
                                    /
                                   camspot  --------  c -> -z
                                  
                                   front cam view	
    */

    void Awake()
    {
        // Any missing plot or camera disables the controller: Update, LateUpdate and play-mode
        // gizmos all return on _inError, and the rails are never built.
        if (_railRight[0] == null ||
            _railRight[1] == null ||
            _railMiddle[0] == null ||
            _railMiddle[1] == null ||
            _railLeft[0] == null ||
            _railLeft[1] == null ||
            _camera == null)
        {
            Debug.LogError("CameraControllerArena::Awake - rail plots or camera are missing, camera is in error and will not work");
            _inError = true;

            return;
        }

        // secret pivot object
        GameObject pivotObject = new GameObject();

        // right rail vars
        _rails[RIGHT] = new Rail();
        // Element 1 is the rail start and element 0 its finish, so _forward points from plot 1
        // toward plot 0.
        _rails[RIGHT]._start = _railRight[1].position;
        _rails[RIGHT]._finish = _railRight[0].position;
        _rails[RIGHT]._displacement = _rails[RIGHT]._finish - _rails[RIGHT]._start;
        _rails[RIGHT]._length = _rails[RIGHT]._displacement.magnitude;
        _rails[RIGHT]._lengthSqrd = _rails[RIGHT]._length * _rails[RIGHT]._length;
        _rails[RIGHT]._forward = _rails[RIGHT]._displacement.normalized;
        // Setting forward on a temporary transform yields a right vector perpendicular to the
        // rail. The object is destroyed once all three rails are filled.
        pivotObject.transform.forward = _rails[RIGHT]._forward;
        _rails[RIGHT]._right = pivotObject.transform.right;

        // middle rail vars
        _rails[MIDDLE] = new Rail();
        _rails[MIDDLE]._start = _railMiddle[1].position;
        _rails[MIDDLE]._finish = _railMiddle[0].position;
        _rails[MIDDLE]._displacement = _rails[MIDDLE]._finish - _rails[MIDDLE]._start;
        _rails[MIDDLE]._length = _rails[MIDDLE]._displacement.magnitude;
        _rails[MIDDLE]._lengthSqrd = _rails[MIDDLE]._length * _rails[MIDDLE]._length;
        _rails[MIDDLE]._forward = _rails[MIDDLE]._displacement.normalized;
        pivotObject.transform.forward = _rails[MIDDLE]._forward;
        _rails[MIDDLE]._right = pivotObject.transform.right;

        // left rail vars
        _rails[LEFT] = new Rail();
        _rails[LEFT]._start = _railLeft[1].position;
        _rails[LEFT]._finish = _railLeft[0].position;
        _rails[LEFT]._displacement = _rails[LEFT]._finish - _rails[LEFT]._start;
        _rails[LEFT]._length = _rails[LEFT]._displacement.magnitude;
        _rails[LEFT]._lengthSqrd = _rails[LEFT]._length * _rails[LEFT]._length;
        _rails[LEFT]._forward = _rails[LEFT]._displacement.normalized;
        pivotObject.transform.forward = _rails[LEFT]._forward;
        _rails[LEFT]._right = pivotObject.transform.right;

        Destroy(pivotObject);
    }

    void Start()
    {
        // Registration happens even when Awake flagged an error, so a controller in error can
        // still be the active camera.
        GameDefines.GlobalDefines._pActiveCamera = this;
        // Running Update once fills _posLookAtDesired from the fighters, so the fallback below has
        // a value when no start transform is set.
        Update();

        if (_camera != null)
        {
            if (_startPos != null)
            {
                _posLookAtCurrent = _startPos.position;
            }
            else
            {
                _posLookAtCurrent = _posLookAtDesired;
            }

            _camera.transform.position = _posLookAtCurrent;
            _camera.transform.LookAt(_posLookAtCurrent);
        }
    }

    void Update()
    {
        if (_inError)
        {
            return;
        }

        // During a special move the published camera position is left at its last value.
        if (GameDefines.GlobalDefines._pSpecialMoveActive == false && _camera != null)
        {
            GameDefines.GlobalDefines._pActiveCameraPos = _camera.transform.position;
        }

		// Order matters: this fills _posFighters, the rail indices and the sub rail fraction,
		// which the offset and desired-position steps below read.
		UpdateReferencePositions();
		UpdateOffsetBackDistance();

        FindDesiredPosition();

        if (_camera != null)
        {
            float speedMaxPosCamera = SPEED_CAMERA_POS_MAX;

            // slow down camera moving if it jumps too big a disp
            float dispSqrd = (_camera.transform.position - _posCameraDesired).sqrMagnitude;
            if (dispSqrd <= DISP_CAMERA_POS_MAX_SQRD)
            {
                // Same easing for the camera: the full 6.5 units per second at 5.5 units or more,
                // while 2.75 units away gives 7.5625 / 30.25 = 0.25 of that.
                speedMaxPosCamera *= dispSqrd * DISP_CAMERA_POS_MAX_SQRD_INV;
            }

            _camera.transform.position = Vector3.MoveTowards(_camera.transform.position, _posCameraDesired, speedMaxPosCamera * Time.deltaTime);
            _camera.transform.LookAt(_posLookAtCurrent);
        }
    }

    void LateUpdate()
    {
        if (_inError)
        {
            return;
        }
    }

    /************************************/
    // PUBLIC METHODS
    // If we need to check the viewport
    public virtual bool IsInViewport(ref Vector3 position)
    {
        if (_camera == null)
        {
            return false;
        }

        // A zero vector is treated as no position and reports false, even when the origin is on
        // screen.
        if (position == Vector3.zero)
        {
            return false;
        }

        _dummyVec1 = _camera.WorldToViewportPoint(position);
        if (_dummyVec1.x < 0.0f || _dummyVec1.x > 1.0f)
        {
            return false;
        }
        if (_dummyVec1.y < 0.0f || _dummyVec1.y > 1.0f)
        {
            return false;
        }
        // Negative viewport z means the point is behind the camera, where x and y can still land
        // in 0..1.
        if (_dummyVec1.z < 0.0f)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// With completely, this is true only if every point is inside; otherwise it is true as soon as
    /// any point is inside. A null or empty array gives false in both modes.
    /// </summary>
    public virtual bool IsInViewport(ref Vector3[] positions, bool completely)
    {
        if (_camera == null)
        {
            return false;
        }

        if (positions == null)
        {
            return false;
        }

        if (positions.Length == 0)
        {
            return false;
        }

        for (int i = 0; i < positions.Length; i++)
        {
            _dummyVec1 = _camera.WorldToViewportPoint(positions[i]);

            if (_dummyVec1.x >= 0.0f && _dummyVec1.x <= 1.0f &&
                _dummyVec1.y >= 0.0f && _dummyVec1.y <= 1.0f &&
                _dummyVec1.z >= 0.0f)
            {
                if (completely == false)
                {
                    return true;
                }
            }
            else
            {
                if (completely == true)
                {
                    return false;
                }
            }
        }

        // Reaching here means no point failed in complete mode, or none passed in partial mode, so
        // the answer equals completely.
        return completely == true ? true : false;
    }

    /// <summary>
    /// Tests the eight box corners; by default all of them must be visible. Zero-size bounds report
    /// false.
    /// </summary>
    public virtual bool IsInViewport(ref Bounds bounds, bool completely = true)
    {
        if (_camera == null)
        {
            return false;
        }

        if (bounds.size == Vector3.zero)
        {
            return false;
        }

        // The corner buffer is allocated once and overwritten on every call.
        if (_dummyBoundsCorners == null)
        {
            _dummyBoundsCorners = new Vector3[8];
        }

        _dummyBoundsCorners[0].Set(bounds.center.x + bounds.extents.x, bounds.center.y + bounds.extents.y, bounds.center.z + bounds.extents.z);
        _dummyBoundsCorners[1].Set(bounds.center.x + bounds.extents.x, bounds.center.y + bounds.extents.y, bounds.center.z - bounds.extents.z);
        _dummyBoundsCorners[2].Set(bounds.center.x + bounds.extents.x, bounds.center.y - bounds.extents.y, bounds.center.z + bounds.extents.z);
        _dummyBoundsCorners[3].Set(bounds.center.x + bounds.extents.x, bounds.center.y - bounds.extents.y, bounds.center.z - bounds.extents.z);
        _dummyBoundsCorners[4].Set(bounds.center.x - bounds.extents.x, bounds.center.y + bounds.extents.y, bounds.center.z + bounds.extents.z);
        _dummyBoundsCorners[5].Set(bounds.center.x - bounds.extents.x, bounds.center.y + bounds.extents.y, bounds.center.z - bounds.extents.z);
        _dummyBoundsCorners[6].Set(bounds.center.x - bounds.extents.x, bounds.center.y - bounds.extents.y, bounds.center.z + bounds.extents.z);
        _dummyBoundsCorners[7].Set(bounds.center.x - bounds.extents.x, bounds.center.y - bounds.extents.y, bounds.center.z - bounds.extents.z);

        return IsInViewport(ref _dummyBoundsCorners, completely);
    }

    public void TurnOnOrOff(bool on)
    {
        if (_camera == null)
        {
            return;
        }

        _camera.enabled = on;
    }
    /************************************/
    // PRIVATE METHODS

    private void UpdateReferencePositions()
    {
        if (_camera == null)
        {
            return;
        }

        // This is reset before the early return below. With no fighter list the desired point is
        // the origin, while the current look-at point and the rails keep last frame's values.
        _posLookAtDesired = Vector3.zero;

        if (ActorFighter._pListActorsFighter == null)
        {
            return;
        }

        float numPlayers = 0.0f;
        _posFighters.Clear();
        PointOfInterest poi = new PointOfInterest();

        for (int i = 0; i < ActorFighter._pListActorsFighter.Count; i++)
        {
            if (ActorFighter._pListActorsFighter[i] == null)
            {
                continue;
            }

            if (ActorFighter._pListActorsFighter[i]._pIsAlive == false)
            {
                continue;
            }

            if (ActorFighter._pListActorsFighter[i]._pIsFighting == false)
            {
                continue;
            }

            if (ActorFighter._pListActorsFighter[i]._pIsSwapping == true)
            {
                continue;
            }

            poi._posWorld = ActorFighter._pListActorsFighter[i]._pPosition;
            // The floor height replaces y, so jumps and falls do not move the look-at point
            // vertically.
            poi._posWorld.y = ActorFighter._pListActorsFighter[i]._pMapFloorHeight;
            // The screen position comes from _pTargetPos, not the world position above. It is
            // clamped to 0..1 so an off-screen fighter counts as sitting on the screen edge.
            poi._posScreen = _camera.WorldToViewportPoint(ActorFighter._pListActorsFighter[i]._pTargetPos);
            poi._posScreen.x = Mathf.Clamp01(poi._posScreen.x);
            poi._posScreen.y = Mathf.Clamp01(poi._posScreen.y);
            // PointOfInterest is a struct, so Add stores a copy and later writes to poi do not
            // change earlier entries.
            _posFighters.Add(poi);

            _posLookAtDesired += poi._posWorld;
            numPlayers += 1.0f;
        }
        // With no qualifying fighter the desired point stays at the origin without the height
        // raise, and the look-at point drifts toward it.
        if (numPlayers > 0.0f)
        {
            _posLookAtDesired.x /= numPlayers;
            _posLookAtDesired.y /= numPlayers;
            _posLookAtDesired.z /= numPlayers;
            _posLookAtDesired.y += DIST_Y_RAISE;
        }

        // Throttle Back Speed Pos Max if we're close to destination
        float speedMaxPosLookAt = SPEED_LOOKAT_POS_MAX;
        float dispSqrd = (_posLookAtCurrent - _posLookAtDesired).sqrMagnitude;
        if (dispSqrd <= DISP_LOOKAT_POS_MAX_SQRD)
        {
            // Below 4.5 units the speed scales with the squared distance, so the look-at point
            // eases in. Example: 2.25 units away gives 5.0625 / 20.25 = 0.25, a speed of 1 unit
            // per second. At 4.5 units or more it moves at the full 4.
            speedMaxPosLookAt *= dispSqrd * DISP_LOOKAT_POS_MAX_SQRD_INV;
        }

        _posLookAtCurrent = Vector3.MoveTowards(_posLookAtCurrent, _posLookAtDesired, speedMaxPosLookAt * Time.deltaTime);

        for (int i = 0; i < NUM_RAILS; i++)
        {
            // Every rail's nearest point and start-to-look-at displacement must be current before
            // the side test and the sub rail below use them.
            _rails[i].FindNearestPointOnRail(_posLookAtCurrent);
        }

        // Determine Which Rail is our sub / camera rail.
        // If the vector from the lookpos to LEFT->RIGHT < 0 then left, else right is our sub / camera rail
        Vector3 dispStartToLookAtPosNormalized = _rails[MIDDLE]._dispStartToLookAtPos.normalized;
        Vector3 right = _rails[MIDDLE]._right;

        float dotSub = Vector3.Dot(dispStartToLookAtPosNormalized, right);

        bool subOnLeft = dotSub < 0.0f;

        if (subOnLeft == true)
        {
            _indexRailSub = LEFT;
            _indexRailCamera = RIGHT;
        }
        else
        {
            _indexRailSub = RIGHT;
            _indexRailCamera = LEFT;
        }

        // instantiate the sub rail
        _railSub._start = _rails[MIDDLE]._nearestPoint;
        _railSub._finish = _rails[_indexRailSub]._nearestPoint;
        _railSub._displacement = _railSub._finish - _railSub._start;
        // Only _lengthSqrd is set here because FindNearestPointOnRail clamps against it and never
        // reads _length, which stays 0 on this rail.
        _railSub._lengthSqrd = _railSub._displacement.sqrMagnitude;

        // We find our percent dist along in respect to our lookpos point
        _railSub.FindNearestPointOnRail(_posLookAtCurrent);

        // Fraction of the way from the middle rail's nearest point to the sub rail's nearest
        // point. It stays in 0..1 because the sub rail clamps its nearest point to the segment.
        // Example: a sub rail of length 4 with the projection 1 unit from the middle end gives
        // sqrt(1 / 16) = 0.25.
        _distAlongSubRailNorm = Mathf.Sqrt((_railSub._nearestPoint - _rails[MIDDLE]._nearestPoint).sqrMagnitude / _railSub._lengthSqrd);
    }

    private void UpdateOffsetBackDistance()
    {
        // this is our goal the minimum back offset we'd like
        float offsetIdeal = _offsetIdeal;

        if (_posFighters == null)
        {
            return;
        }

        // Starts from _offsetIdeal each frame and only adds non-negative amounts, so the result is
        // never below it.
        for (int i = 0; i < _posFighters.Count; i++)
        {
            PointOfInterest poi = _posFighters[i];
            if (poi._posScreen.x <= PROP_OF_SCREEN_TO_ALLOW)
            {
                // Pushes the camera back as a fighter nears the left edge: nothing at x = 0.3,
                // rising linearly to 15 at x = 0. Example: x = 0.15 adds 15 * (1 - 0.15 * 3.33) =
                // 7.5.
                offsetIdeal += STEP_MOVE_BACK_MAX * (1.0F - _posFighters[i]._posScreen.x * PROP_OF_SCREEN_TO_ALLOW_INVERTED);
            }
            else if (_posFighters[i]._posScreen.x >= PROP_OF_SCREEN_TO_ALLOW_INVERSE)
            {
                // Mirror of the left-edge case: nothing at x = 0.7, up to 15 at x = 1, so x = 0.85
                // also adds 7.5.
                offsetIdeal += STEP_MOVE_BACK_MAX * (1.0F - (1.0F - _posFighters[i]._posScreen.x) * PROP_OF_SCREEN_TO_ALLOW_INVERTED);
            }

            // Same ramp vertically. Screen positions are clamped to 0..1, so each fighter adds at
            // most 15 per axis and 30 in all, and the amounts from all fighters add up with no
            // cap.
            if (_posFighters[i]._posScreen.y <= PROP_OF_SCREEN_TO_ALLOW)
            {
                offsetIdeal += STEP_MOVE_BACK_MAX * (1.0F - _posFighters[i]._posScreen.y * PROP_OF_SCREEN_TO_ALLOW_INVERTED);
            }
            else if (_posFighters[i]._posScreen.y >= PROP_OF_SCREEN_TO_ALLOW_INVERSE)
            {
                offsetIdeal += STEP_MOVE_BACK_MAX * (1.0F - (1.0F - _posFighters[i]._posScreen.y) * PROP_OF_SCREEN_TO_ALLOW_INVERTED);
            }
        }

        // Taken as is each frame with no smoothing; the camera's own MoveTowards in Update is what
        // eases the change.
        _offsetCurrent = offsetIdeal;
    }

    private void FindDesiredPosition()
    {
        // instantiate the camera rail
        _railCamera._start = _rails[MIDDLE]._nearestPoint;
        // Both ends are pushed back along their own rail's forward by the same offset, so the
        // camera rail keeps the shape of the line between the two nearest points.
        _railCamera._start += _rails[MIDDLE]._forward * -_offsetCurrent;	// create the suedo dummy pos
        _railCamera._finish = _rails[_indexRailCamera]._nearestPoint; 	 // camera rail is parallel
        _railCamera._finish += _rails[_indexRailCamera]._forward * -_offsetCurrent;  // create the suedo dummy pos
        _railCamera._displacement = _railCamera._finish - _railCamera._start;
        // The camera goes the same fraction along the rail on the opposite side. A look-at point
        // drifting toward the left rail therefore moves the camera toward the right rail.
        _posCameraDesired = _railCamera._start + (_railCamera._displacement * _distAlongSubRailNorm);
    }

    // For the community, for people need to simply position the rail plots and NOT play in the editor
    void OnDrawGizmos()
    {
        // In edit mode Awake has not built the rails, so the plots are drawn straight from their
        // transforms.
        if (!Application.isPlaying)
        {
            if (_renderAll || _renderRails)
            {
                // right rail start, and finish
                if (_railRight[0] != null && _railRight[1] != null)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawSphere(_railRight[0].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawSphere(_railRight[1].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawLine(_railRight[0].position, _railRight[1].position);

                    // This shows the forward beam that the camera pans, that SHOULD consistently face forward
                    Gizmos.color = Color.blue;
                    // The blue beam extends 50 units from plot 0 away from plot 1, the same
                    // direction as the rail's _forward.
                    Gizmos.DrawLine(_railRight[0].position, _railRight[0].position + (_railRight[0].position - _railRight[1].position).normalized * 50.0f);
                }

                // middle rail start, and finish
                if (_railMiddle[0] != null && _railMiddle[1] != null)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawSphere(_railMiddle[0].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawSphere(_railMiddle[1].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawLine(_railMiddle[0].position, _railMiddle[1].position);

                    // This shows the forward beam that the camera pans, that SHOULD consistently face forward
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(_railMiddle[0].position, _railMiddle[0].position + (_railMiddle[0].position - _railMiddle[1].position).normalized * 50.0f);
                }

                // left rail start, and finish
                if (_railLeft[0] != null && _railLeft[1] != null)
                {
                    Gizmos.color = Color.white;
                    Gizmos.DrawSphere(_railLeft[0].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawSphere(_railLeft[1].position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawLine(_railLeft[0].position, _railLeft[1].position);

                    // This shows the forward beam that the camera pans, that SHOULD consistently face forward
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(_railLeft[0].position, _railLeft[0].position + (_railLeft[0].position - _railLeft[1].position).normalized * 50.0f);
                }
            }
        }
        else // in playmode
        {
            // In error the rails were never created, so there is nothing to draw.
            if (_inError)
            {
                return;
            }

            if (_renderAll || _renderRails)
            {
                // right rail start, and finish
                Gizmos.color = Color.white;
                Gizmos.DrawSphere(_rails[RIGHT]._start, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_rails[RIGHT]._finish, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_rails[RIGHT]._start, _rails[RIGHT]._finish);

                // middle rail start, and finish
                Gizmos.DrawSphere(_rails[MIDDLE]._start, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_rails[MIDDLE]._finish, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_rails[MIDDLE]._start, _rails[MIDDLE]._finish);

                // left rail start, and finish
                Gizmos.DrawSphere(_rails[LEFT]._start, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_rails[LEFT]._finish, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_rails[LEFT]._start, _rails[LEFT]._finish);
            }

            if (_renderAll || _renderPositions)
            {
                // lookat pos, and projections onto rails
                Gizmos.color = Color.cyan;
                Gizmos.DrawSphere(_posLookAtCurrent, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_posLookAtCurrent, _rails[RIGHT]._nearestPoint);
                Gizmos.DrawLine(_posLookAtCurrent, _rails[MIDDLE]._nearestPoint);
                Gizmos.DrawLine(_posLookAtCurrent, _rails[LEFT]._nearestPoint);

                // sub pos and start and finish
                Gizmos.DrawSphere(_railSub._nearestPoint, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_railSub._nearestPoint, _posLookAtCurrent);

                // draw just one point per rail, simpler to see when positions are on the rails
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(_rails[RIGHT]._nearestPoint, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_rails[MIDDLE]._nearestPoint, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_rails[LEFT]._nearestPoint, DEBUG_SPHERE_RADIUS);

                // for sanity visualization show two separate lines, not a quasi dog-leg
                Gizmos.DrawLine(_rails[RIGHT]._nearestPoint, _rails[MIDDLE]._nearestPoint);
                Gizmos.DrawLine(_rails[MIDDLE]._nearestPoint, _rails[LEFT]._nearestPoint);

                // cam rail start, and finish 
                Gizmos.color = Color.magenta;
                Gizmos.DrawSphere(_railCamera._start, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawSphere(_railCamera._finish, DEBUG_SPHERE_RADIUS);
                Gizmos.DrawLine(_railCamera._start, _railCamera._finish);

                // cam pos
                Gizmos.color = Color.green;
                Gizmos.DrawSphere(_posCameraDesired, DEBUG_SPHERE_RADIUS);

                if (_camera != null)
                {
                    Gizmos.DrawSphere(_camera.transform.position, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawLine(_camera.transform.position, _posCameraDesired);
                    Gizmos.DrawLine(_camera.transform.position, _posLookAtCurrent);
                }

                // draw table of fighter positions
                Gizmos.color = Color.blue;
                for (int i = 0; i < _posFighters.Count; i++)
                {
                    Gizmos.DrawSphere(_posFighters[i]._posWorld, DEBUG_SPHERE_RADIUS);
                    Gizmos.DrawLine(_posFighters[i]._posWorld, _posLookAtCurrent);
                }
            }

            if (_renderAll || _renderBorder)
            {
                // front camera visualization
                if (_camera != null)
                {
                    Gizmos.color = Color.white;
                    // Rectangle at viewport depth 1 marking the 0.3..0.7 zone; fighters outside it
                    // push the camera back.
                    Gizmos.DrawLine(_camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW, PROP_OF_SCREEN_TO_ALLOW, 1.0f)), _camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW, PROP_OF_SCREEN_TO_ALLOW_INVERSE, 1.0f)));
                    Gizmos.DrawLine(_camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW, PROP_OF_SCREEN_TO_ALLOW_INVERSE, 1.0f)), _camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW_INVERSE, PROP_OF_SCREEN_TO_ALLOW_INVERSE, 1.0f)));
                    Gizmos.DrawLine(_camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW_INVERSE, PROP_OF_SCREEN_TO_ALLOW_INVERSE, 1.0f)), _camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW_INVERSE, PROP_OF_SCREEN_TO_ALLOW, 1.0f)));
                    Gizmos.DrawLine(_camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW_INVERSE, PROP_OF_SCREEN_TO_ALLOW, 1.0f)), _camera.ViewportToWorldPoint(new Vector3(PROP_OF_SCREEN_TO_ALLOW, PROP_OF_SCREEN_TO_ALLOW, 1.0f)));
                }
            }
        }
    }

    /// <summary>
    /// Line segment from _start to _finish with its cached geometry and the results of the last
    /// projection.
    /// </summary>
    public class Rail
    {
        public float _length = 0.0F;
        public float _lengthSqrd = 0.0F;
        public Vector3 _start = Vector3.zero;
        public Vector3 _finish = Vector3.zero;
        public Vector3 _nearestPoint = Vector3.zero;    // nearest point on rail plot to lookat pos
        public Vector3 _displacement = Vector3.zero;
        public Vector3 _dispStartToLookAtPos = Vector3.zero;
        public Vector3 _dispLookAtPosToRail = Vector3.zero; // displacement This is the point on the railsegment to nearest pos
        public Vector3 _right = Vector3.zero;
        public Vector3 _forward = Vector3.zero;

        /// <summary>
        /// Nearest point on rail defined by 2 vectors to point p
        /// </summary>
        /// <param name="pos">position to project onto the rail</param>
        public void FindNearestPointOnRail(Vector3 pos)
        {
            // Pseudocode to project B (bluePos) onto A (start -> finish)
            // d1 = B-A1
            // d1p = d1 - displacement * (dot(displacement,d1) / displacmentSqrd)
            // nearestPos = bluePos - d1p

            // d1 = B-A1
            _dispStartToLookAtPos = pos - _start;

            // d1p = d1 - displacement * (dot(displacement, d1) / displacementSqrd)
            _dispLookAtPosToRail = _dispStartToLookAtPos - (_displacement * (Vector3.Dot(_dispStartToLookAtPos, _displacement) / _displacement.sqrMagnitude));

            // nearestPos = pos - d1p
            _nearestPoint = pos - _dispLookAtPosToRail;

            // clamp our nearest point 
            if (Vector3.Dot(_dispStartToLookAtPos, _displacement) < 0.0f)
            {
                // A negative dot means the projection falls before the start.
                _nearestPoint = _start;
            }
            else if ((_nearestPoint - _start).sqrMagnitude > _lengthSqrd)
            {
                // The point is past the finish when it lies farther from the start than the rail's
                // length. This relies on _lengthSqrd being set, while the projection above uses
                // _displacement.sqrMagnitude directly.
                _nearestPoint = _finish;
            }
        }
    }

    /// <summary>
    /// One entry per fighter that counts toward framing this frame.
    /// </summary>
    public struct PointOfInterest
    {
        public Vector3 _posWorld;       // the stored pos of the fighter
        public Vector3 _posScreen;      // the calced screen space pos		
    }
}
