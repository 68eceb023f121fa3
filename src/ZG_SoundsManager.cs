/*
 * Builds the in-game audio: fixed sources for music, ambience, animations, missions, bonuses and
 * jingles, a pool of three sources for general game sounds, and four separate objects for
 * positioned explosion sounds. Each Play method puts a clip on a source and hands that source to
 * SoundsManager to play. Pooled sounds take the first source that is not playing and are skipped
 * when all are busy. Update runs the music fades at 1.5 volume units per second and the animation
 * fade-out, using the master time source's DeltaTime. Finishing or dying fades the music to
 * silence while a positive or negative jingle plays.
 */
using System;
using UnityEngine;

public class ZG_SoundsManager : MonoBehaviour
{
	public enum EffectType
	{
		explosion
	}

	public enum AmbientSound
	{
		Rain
	}

	public enum GeneralGameSounds
	{
		hurry_up,
		ready,
		go
	}

	/// <summary>
	/// Request for a positioned effect; PlayEffectSound moves a pooled effect object to pos3D
	/// before playing it.
	/// </summary>
	public class EffectData
	{
		public Vector3 pos3D;

		public EffectType eType;

		public EffectData(Vector3 position, EffectType effectType)
		{
			this.pos3D = position;
			this.eType = effectType;
		}
	}

	public AudioClip sideMissionCompleted;

	public AudioClip sideMissionFailed;

	public AudioClip bonusMoney;

	public AudioClip bonusEnergy;

	public AudioClip bonusWeapon;

	public AudioClip posJingle;

	public AudioClip negJingle;

	public AudioClip ingameMusic;

	public AudioClip ready;

	public AudioClip go;

	public AudioClip kamikazePass;

	public AudioClip[] explosions;

	protected AudioSource musicSource;

	protected AudioSource ambientSource;

	protected AudioSource jingleSource;

	protected AudioSource bonusSource;

	protected AudioSource animationsSource;

	protected AudioSource missionSource;

	protected AudioSource[] gameSoundsSources;

	/// <summary>
	/// Size of the game-sound pool built in Awake; at most this many general game sounds overlap,
	/// and further requests get no source.
	/// </summary>
	protected int gameSourcesNumber = 3;

	protected float fadeSource;

	protected float fadeTarget;

	protected float bgStartPitch;

	protected float fadeStartTime = -1f;

	protected float loudTimer;

	protected float loudInterval;

	protected bool firstTime = true;

	protected bool ingameSoundsEnabled;

	protected ZG_Interface interfaces;

	protected ZG_GameManager gameManager;

	protected bool fadeIntro;

	protected bool fadeOutMusic;

	protected bool fadeInMusic;

	protected float volumeToReach;

	protected float initialMusicVolume;

	/// <summary>
	/// Default music level, applied in Awake and restored by OnReset and PlayIngameMusic.
	/// </summary>
	protected float musicSourceVolume = 0.7f;

	protected bool fadeOutSuperRunAnimation;

	protected GameObject[] effectSounds;

	protected AudioSource[] effectSources;

	/// <summary>
	/// Number of separate effect objects made in Awake, which bounds how many positioned effect
	/// sounds can overlap.
	/// </summary>
	protected int effectSoundsNum = 4;

	/// <summary>
	/// Sets the level at once with no fade; a fade-in still running would keep raising it in
	/// Update.
	/// </summary>
	private void CheatMusicVolumeOff()
	{
		this.musicSource.volume = 0f;
	}

	/// <summary>
	/// Levels here differ from Awake's for some sources, e.g. ambience 0.35 instead of 0.7 and
	/// jingle 0.55 instead of 0.7; animation, pooled and effect sources are not touched.
	/// </summary>
	private void OnReset()
	{
		this.musicSource.volume = this.musicSourceVolume;
		this.ambientSource.volume = 0.35f;
		this.bonusSource.volume = 0.7f;
		this.jingleSource.volume = 0.55f;
		this.missionSource.volume = 1f;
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
		// A target above 1 restores the level saved by the last FadeOutMusic, e.g. 0.7 after
		// fading out from the default.
		this.volumeToReach = ((_volumeToReach <= 1f) ? _volumeToReach : this.initialMusicVolume);
		this.fadeInMusic = true;
		this.fadeOutMusic = false;
	}

	private void OnBonusHit(Bonus.BonusTypes bonusType)
	{
		// A bonus type with no case here leaves whatever clip bonusSource already holds, and that
		// clip is played.
		switch (bonusType)
		{
		case Bonus.BonusTypes.money:
			this.bonusSource.clip = this.bonusMoney;
			break;
		case Bonus.BonusTypes.energy:
			this.bonusSource.clip = this.bonusEnergy;
			break;
		case Bonus.BonusTypes.bomb:
		case Bonus.BonusTypes.machineGun:
		case Bonus.BonusTypes.laser:
			this.bonusSource.clip = this.bonusWeapon;
			break;
		}
		SoundsManager.Instance.PlaySource(this.bonusSource);
	}

