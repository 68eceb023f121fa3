/*
 * Runs a hold-to-fire weapon with float ammo that drains at exhaustRate per second. Awake finds
 * the player's input, weapons manager and aim components, plus the main camera. Each frame that
 * input is held and ammo remains, Update drains ammo and broadcasts TriggerShot from LevelRoot.
 * TriggerShot shakes the camera, damages an aimed enemy by damagePerSeconds times frame time, and
 * spawns impact effects throttled by hitEffectTimer. SetupWeapon must run before use; emptying the
 * ammo broadcasts a switch to the Default weapon.
 */
using UnityEngine;
using SBS.Core;

public class ContinuousWeapon : MonoBehaviour
{
	private const float hitEffectTime = 0.2f;

	private float maxAmmo;
	private float ammo;
	private float exhaustRate;
	private float damagePerSeconds;

	private bool isShooting;
	private float hitEffectTimer;

	private float cameraShakeIntensity;
	private float cameraShakeDuration;

	private GameObject player;
	private MouseAim mouseAim;
	private GameObject camera;
	private WeaponsManager weaponsManager;
	private PlayerInputs playerInputs;
	
	private bool logIsEnabled;
	private bool canShoot = true;

	public float Ammo {
		get {
			return ammo;
		}
	}

	public float MaxAmmo {
		get {
			return maxAmmo;
		}
	}

	public float RateOfFire {
		get {
			return exhaustRate;
		}
	}

	private bool HasAmmoLeft {
		get {
			return ammo > 0 || HasInfiniteAmmo;
		}
	}

	private bool HasInfiniteAmmo {
		get {
			// DecrementAmmo is skipped for unlimited ammo, so it never changes.
			return ammo == WeaponsManager.INFINITE_AMMO_AMOUNT;
		}
	}

	private bool ShouldSpawnHitEffect {
		get {
			return hitEffectTimer <= 0;
		}
	}

	public void SetupWeapon (float exhaustRate, float damagePerSeconds, float cameraShakeIntensity, float cameraShakeDuration)
	{
		// maxAmmo is fixed at 100 here, and exhaustRate sets the drain: at 20 per second, a full
		// load lasts 5 seconds of held fire.
		maxAmmo = 100;
		ammo = maxAmmo;
		this.exhaustRate = exhaustRate;
		this.damagePerSeconds = damagePerSeconds;

		this.cameraShakeIntensity = cameraShakeIntensity;
		this.cameraShakeDuration = cameraShakeDuration;

		hitEffectTimer = 0;
	}
	
	private void OnShootStart ()
	{
	}
	
	private void OnShootEnd ()
	{
	}
	
	private void Awake () {
		canShoot = true;

		FindPlayer();
		FindInput();
		FindWeaponsManager();
		FindMouseAim();
		FindCamera();
	}

