using UnityEngine;

/// <summary>
/// The player's sounds on AudioSources created at Awake: one for the rocket start, pass-by and
/// avoid sounds, one for the turn rockets, one for the shots and a looping one for the laser.
/// </summary>
public class PlayerSounds : MonoBehaviour
{
	public enum PlayerSoundType
	{
		RocketStart,
		PassBy,
		AvoidObstacle
	}

	#region Public Vars
	public AudioClip rocketStart;
	public AudioClip passBy;
	public AudioClip avoidObstacle;
	public AudioClip rockets;
	public AudioClip defaultShot;
	public AudioClip poweredShot;
	public AudioClip laser;
	#endregion

	#region Private Vars
	protected AudioSource playerSource;
	protected AudioSource rocketsSource;
	protected AudioSource shotSource;
	protected AudioSource laserSource;
	protected WeaponsManager weaponsManager;
	#endregion

	#region Private Methods
	private void PlayPlayerSound(PlayerSoundType soundType)
	{
		switch (soundType)
		{
			case PlayerSoundType.RocketStart:
				playerSource.clip = rocketStart;
				break;
			case PlayerSoundType.PassBy:
				playerSource.clip = passBy;
				break;
			case PlayerSoundType.AvoidObstacle:
				playerSource.clip = avoidObstacle;
				break;
		}
		SoundsManager.Instance.PlaySource(playerSource);
	}

	private void PlayRockets()
	{
		rocketsSource.clip = rockets;
		SoundsManager.Instance.PlaySource(rocketsSource);
	}

	/// <summary>
	/// Broadcast on every shot; the laser sends one each frame of fire, so its loop is started only
	/// when it is not already playing.
	/// </summary>
	private void TriggerShot()
	{
		switch (weaponsManager.CurrentWeaponType)
		{
			case WeaponsManager.WeaponType.Laser:
				if (!laserSource.isPlaying)
				{
					laserSource.clip = laser;
					SoundsManager.Instance.PlaySource(laserSource);
				}
				break;
			case WeaponsManager.WeaponType.Powered:
				shotSource.clip = poweredShot;
				SoundsManager.Instance.PlaySource(shotSource);
				break;
			default:
				shotSource.clip = defaultShot;
				SoundsManager.Instance.PlaySource(shotSource);
				break;
		}
	}

	private void StopLaserSource()
	{
		laserSource.Stop();
	}
	#endregion

	#region Monobehaviour
	private void Awake()
	{
		playerSource = gameObject.AddComponent<AudioSource>();
		playerSource.playOnAwake = false;
		playerSource.loop = false;

		rocketsSource = gameObject.AddComponent<AudioSource>();
		rocketsSource.playOnAwake = false;
		rocketsSource.loop = false;

		shotSource = gameObject.AddComponent<AudioSource>();
		shotSource.playOnAwake = false;
		shotSource.loop = false;

		laserSource = gameObject.AddComponent<AudioSource>();
		laserSource.playOnAwake = false;
		laserSource.loop = true;
	}

	private void Start()
	{
		weaponsManager = gameObject.GetComponent<WeaponsManager>();
	}
	#endregion
}
