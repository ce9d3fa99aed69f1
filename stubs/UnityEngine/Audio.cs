// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (the Unity engine): no sound is played. Play prints
// the line "[sound] CLIP NAME" (none while the listener's volume is 0) and the source then counts as playing for the
// clip's length of real time, as sound plays whatever the time scale.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public sealed class AudioListener : Behaviour
	{
		// The volume of everything heard: 0 mutes the game.
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		float _endTime;

		public AudioClip clip { get; set; }
		public bool isPlaying { get { return Time.realtimeSinceStartup < _endTime; } }
		public bool ignoreListenerPause { get; set; }

		public void Play()
		{
			_endTime = Time.realtimeSinceStartup + clip.length;
			if (AudioListener.volume > 0f)
				Debug.Log("[sound] " + clip.name);
		}

		public void Stop() { _endTime = Time.realtimeSinceStartup; }
	}
}
