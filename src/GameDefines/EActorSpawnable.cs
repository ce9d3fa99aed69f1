/*
 * Both spawnable-actor members are 0, so NUM_ACTORS_SPAWNABLE and ACTOR_UNINITIALISED are the same
 * value.
 */
namespace GameDefines
{
	public enum EActorSpawnable
	{
		NUM_ACTORS_SPAWNABLE = 0,
		ACTOR_UNINITIALISED = 0,
	}
}
