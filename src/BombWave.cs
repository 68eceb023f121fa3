/*
 * Drives an expanding, fading shockwave that damages enemies it touches. Awake derives the
 * expansion speed and can attach a texture-scrolling component and an alpha-fading component. Each
 * Update snaps to the player if one was assigned, pushes the wave forward, advances its age by
 * TimeManager's master delta time, rescales it and destroys the object once maxLifeTime is
 * reached. Trigger contacts send OnNotifyHit with the stored damage to objects carrying one of the
 * enemy tags.
 */
using UnityEngine;

public class BombWave : MonoBehaviour
{
	public bool hasTextureShifting = true;
	public bool hasAlphaFading = true;

	protected float lifeTime;
	protected float maxLifeTime = 1.5f;
	protected float maxExpansionScale = 20;
	protected float expansionSpeed = 1; // in local scale units / second. Initializes  to be (maxExpansionScale / maxLifeTime)

	protected float movingSpeedRelativeToPlayer = 50;

	public static float START_SCALE = 0.01f;
	public static float MAX_Y_SCALE = 1;

	protected GameObject player;
	protected bool followIsEnabled;

	protected bool isAlive;

	protected int damage;

	/// <summary>
	/// Assigning a player makes each Update first move the wave to that object's position. If the
	/// player is later destroyed, the null check in ShouldFollow stops the follow.
	/// </summary>
	public GameObject Player {
		set {
			player = value;
			followIsEnabled = true;
		}
	}

	public int Damage {
		set {
			damage = value;
		}
	}

	void Awake () {
		isAlive = false;
		expansionSpeed = maxExpansionScale / maxLifeTime;

		if (hasTextureShifting)
		{
			AddTextureShiftingComponent();
		}

		if (hasAlphaFading)
		{
			AddAlphaFadingComponent();
		}
	}

	void AddTextureShiftingComponent()
	{
		BombWaveTextureShifting hShifter = gameObject.AddComponent<BombWaveTextureShifting>();
		// Needs a renderer with at least two materials: index 1 scrolls along U and index 0 along
		// V.
		hShifter.uShiftingMaterial = gameObject.renderer.materials[1];
		hShifter.uShiftingSpeed = 1;
		hShifter.vShiftingMaterial = gameObject.renderer.materials[0];
		hShifter.vShiftingSpeed = 1;
	}

	void AddAlphaFadingComponent()
	{
		BombWaveAlphaFading alphaFader = gameObject.AddComponent<BombWaveAlphaFading>();

		foreach (Material material in gameObject.renderer.materials)
		{
			alphaFader.materialsToFade.Add(material);
		}

		// Using maxLifeTime as the fade time brings alpha to zero as DieIfLifeTimeElapsed destroys
		// the wave.
		alphaFader.FadeOutTime = maxLifeTime;
	}
	
	void Update () {
		// Order matters: following resets the position to the player before the forward offset is
		// added, and lifeTime advances before Expand and the death check so both use this frame's
		// age.
		FollowObjIfRequired();
		MoveForward();
		UpdateLifeTime();
		Expand();
		DieIfLifeTimeElapsed();
	}

	void FollowObjIfRequired()
	{
		if (ShouldFollow())
		{
			transform.position = player.transform.position;
		}
	}

	void MoveForward()
	{
		Vector3 newPosition = transform.position;
		// The step is scaled by total lifeTime, not frame time, so the offset added each frame
		// grows as the wave ages.
		newPosition += transform.forward * lifeTime * movingSpeedRelativeToPlayer;
		transform.position = newPosition;
	}

	bool ShouldFollow()
	{
		return (followIsEnabled && player != null);
	}

	void UpdateLifeTime()
	{
		lifeTime += TimeManager.Instance.MasterSource.DeltaTime;
	}

	void Expand()
	{
		ExpandUniformly();
	}

	void ExpandUniformly()
	{
		// Scale grows with the square of age. With the defaults, expansionSpeed is 20 / 1.5 ≈
		// 13.33, so at 0.5 s the scale is 0.01 + 13.33 × 0.25 ≈ 3.34, and at 1.5 s it is about
		// 30.01.
		float newScale = START_SCALE + (expansionSpeed * lifeTime*lifeTime);
		transform.localScale = new Vector3(newScale, newScale, newScale);
	}

	void ExpandLockedY()
	{
		float newScale = START_SCALE + (expansionSpeed * lifeTime*lifeTime);
		float newYScale = Mathf.Clamp(START_SCALE + (expansionSpeed * lifeTime*lifeTime), 0, MAX_Y_SCALE);

		transform.localScale = new Vector3(newScale, newYScale, newScale);
	}

	void DieIfLifeTimeElapsed()
	{
		if (lifeTime >= maxLifeTime)
		{
			Destroy(this.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		DamageIfOtherIsEnemy(other);
	}

	void DamageIfOtherIsEnemy(Collider other)
	{
		GameObject enemy;
		
		// A collider on a child object is attributed to its parent, so the tag test and the hit
		// message go to the parent.
		if (other.transform.parent != null)
		{
			enemy = other.transform.parent.gameObject;
		}
		else
		{
			enemy = other.gameObject;
		}
		
		switch(enemy.tag)
		{
		case "Enemy_Small":
		case "Enemy_Medium":
		case "Enemy_Big":
		case "Enemy_Turret":
		case "Enemy_Kamikaze":
			// damage is zero unless the Damage setter ran before contact. RequireReceiver makes
			// Unity report an error if the enemy has no OnNotifyHit handler.
			enemy.SendMessage("OnNotifyHit", (float)damage, SendMessageOptions.RequireReceiver);
			break;
		}
	}
}
