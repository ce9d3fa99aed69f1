/*
 * Keeps an actor inside the bounds of the level map. Each Update first asks LevelMap for the map
 * data at the actor's current position, then eases the transform toward a desired position, then
 * runs the base update. Any position assigned through _pPosition is not applied directly: it is
 * clamped to the current map data's X and Z limits and minimum height and stored as the target
 * that UpdatePosition moves toward. Until map data exists, assignments place the actor at once,
 * and Teleport always does. Optional gizmos draw the current map cell, its links and the clamp
 * box.
 */
using UnityEngine;
using System.Collections.Generic;	// for lists

public class ActorMapLimited : ActorBaseProject {
	public bool _renderDebugInfoLevelMap = false;
	
	private const float DEBUG_SPHERE_RADIUS = 0.225f;
	/// <summary>
	/// Units per second that UpdatePosition may move the transform toward _desiredPosition;
	/// subclasses can change it through _pSpeedPositionCorrectionMax.
	/// </summary>
	private const float SPEED_POSITION_CORRECTION = 45f;	//will move position back into valid location at this speed
	
	/// <summary>
	/// Three quarters of this radius is passed to LevelMap.GetCurrentMapData when the map data is
	/// refreshed.
	/// </summary>
	protected float _radiusActorCollision = 0f;
	protected Vector3 _desiredPosition = Vector3.zero;
	protected CharacterMapData _mapDataCurrent = new CharacterMapData();
	
	public CharacterMapData _pMapData {get{return _mapDataCurrent;} }
	/// <summary>
	/// The getter reads the real transform while the setter only records a clamped target, so
	/// reading right after a write can return the old position until UpdatePosition catches up.
	/// </summary>
	public override Vector3 _pPosition { get{return transform.position;} 
		set {LimitAndSetPosition(value);} 
	}
	public float _pRadiusCollision { get {return _radiusActorCollision;} }
	
	protected virtual float _pSpeedPositionCorrectionMax { get {return SPEED_POSITION_CORRECTION;} }

	/////*** MONOBEHAVIOUR METHODS ***/////
	protected override void Update() {
		// Map data is refreshed before anything else, so positions set later in this frame,
		// including from base.Update, are clamped against the cell the actor is in now.
		UpdateCurrentWayPoint();
		UpdatePosition();// moves towards desired but avoiding prefab being off level
	
		base.Update();
	}
	
	protected override void FixedUpdate() {
		base.FixedUpdate();
	}

	//////*** OVERWRITE PARENT METHODS ***/////
	public override void Teleport(Vector3 position, Vector3 direction) {
		// Sets both the transform and the target so that UpdatePosition does not pull the actor
		// back, and no clamping is applied.
		transform.position = position;
		_desiredPosition = position;
	}

	public override void StopAllMovement() {
		// stop in our local location
		_dummyVec1 = Vector3.zero;
		// With no map data the stop target stays at the zero vector.
		if(_mapDataCurrent !=null) {_dummyVec1 = _mapDataCurrent._pPosWorld;}
		// Issues a zero-speed move order to the current cell's world position, through the brain
		// when one exists, otherwise directly on the actor.
		if(_pBrain != null) {_pBrain.IssueMoveOrder(_dummyVec1, 0f);}
		else {IssueMoveOrder(ref _dummyVec1, 0f);}
		
	}
	

	///////*** PROTECTED METHODS ***/////
	protected virtual void UpdatePosition() {
		if(_desiredPosition != _pPosition) {
			// Movement is capped per frame; at 45 units per second and a 0.02 s frame the actor
			// moves at most 0.9 units, so a target 3 units away is reached on the fourth frame.
			transform.position = Vector3.MoveTowards(transform.position, _desiredPosition, _pSpeedPositionCorrectionMax*Time.deltaTime);
		}
	}
	
