/// <summary>
/// The four fixed orientations come first with values 0 to 3; automatic options follow.
/// </summary>
public enum SCREEN_ROTATION
{
	PORTRAIT_NORMAL,		// Portrait
	LANDSCAPE_NORMAL,		// Landscape clockwise
	PORTRAIT_INVERTED,		// Portrait upside down
	LANDSCAPE_INVERTED,		// Landscape counter clockwise
	LANDSCAPE_AUTO,			// Landscape either clockwise or counter clockwise
	PORTRAIT_AUTO,			// Portrait normal or inverted
	AUTO,					// Portrait or landscape
}
