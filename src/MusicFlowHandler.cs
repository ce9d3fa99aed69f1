using UnityEngine;

/// <summary>
/// Plays the game's music: one sound connection (a named piece of music) at a time, from its own AudioSource.
/// </summary>
public class MusicFlowHandler : MonoBehaviour
{
	private AudioSource _source = null;
	private string _connectionPlaying = null;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_source = gameObject.AddComponent<AudioSource>();
	}

	protected virtual void Start()
	{
	}

	// Starts the named connection, unless it is the one already playing.
	public void PlaySoundConnection(string connectionName)
	{
		if (connectionName == _connectionPlaying)
		{
			return;
		}
		_connectionPlaying = connectionName;
		_source.clip = new AudioClip { name = connectionName };
		_source.Play();
	}
}
