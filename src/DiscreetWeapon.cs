/*
 * Runs a weapon that fires discrete rounds, limited by integer ammo and a fire-rate timer.
 * OnShootStart and OnShootEnd messages set flags: a pending request, or constant fire when
 * enabled. Update counts nextShotTimer down and, when it reaches zero with a shot due, broadcasts
 * TriggerShot from LevelRoot and resets the timer to 1 / rateOfFire. TriggerShot spends a round,
 * shakes the camera, applies damage to the aimed enemy unless aim is ignored, and can launch a
 * FakeBullet visual. Equip and unequip messages refill ammo and zero the timer.
 */
using SBS.Core;
using UnityEngine;

public class DiscreetWeapon : MonoBehaviour 
{
	private int maxAmmo;
	private int ammo;
	private float rateOfFire;
	private int damage;
	private float nextShotTimer;
	private float shotToleranceTime;
	private bool constantFireIsEnabled;
	private bool isShootingConstantly;
	private bool newShotWasRequested;
	private bool ignoreAim;

	private float cameraShakeIntensity;
	private float cameraShakeDuration;

	private GameObject player;
	private MouseAim mouseAim;
	private GameObject camera;
	private PlayerInputs playerInputs;

	public WeaponsManager weaponsManager;
	
	private bool logIsEnabled = true;
	private bool canShoot = true;
	
	public int Ammo {
		get {
			return ammo;
		}
	}

	public int MaxAmmo {
		get {
			return maxAmmo;
		}
	}

	public float RateOfFire {
		get {
			return rateOfFire;
		}
	}

	private float ShotTimeCycle {
		get {
			return 1.0f / rateOfFire;
		}
	}

	private bool IsTimeToShoot {
		get {
			return nextShotTimer <= 0;
		}
	}	

	private bool HasAmmoLeft {
		get {
			return ammo > 0 || HasInfiniteAmmo;
		}
	}

	private bool HasInfiniteAmmo {
		get {
			return ammo == WeaponsManager.INFINITE_AMMO_AMOUNT;
		}
	}

	/// <summary>
	/// Lets a press that arrives slightly early be buffered. With rateOfFire 4 and a tolerance of
	/// 0.1 s, a press when the timer shows 0.08 is queued and fires at zero, while a press at 0.2
	/// is dropped.
	/// </summary>
	private bool IsTimeToRequestShot {
		get {
			return (nextShotTimer <= shotToleranceTime);
		}
	}

	GameObject fakeBulletPrefab;
	public void SetupFakeBullet(GameObject fakeBulletPrefab) {
		this.fakeBulletPrefab = fakeBulletPrefab;
	}

	public void SetupWeapon (int ammo, float rateOfFire, float shotToleranceTime, int damage, bool enableConstantFire, bool ignoreAim,
	                         float cameraShakeIntensity, float cameraShakeDuration)
	{
		maxAmmo = ammo;
		this.ammo = ammo;
		this.rateOfFire = rateOfFire;
		this.damage = damage;
		// rateOfFire is assigned first because ShotTimeCycle reads it. The tolerance is kept
		// between zero and one fire cycle.
		this.shotToleranceTime = Mathf.Clamp(shotToleranceTime, 0, ShotTimeCycle);
		this.constantFireIsEnabled = enableConstantFire;
		this.ignoreAim = ignoreAim;

		this.cameraShakeIntensity = cameraShakeIntensity;
		this.cameraShakeDuration = cameraShakeDuration;
	}
	
	private void OnShootStart ()
	{
		// Outside constant fire, each press zeroes the timer, so the next Update fires at once
		// regardless of when the last shot went. During constant fire, the timer keeps its cycle.
		if (!isShootingConstantly)
		{
			nextShotTimer = 0;
		}

		if (constantFireIsEnabled)
		{
			isShootingConstantly = true;
		}
		
		RequestShot();
	}
	
	private void OnShootEnd ()
	{
		// Without constant fire, isShootingConstantly is never set, so there is nothing to clear.
		if (!constantFireIsEnabled)
		{
			return;
		}
		
		isShootingConstantly = false;
	}

	private void OnDead ()
	{
		OnShootEnd();
	}
	
	private void RequestShot ()
	{
		if (IsTimeToRequestShot)
		{
			newShotWasRequested = true;
		}
		// else nothing happens, constant fire should be still spitting out shots
	}
	
	private void Awake ()
	{
		canShoot = true;
		nextShotTimer = 0;
		constantFireIsEnabled = false;
		isShootingConstantly = false;
		newShotWasRequested = false;

		FindPlayer();
		FindWeaponsManager();
		FindMouseAim();
		FindCamera();
	}

