using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that plays the game's sound groups by name, each as a clip of the group's name, from a pool of
/// AudioSources on its own GameObject (a source is used again once it has finished). Kept across scene loads.
/// </summary>
public class SFXTriggerManager : MonoBehaviour
{
	private readonly List<AudioSource> _sources = new List<AudioSource>();

	public static SFXTriggerManager Instance { get; private set; }

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public AudioSource Fire(string groupName)
	{
		return Fire(groupName, null);
	}

	// target is where the sound comes from (null for a flat sound); there is no positional sound to place here.
	public AudioSource Fire(string groupName, Transform target)
	{
		AudioSource source = _sources.Find(s => !s.isPlaying);
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
			_sources.Add(source);
		}
		source.clip = new AudioClip { name = groupName };
		source.ignoreListenerPause = false;
		source.Play();
		return source;
	}
}