	void FindPlayer()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		Asserts.Assert(player != null, "ContinuousWeapon - could not find GameObject with tag \"Player\".");
	}

	void FindInput()
	{
		playerInputs = player.GetComponent<PlayerInputs>();
		Asserts.Assert(player != null, "ContinuousWeapon - could not find GameObject with tag \"PlayerInput\".");
	}

	void FindWeaponsManager()
	{
		weaponsManager = player.GetComponent<WeaponsManager>();
		Asserts.Assert(weaponsManager != null, "ContinuousWeapon - could not find GameObject with tag \"weaponManager\".");
	}

	void FindMouseAim()
	{
		mouseAim = player.GetComponent<MouseAim>();
		Asserts.Assert(mouseAim != null, "ContinuousWeapon - GameObject with tag \"Player\" does not contain a MouseAim component.");
	}

	void FindCamera()
	{
		camera = GameObject.FindGameObjectWithTag("MainCamera");
		Asserts.Assert(player != null, "DiscreetWeapon - could not find GameObject with tag \"MainCamera\".");
	}	

	private void Update () 
	{
		// The timer counts down only while it is positive, so it rests at or just below zero until
		// the next impact resets it.
		if (!ShouldSpawnHitEffect)
		{
			UpdateHitEffectTimer();
		}

		if(playerInputs.IsShooting && HasAmmoLeft)
		{
			if (!HasInfiniteAmmo)
			{
				DecrementAmmo();
			}
			
			// Shots are delivered as a LevelRoot broadcast rather than a direct call. Every
			// TriggerShot receiver in that hierarchy, such as PlayerMuzzles, reacts to the same
			// frame's shot.
			LevelRoot.Instance.BroadcastMessage("TriggerShot", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void UpdateHitEffectTimer()
	{
		hitEffectTimer -= TimeManager.Instance.MasterSource.DeltaTime;
	}

	private void ResetHitEffectTimer()
	{
		hitEffectTimer = hitEffectTime;
	}
	
	private void DecrementAmmo ()
	{
		// Drain is per frame: with an exhaustRate of 20 and 0.02 s frames, each held frame costs
		// 0.4 ammo.
		ammo -= TimeManager.Instance.MasterSource.DeltaTime * exhaustRate;
		GameObject.FindGameObjectWithTag("Interface").SendMessage("UpdateWeaponInterface");
		Log(gameObject.name + " - Ammo left: " + ammo);
		if(!HasAmmoLeft){
			OutOfAmmo();
		}
	}
	
	private void OutOfAmmo ()
	{
		Log(gameObject.name + " - Out Of Ammo");
		// Draining can overshoot below zero (0.3 − 0.4 = −0.1), so ammo is pinned to 0 before the
		// weapon switch is broadcast.
		ammo = 0;
		LevelRoot.Instance.BroadcastMessage("OnWeaponChanged", WeaponsManager.WeaponType.Default);
	}
	
	private void OnIngameStarted ()
	{
		canShoot = true;
	}
	
	private void OnFinished ()
	{
		canShoot = false;
	}

	private void TriggerShot ()
	{
		if (!canShoot)
		{
			return;
		}

		camera.SendMessage ("StartShakeCamera", new FollowCharacter.ShakeData (cameraShakeDuration, cameraShakeIntensity));

		// Damage is per frame: 50 per second at a 0.02 s frame gives 1 damage for this shot.
		float damage = TimeManager.Instance.MasterSource.DeltaTime * damagePerSeconds;

		MouseAim.AimInfo aimInfo = mouseAim.GetLastAim();
		
		Log(gameObject.name + " - aimInfo.IsAimingSomething: " + aimInfo.IsAimingSomething + ", aimInfo.IsAimingAtEnemy(): " + aimInfo.IsAimingAtEnemy() + (aimInfo.IsAimingSomething ? ", aimInfo.AimedObject.tag: " + aimInfo.AimedObject.tag : " -" ));

		if (aimInfo.IsAimingAtEnemy())
		{
      	  	aimInfo.AimedObject.SendMessage("OnNotifyHit", damage, SendMessageOptions.RequireReceiver);
		}

		SpawnHitParticles(aimInfo);
	}

	void SpawnHitParticles(MouseAim.AimInfo aimInfo)
	{
		// While firing continuously, at most one LaserImpact spawns every 0.2 s. The damage above
		// still lands every frame.
		if (!ShouldSpawnHitEffect)
		{
			return;
		}
		
		ResetHitEffectTimer();

		// No impact effect is spawned while the current weapon type is Bomb.
		if (aimInfo.IsAimingSomething  &&  weaponsManager.CurrentWeaponType != WeaponsManager.WeaponType.Bomb)
		{
			EffectsManager.Instance.RequestEffectInPoint(aimInfo.AimedPoint, Vector3.zero, EffectsManager.EffectType.LaserImpact);
		}
	}

	void Log (string logString)
	{
		if (logIsEnabled)
		{
			Debug.Log(logString);
		}
	}

	/// <summary>
	/// Both equipping and unequipping refill ammo to maxAmmo.
	/// </summary>
	void OnWeaponEquipped() {
		ammo = maxAmmo;
	}

	void OnWeaponUnequipped() {
		ammo = maxAmmo;
	}
}
