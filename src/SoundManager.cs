using UnityEngine;

/// <summary>
/// The game's sound as a whole: the mute button turns it off and on again (the listener's volume, so every source).
/// </summary>
public static class SoundManager
{
	public static bool _pIsMuted { get; private set; }

	public static void Mute()
	{
		_pIsMuted = !_pIsMuted;
		AudioListener.volume = _pIsMuted ? 0f : 1f;
	}
}
