/// <summary>
/// A bezier waypoint exposes its left and right control points, its position and local position,
/// local and global normals, and a forward vector.
/// </summary>
public interface IBezierWaypoint
{
	IBezierControlPoint LeftPoint { get; }

	IBezierControlPoint RightPoint { get; }

	UnityEngine.Vector3 CurrentPosition { get; }

	UnityEngine.Vector3 CurrentPositionLocal { get; }

	UnityEngine.Vector3 localNormal { get; }

	UnityEngine.Vector3 globalNormal { get; }

	UnityEngine.Vector3 forward { get; }
}
