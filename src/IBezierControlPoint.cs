/// <summary>
/// A bezier control point reports its side, a settable position and a read-only local position.
/// </summary>
public interface IBezierControlPoint
{
	BezierControlPointSide Side { get; }

	UnityEngine.Vector3 CurrentPosition { get; set; }

	UnityEngine.Vector3 CurrentPositionLocal { get; }
}
