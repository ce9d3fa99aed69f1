using UnityEngine;

// Where a brain's target is from its owner (BrainActorBase._pTargetInfo): from the owner's target point to the
// target's, and the same on the ground plane (flat: no height).
public struct TargetInfo
{
	public Vector3 _dirToTarget;
	public Vector3 _dirToTargetFlat;
	public float _distToTarget;
	public float _distToTargetFlat;
}
