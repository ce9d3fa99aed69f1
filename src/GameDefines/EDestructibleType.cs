namespace GameDefines
{
	public enum EDestructibleType
	{
		BOX = 0,
		NUM_DESTRUCTIBLES,
		INVALID_DESTRUCTIBLE = NUM_DESTRUCTIBLES, //engine defaults to nullptr 0, this overrides that to a safe value
		/// <summary>
		/// NUM_TYPES is an alias; it, NUM_DESTRUCTIBLES and INVALID_DESTRUCTIBLE all equal 1.
		/// </summary>
		NUM_TYPES = NUM_DESTRUCTIBLES,
	}
}