	protected virtual void LimitAndSetPosition(Vector3 pos) {
		// Without map data there are no limits to apply, so the position is taken as is and the
		// transform moves immediately.
		if(_mapDataCurrent == null || _mapDataCurrent._mapPosData == null) {
			_desiredPosition = pos;
			transform.position = pos;// first case actor positioning on startup
			return;
		}
		// Example: X limits (-5, 5) and pos.x 7 gives Max(7, -5) = 7, then Min(7, 5) = 5.
		pos.x = Mathf.Max(pos.x, _mapDataCurrent._axisLimitX.x);//_axisLimitX.x is left-most coOrd
		pos.x = Mathf.Min(pos.x, _mapDataCurrent._axisLimitX.y);//_axisLimitX.y is right-most coOrd
		pos.z = Mathf.Max(pos.z, _mapDataCurrent._axisLimitZ.x);
		pos.z = Mathf.Min(pos.z, _mapDataCurrent._axisLimitZ.y);
		// Only a lower bound is applied to Y; there is no upper height limit.
		pos.y = Mathf.Max(pos.y, _mapDataCurrent._yMin);// Map Y can only go down to the minimum height
		
		// The transform is not moved here; UpdatePosition walks it toward this target on later
		// frames.
		_desiredPosition = pos;
	}
	
	protected override void OnDrawGizmos() {
		base.OnDrawGizmos();
		
		if(_renderDebugInfoLevelMap && _mapDataCurrent != null && _mapDataCurrent._mapPosData != null) {
			// The cell's map coordinate is 2D, so its x becomes world X and its y becomes world Z,
			// drawn at the cell's minimum height.
			Vector3 centrePos = new Vector3(_mapDataCurrent._mapCoOrd.x, _mapDataCurrent._yMin, _mapDataCurrent._mapCoOrd.y);
			Vector3 linkPos = new Vector3();

			Gizmos.color = Color.white;
			Gizmos.DrawSphere(_pPosition, DEBUG_SPHERE_RADIUS);
			Gizmos.DrawLine(_pPosition, centrePos);
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(centrePos, DEBUG_SPHERE_RADIUS);
			
			for(int i=0; i<_mapDataCurrent._mapPosData._links.Length; i++) {
				if( _mapDataCurrent._mapPosData._links[i] == null ) {continue;}
				if( _mapDataCurrent._mapPosData._links[i]._outOfBounds ) {continue;}
				if( _mapDataCurrent._mapPosData._links[i]._posLinkedTo == null ) { continue; }
				linkPos.Set(_mapDataCurrent._mapPosData._links[i]._posLinkedTo._coOrd.x, _mapDataCurrent._mapPosData._links[i]._posLinkedTo._y, _mapDataCurrent._mapPosData._links[i]._posLinkedTo._coOrd.y);
				// Link colours: red when the link is not potential, yellow when it changes height,
				// green otherwise.
				if( !_mapDataCurrent._mapPosData._links[i]._pIsPotential ) {
					Gizmos.color = Color.red;
				}
				else if(_mapDataCurrent._mapPosData._links[i]._yDiff!=0f) {
					Gizmos.color = Color.yellow;
				}
				else {
					Gizmos.color = Color.green;
				}
				
				Gizmos.DrawSphere(linkPos, DEBUG_SPHERE_RADIUS);
				Gizmos.DrawLine(linkPos, centrePos);
			}
			
			Gizmos.color = Color.white;
			// The box centre is the midpoint of each axis limit; X limits (-5, 5) give centre 0
			// and width 10, with a fixed height of 1 at the minimum Y.
			Vector3 clampVec = new Vector3(	_mapDataCurrent._axisLimitX.x + (_mapDataCurrent._axisLimitX.y - _mapDataCurrent._axisLimitX.x)*0.5f,//centre - x
											_mapDataCurrent._yMin,//first heights
											_mapDataCurrent._axisLimitZ.x + (_mapDataCurrent._axisLimitZ.y - _mapDataCurrent._axisLimitZ.x)*0.5f);//centre - z
			Bounds bounderies = new Bounds(	clampVec, 
											new Vector3(_mapDataCurrent._axisLimitX.y - _mapDataCurrent._axisLimitX.x,//size actual valid area - x
														1f,
														_mapDataCurrent._axisLimitZ.y - _mapDataCurrent._axisLimitZ.x));//size actual valid area - z

			// The bounds are already in world space, so they are drawn with no offset or rotation.
			GizmosPlus.DrawBoundingBox(Vector3.zero, Quaternion.identity, bounderies);
		}
	}
	
	//////*** PRIVATE METHODS ***/////
	private void UpdateCurrentWayPoint() {
		if(LevelMap._pInstance==null) {return;}
		// Map data is passed by reference so the level map can update or replace the object this
		// actor holds.
		LevelMap._pInstance.GetCurrentMapData(_pPosition, ref _mapDataCurrent, _radiusActorCollision*0.75f);// need map data for limiting move
	}
}