	private void PlaySideMissionCompleted()
	{
		this.missionSource.clip = this.sideMissionCompleted;
		SoundsManager.Instance.PlaySource(this.missionSource);
	}

	private void PlaySideMissionFailed()
	{
		this.missionSource.clip = this.sideMissionFailed;
		SoundsManager.Instance.PlaySource(this.missionSource);
	}

	private void PlayAmbientSounds()
	{
	}

	private void OnFinished()
	{
		// The music fade and the jingle run together: the jingle starts at once while Update
		// lowers the music.
		this.FadeOutMusic(0f);
		this.PlayPosJingle();
	}

	private void OnDead()
	{
		this.FadeOutMusic(0f);
		this.PlayNegJingle();
	}

	/// <summary>
	/// Linear scan in array order, so lower indices are reused first; returns null when every
	/// source is busy or the array is empty, so callers must check.
	/// </summary>
	public AudioSource FreeAudioSource(AudioSource[] sources)
	{
		foreach (AudioSource audioSource in sources)
		{
			if (!audioSource.isPlaying)
			{
				return audioSource;
			}
		}
		return null;
	}

	private void PlayPosJingle()
	{
		this.jingleSource.clip = this.posJingle;
		SoundsManager.Instance.PlaySource(this.jingleSource);
	}

	private void PlayNegJingle()
	{
		this.jingleSource.clip = this.negJingle;
		SoundsManager.Instance.PlaySource(this.jingleSource);
	}

	private AudioSource PlayGameSound(AudioClip gameClip)
	{
		// When the pool is full the sound is skipped and the null is passed back to the caller.
		AudioSource audioSource = this.FreeAudioSource(this.gameSoundsSources);
		if (audioSource != null)
		{
			audioSource.clip = gameClip;
			SoundsManager.Instance.PlaySource(audioSource);
		}
		return audioSource;
	}

	private void PlayGeneralGameSound(GeneralGameSounds soundType)
	{
		AudioSource audioSource = this.FreeAudioSource(this.gameSoundsSources);
		if (audioSource != null)
		{
			// hurry_up has no case, so the free source keeps the clip it last held.
			switch (soundType)
			{
			case GeneralGameSounds.ready:
				audioSource.clip = this.ready;
				break;
			case GeneralGameSounds.go:
				audioSource.clip = this.go;
				break;
			}
			SoundsManager.Instance.PlaySource(audioSource);
		}
	}

	private void PlayEffectSound(EffectData eData)
	{
		AudioSource unusedEffectSource = this.GetUnusedEffectSource();
		if (unusedEffectSource != null)
		{
			// Only explosions set a position and pick a clip; Random.Range with ints excludes the
			// upper bound, so the index runs from 0 to Length - 1.
			if (eData.eType == EffectType.explosion)
			{
				// Each effect source sits on its own GameObject, so moving it places this sound
				// without moving the manager.
				unusedEffectSource.gameObject.transform.position = eData.pos3D;
				unusedEffectSource.clip = this.explosions[UnityEngine.Random.Range(0, this.explosions.Length)];
			}
			SoundsManager.Instance.PlaySource(unusedEffectSource);
		}
	}

	private AudioSource GetUnusedEffectSource()
	{
		return this.FreeAudioSource(this.effectSources);
	}

	/// <summary>
	/// Only music, animation and ambience stop; jingle, bonus, mission, pooled and effect sources
	/// keep playing.
	/// </summary>
	private void StopAllSources()
	{
		this.musicSource.Stop();
		this.animationsSource.Stop();
		this.ambientSource.Stop();
	}

	private void StopAmbientSounds()
	{
		this.ambientSource.Stop();
	}

	private void PlayIngameMusic()
	{
		this.musicSource.volume = this.musicSourceVolume;
		this.musicSource.clip = this.ingameMusic;
		// Records the clip on the shared SoundsManager as well as on the local source.
		SoundsManager.Instance.musicClip = this.ingameMusic;
		SoundsManager.Instance.PlayMusicSource(this.musicSource);
	}

	private void FadeOutAnimationSounds()
	{
		this.fadeOutSuperRunAnimation = true;
	}

	/// <summary>
	/// Returns the pooled source that plays the clip, or null when all game-sound sources are busy.
	/// </summary>
	public AudioSource PlayKamikazePass()
	{
		return this.PlayGameSound(this.kamikazePass);
	}

