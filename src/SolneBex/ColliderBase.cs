/*
 * Collider shapes and contact states, each starting with Null as 0.
 */
namespace SolneBex
{
	public enum ColliderShape
	{
		Null,
		Box,
		Sphere,
		LineList,
		ConvexVertices,
		Cylinder,
		Triangles,
	}

	public enum ContactState
	{
		Null,
		New,
		Persist,
		Old,
	}
}