	void FindPlayer()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		Asserts.Assert(player != null, "DiscreetWeapon - could not find GameObject with tag \"Player\".");
		playerInputs = player.GetComponent<PlayerInputs>();
	}

	void FindWeaponsManager()
	{
		weaponsManager = GameObject.FindGameObjectWithTag("Player").GetComponent<WeaponsManager>();
		Asserts.Assert(weaponsManager != null, "DiscreetWeapon - could not find GameObject with tag \"weaponManager\".");
	}

	void FindMouseAim()
	{
		mouseAim = player.GetComponent<MouseAim>();
		Asserts.Assert(mouseAim != null, "DiscreetWeapon - GameObject with tag \"Player\" does not contain a MouseAim component.");
	}

	void FindCamera()
	{
		camera = GameObject.FindGameObjectWithTag("MainCamera");
		Asserts.Assert(player != null, "DiscreetWeapon - could not find GameObject with tag \"MainCamera\".");
	}	
	
	private void Update () 
	{	
		// The timer is decremented before the check, so a zeroed timer fires this frame. When
		// idle, the timer still runs down to zero so the next press is not held back.
		if (isShootingConstantly  ||  newShotWasRequested)
		{
			UpdateShotTimer();
			if (IsTimeToShoot)
			{
				AttemptNewShot();
				ResetShotTimer();
			}
		}
		else
		{
			if (!IsTimeToShoot)
			{
				UpdateShotTimer();
			}
		}
	}
	
	private void UpdateShotTimer ()
	{
		nextShotTimer -= TimeManager.Instance.MasterSource.DeltaTime;
	}

	private void ResetShotTimer ()
	{
		// Overwriting the timer drops any time it had gone below zero. At rateOfFire 4, constant
		// fire therefore shoots about every 0.25 s, never faster.
		nextShotTimer = ShotTimeCycle;
	}
	
	private void AttemptNewShot ()
	{
		if (HasAmmoLeft)
		{
			LevelRoot.Instance.BroadcastMessage("TriggerShot", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			OutOfAmmo();
		}
		// The request is cleared whether or not a round was available, so one press yields at most
		// one attempt.
		newShotWasRequested = false;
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

		// The round is spent before the shake and the damage. After OnFinished, the broadcast is
		// ignored entirely.
		DecrementAmmo();

		camera.SendMessage ("StartShakeCamera", new FollowCharacter.ShakeData (cameraShakeDuration, cameraShakeIntensity));

		if (!ignoreAim) {
			ApplyDamageWithAim ();
		}

		if(fakeBulletPrefab != null) {
			SpawnFakeBullet();
		}
	}

	private void SpawnFakeBullet() {
		MouseAim.AimInfo aimInfo = mouseAim.GetLastAim();

		// The bullet starts 0.15 units along world −x from this weapon, is moved 6 units toward
		// the aim point, and flies there at 140 units per second.
		Vector3 pos = transform.position + new Vector3(-0.15f, 0, 0);

		Vector3 direction = Vector3.Normalize(aimInfo.AimedPoint - pos);

		pos += (direction*6);

		GameObject go = Instantiate(fakeBulletPrefab) as GameObject;
		go.transform.position = pos;

		FakeBullet fake = go.AddComponent<FakeBullet>();
		fake.LaunchWithSpeed(aimInfo.AimedPoint, 140);
	}

	/// <summary>
	/// Same shake and aimed damage as TriggerShot, but no ammo is spent and no fake bullet is
	/// spawned.
	/// </summary>
	private void TriggerBombShot ()
	{
		camera.SendMessage ("StartShakeCamera", new FollowCharacter.ShakeData (cameraShakeDuration, cameraShakeIntensity));

		if (!ignoreAim) {
			ApplyDamageWithAim ();
		}
	}

	void ApplyDamageWithAim()
	{
		MouseAim.AimInfo aimInfo = mouseAim.GetLastAim();
		
		if (aimInfo.IsAimingAtEnemy())
		{
			// Hit and miss are broadcast for other listeners. With ignoreAim set, neither is sent
			// and no impact particles appear.
			aimInfo.AimedObject.SendMessage("OnNotifyHit", (float)damage, SendMessageOptions.RequireReceiver);
			LevelRoot.Instance.BroadcastMessage("OnShotHit", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			LevelRoot.Instance.BroadcastMessage("OnShotMiss", SendMessageOptions.DontRequireReceiver);
		}
		
		SpawnHitParticles(aimInfo);
	}

	void SpawnHitParticles(MouseAim.AimInfo aimInfo)
	{
		if (aimInfo.IsAimingSomething  &&  weaponsManager.CurrentWeaponType != WeaponsManager.WeaponType.Bomb)
		{
			EffectsManager.Instance.RequestEffectInPoint(aimInfo.AimedPoint, Vector3.zero, EffectsManager.EffectType.MetalImpact);
		}
	}

	private void DecrementAmmo ()
	{
		if (!HasInfiniteAmmo)
		{
			ammo--;
			GameObject.FindGameObjectWithTag("Interface").SendMessage("UpdateWeaponInterface");
		}

		// Spending the last round broadcasts a switch to the Default weapon. With infinite ammo,
		// the count is left untouched.
		if(!HasAmmoLeft){
			OutOfAmmo();
		}
	}

	private void OutOfAmmo ()
	{
		LevelRoot.Instance.BroadcastMessage("OnWeaponChanged", WeaponsManager.WeaponType.Default);
	}

	void Log (string logString)
	{
		if (logIsEnabled)
		{
			Debug.Log(logString);
		}
	}

	/// <summary>
	/// If fire is still held when the weapon is equipped, shooting restarts immediately, so holding
	/// the button across a switch keeps firing.
	/// </summary>
	private void OnWeaponEquipped() {
		Reset();
		isShootingConstantly = false;
		if (playerInputs.IsShooting) {
			OnShootStart();
		}
	}

	private void OnWeaponUnequipped() {
		Reset();
	}

	void Reset() {
		ammo = maxAmmo;
		nextShotTimer = 0;
	}
}
