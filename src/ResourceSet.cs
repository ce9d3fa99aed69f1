/// <summary>
/// ResourceSet values come from the flag constants, where ALL 3 is the bitwise OR of FRONT_END 1
/// and GAME 2.
/// </summary>
public enum ResourceSet
{
	FrontEnd = ResourceSetFlags.FRONT_END,
	Game = ResourceSetFlags.GAME,
	All = ResourceSetFlags.ALL
}

public static class ResourceSetFlags
{
	public const int FRONT_END = 1;
	public const int GAME = 2;
	public const int ALL = 3;
}
