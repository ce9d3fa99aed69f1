public enum BezierControlPointSide
{
	In,
	Out,
}
