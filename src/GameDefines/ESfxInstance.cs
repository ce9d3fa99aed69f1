namespace GameDefines
{
	public enum ESfxInstance
	{
		JUMP = 0,
		PUNCH,
		KICK,

		METAL_PUNCHED,
		METAL_KICKED,
		FLESH_PUNCHED,
		FLESH_KICKED,

		/// <summary>
		/// Equals 7; it stays a count only while new sounds go above it.
		/// </summary>
		NUM_INSTANCES,
		INVALID_INSTANCE = NUM_INSTANCES, //engine defaults to nullptr 0, this overrides that to a safe value
	}
}
