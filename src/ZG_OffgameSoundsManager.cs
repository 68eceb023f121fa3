/*
 * Sets up four audio sources on this object for menu music, clicks, an end-game jingle and a
 * background loop, and plays clips on them through the shared SoundsManager. Music fades are
 * flag-driven: FadeOutMusic and FadeInMusic only set a target, and Update moves the music volume
 * toward it by one unit per second of master time. After PlayEndGame, Update waits for the jingle
 * to stop and then restarts the interface music. PlayMusic reads the interface component found in
 * Start, so it relies on Start having run.
 */
using UnityEngine;

public class ZG_OffgameSoundsManager : MonoBehaviour
{
	public AudioClip click;

	public AudioClip music;

	public AudioClip interfaceMusic;

	public AudioClip endGame;

	protected AudioSource musicSource;

	protected AudioSource logSource;

	protected AudioSource jingleSource;

	protected AudioSource bgSource;

	protected ZG_Interface interfaces;

	protected bool gameEnded;

	protected bool fadeOutMusic;

	protected bool fadeInMusic;

	protected float initialMusicVolume;

	protected float volumeToReach;

	private void PlayMusic()
	{
		// Does nothing when the interface music is already playing; a different clip or a stopped
		// source goes on to the page check.
		if (this.musicSource.clip != this.interfaceMusic || !this.musicSource.isPlaying)
		{
			// Only these four interface states start the menu music; in any other state the source
			// is left as it is.
			if (this.interfaces.State == ZG_Interface.StartPage || this.interfaces.State == ZG_Interface.RewardPage || this.interfaces.State == ZG_Interface.FinalRewardPage || this.interfaces.State == ZG_Interface.NegRewardPage)
			{
				this.musicSource.clip = this.interfaceMusic;
				SoundsManager.Instance.musicClip = this.interfaceMusic;
				this.musicSource.volume = 0.7f;
				SoundsManager.Instance.PlayMusicSource(this.musicSource);
			}
		}
	}

	private void PlayClick()
	{
		this.logSource.clip = this.click;
		SoundsManager.Instance.PlaySource(this.logSource);
	}

	private void PlayEndGame()
	{
		this.jingleSource.clip = this.endGame;
		SoundsManager.Instance.PlaySource(this.jingleSource);
		this.gameEnded = true;
	}

	private void StopJingleSource()
	{
		this.jingleSource.Stop();
	}

	private void StopMusic()
	{
		this.musicSource.Stop();
	}

	private void FadeOutMusic(float _volumeToReach)
	{
		// Saves the current level so a later FadeInMusic with a target above 1 can return to it.
		this.initialMusicVolume = this.musicSource.volume;
		this.volumeToReach = _volumeToReach;
		this.fadeOutMusic = true;
		this.fadeInMusic = false;
	}

	private void FadeInMusic(float _volumeToReach)
	{
		// A target above 1 means restore the level saved by the last FadeOutMusic; e.g.
		// FadeInMusic(2) after fading out from 0.7 climbs back to 0.7.
		this.volumeToReach = ((_volumeToReach <= 1f) ? _volumeToReach : this.initialMusicVolume);
		this.fadeInMusic = true;
		this.fadeOutMusic = false;
	}

	private void Awake()
	{
		this.musicSource = gameObject.AddComponent<AudioSource>();
		this.musicSource.volume = 0.7f;
		this.musicSource.playOnAwake = false;
		this.musicSource.loop = true;
		this.bgSource = gameObject.AddComponent<AudioSource>();
		this.bgSource.volume = 0.7f;
		this.bgSource.playOnAwake = false;
		this.bgSource.loop = true;
		this.logSource = gameObject.AddComponent<AudioSource>();
		this.logSource.playOnAwake = false;
		this.logSource.volume = 1f;
		this.jingleSource = gameObject.AddComponent<AudioSource>();
		this.jingleSource.playOnAwake = false;
		this.jingleSource.volume = 0.7f;
		this.fadeInMusic = false;
		this.fadeOutMusic = false;
		// Starts at the default 0.7, so a restoring fade-in before any fade-out returns to that
		// level.
		this.initialMusicVolume = this.musicSource.volume;
		this.volumeToReach = 0f;
	}

	private void Start()
	{
		this.interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
	}

	private void Update()
	{
		if (this.fadeOutMusic)
		{
			// Drops one unit per second, so fading from 0.7 to 0 takes about 0.7 seconds; unlike
			// the fade-in, it stops at the first volume at or below the target without snapping to
			// it.
			this.musicSource.volume -= TimeManager.Instance.MasterSource.DeltaTime;
			if (this.musicSource.volume <= this.volumeToReach)
			{
				this.fadeOutMusic = false;
			}
		}
		if (this.fadeInMusic)
		{
			this.musicSource.volume += TimeManager.Instance.MasterSource.DeltaTime;
			if (this.musicSource.volume >= this.volumeToReach)
			{
				this.fadeInMusic = false;
				// Snaps to the target to remove the last step's overshoot.
				this.musicSource.volume = this.volumeToReach;
			}
		}
		// Polling isPlaying hands over from the end-game jingle to the music once it finishes;
		// clearing the flag first makes the handover happen once.
		if (this.gameEnded && !this.jingleSource.isPlaying)
		{
			this.gameEnded = false;
			this.PlayMusic();
		}
	}
}