	private void Awake()
	{
		this.musicSource = gameObject.AddComponent<AudioSource>();
		this.musicSource.volume = this.musicSourceVolume;
		this.musicSource.playOnAwake = false;
		this.musicSource.loop = true;
		this.ambientSource = gameObject.AddComponent<AudioSource>();
		this.ambientSource.playOnAwake = false;
		this.ambientSource.loop = true;
		this.ambientSource.volume = 0.7f;
		this.animationsSource = gameObject.AddComponent<AudioSource>();
		this.animationsSource.volume = 0.7f;
		this.animationsSource.playOnAwake = false;
		this.animationsSource.loop = false;
		this.missionSource = gameObject.AddComponent<AudioSource>();
		this.missionSource.volume = 1f;
		this.missionSource.playOnAwake = false;
		this.missionSource.loop = false;
		this.bonusSource = gameObject.AddComponent<AudioSource>();
		this.bonusSource.volume = 0.7f;
		this.bonusSource.playOnAwake = false;
		this.bonusSource.loop = false;
		this.jingleSource = gameObject.AddComponent<AudioSource>();
		this.jingleSource.volume = 0.7f;
		this.jingleSource.playOnAwake = false;
		this.jingleSource.loop = false;
		this.loudTimer = -1f;
		this.loudInterval = 20f;
		// All pooled sources live on this object at full volume and do not loop, so each one frees
		// itself when its clip ends.
		this.gameSoundsSources = new AudioSource[this.gameSourcesNumber];
		for (int i = 0; i < this.gameSoundsSources.Length; i++)
		{
			this.gameSoundsSources[i] = gameObject.AddComponent<AudioSource>();
			this.gameSoundsSources[i].playOnAwake = false;
			this.gameSoundsSources[i].volume = 1f;
			this.gameSoundsSources[i].loop = false;
		}
		this.fadeInMusic = false;
		this.fadeOutMusic = false;
		this.initialMusicVolume = this.musicSource.volume;
		this.volumeToReach = 0f;
		// Each effect sound gets its own GameObject and source, so the sounds can be placed
		// independently.
		this.effectSounds = new GameObject[this.effectSoundsNum];
		this.effectSources = new AudioSource[this.effectSoundsNum];
		for (int j = 0; j < this.effectSoundsNum; j++)
		{
			this.effectSounds[j] = new GameObject();
			this.effectSounds[j].name = "EffectSound" + j.ToString();
			// Kept across level loads with the manager, as the effect and bullet pools are.
			DontDestroyOnLoad(this.effectSounds[j]);
			this.effectSources[j] = this.effectSounds[j].AddComponent<AudioSource>();
			this.effectSources[j].volume = 1f;
			this.effectSources[j].playOnAwake = false;
			this.effectSources[j].loop = false;
			this.effectSources[j].minDistance = 3f;
		}
	}

	private void EnableIngameSounds(bool state)
	{
		this.ingameSoundsEnabled = state;
	}

	private void FadeIntro()
	{
		this.fadeIntro = true;
	}

	private void Start()
	{
		this.gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
		// The interface component is looked up on the MainCamera-tagged object; Update reads
		// gameManager every frame, so both tags must exist when Start runs.
		this.interfaces = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ZG_Interface>();
	}

	private void Update()
	{
		// One delta, read from the master time source, drives every fade this frame.
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		if (this.fadeOutMusic)
		{
			// At 1.5 per second, fading from 0.7 to 0 takes about 0.47 seconds (0.7 / 1.5).
			this.musicSource.volume -= deltaTime * 1.5f;
			if (this.musicSource.volume <= this.volumeToReach)
			{
				this.fadeOutMusic = false;
			}
		}
		if (this.fadeInMusic)
		{
			this.musicSource.volume += deltaTime * 1.5f;
			if (this.musicSource.volume >= this.volumeToReach)
			{
				this.fadeInMusic = false;
				// Snaps to the target to remove the last step's overshoot.
				this.musicSource.volume = this.volumeToReach;
			}
		}
		if (this.fadeOutSuperRunAnimation)
		{
			// The animation source fades at one unit per second and stops at the first level at or
			// below 0; nothing here raises it again.
			this.animationsSource.volume -= deltaTime;
			if (this.animationsSource.volume <= 0f)
			{
				this.fadeOutSuperRunAnimation = false;
			}
		}
		if (this.gameManager.GameState == ZG_GameManager.GameStates.HappySad)
		{
			return;
		}
	}

	private void ResetTimer()
	{
		// Puts the timer back to -1, the same value Awake gives it.
		this.loudTimer = -1f;
	}
}
