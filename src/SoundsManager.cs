using UnityEngine;

/// <summary>
/// Plays sources for the other sound managers, honouring the sound and music switches. The last
/// source handed to PlayMusicSource is the music source: turning music off stops it, turning it on
/// plays musicClip on it again.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	protected static SoundsManager instance = null;
	public static SoundsManager Instance { get { return instance; } }

	public AudioClip musicClip;

	protected bool soundsActive = true;
	protected bool musicActive = true;
	protected AudioSource musicSource;

	public bool SoundsActive
	{
		get { return soundsActive; }
		set { soundsActive = value; }
	}

	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			musicActive = value;
			if (musicSource == null)
			{
				return;
			}

			if (musicActive)
			{
				musicSource.clip = musicClip;
				musicSource.Play();
			}
			else
			{
				musicSource.Stop();
			}
		}
	}

	void Awake()
	{
		instance = this;
	}

	public void PlaySource(AudioSource source)
	{
		if (soundsActive)
		{
			source.Play();
		}
	}

	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if (musicActive)
		{
			source.Play();
		}
	}

	public void StopMusicSource()
	{
		if (musicSource != null)
		{
			musicSource.Stop();
		}
	}
}
