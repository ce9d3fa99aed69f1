/// <summary>
/// The game's sound as a whole: the mute button turns it off and on again. What plays sound checks _pIsMuted.
/// </summary>
public static class SoundManager
{
	public static bool _pIsMuted { get; private set; }

	public static void Mute()
	{
		_pIsMuted = !_pIsMuted;
	}
}
