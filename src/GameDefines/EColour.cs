/*
 * Six colours numbered 0 to 5, with NUM_COLOURS equal to 6.
 */
namespace GameDefines
{
	public enum EColour
	{
		BLUE,
		GREEN,
		YELLOW,
		RED,
		ORANGE,
		PURPLE,
		NUM_COLOURS,
	}
}
