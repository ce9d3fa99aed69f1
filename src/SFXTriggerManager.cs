using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that plays the game's sound groups by name, each as a clip of the group's name, from an AudioSource of
/// its own on the manager's GameObject, removed once it has finished: a caller may keep the source it is handed to
/// ask whether its sound still plays or stop it. Kept across scene loads.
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

	void Update()
	{
		for (int i = _sources.Count - 1; i >= 0; --i)
		{
			if (!_sources[i].isPlaying)
			{
				Destroy(_sources[i]);
				_sources.RemoveAt(i);
			}
		}
	}

	public AudioSource Fire(string groupName)
	{
		return Fire(groupName, null);
	}

	// target is where the sound comes from (null for a flat sound); there is no positional sound to place here.
	public AudioSource Fire(string groupName, Transform target)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		_sources.Add(source);
		source.clip = new AudioClip { name = groupName };
		source.ignoreListenerPause = false;
		source.Play();
		return source;
	}
}
