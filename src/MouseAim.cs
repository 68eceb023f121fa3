/*
 * Turns the mouse position into an aim target each frame and stores it in an AimInfo, which other
 * code reads through GetLastAim. Awake finds the main camera, the player and its WeaponsManager,
 * and starts in double-raycast mode. Single mode sphere-casts straight from the camera. Double
 * mode finds the point under the cursor, then sphere-casts from the weapon's shoot point toward
 * it. Player hits are ignored, and points behind the player on z are discarded.
 */
using UnityEngine;
using SBS.Core;

[AddComponentMenu("Zero Gravity/Weapons/MouseAim")]
public class MouseAim : MonoBehaviour
{
	private const int MOUSE_LEFT = 0;

	/// <summary>
	/// A snapshot of one aim result. It is overwritten in place every update, so callers holding it
	/// always see the latest aim.
	/// </summary>
	public class AimInfo
	{
		private bool isAimingSomething;
		private GameObject aimedObject;
		private Vector3 aimedPoint;

		public AimInfo()
		{
			Reset();
		}

		public bool IsAimingSomething
		{
			get { return this.isAimingSomething; }
		}

		public GameObject AimedObject
		{
			get { return this.aimedObject; }
		}

		public Vector3 AimedPoint
		{
			get { return this.aimedPoint; }
		}

		public void Reset()
		{
			this.isAimingSomething = false;
			this.aimedObject = null;
			this.aimedPoint = Vector3.zero;
		}

		public void Set(bool isAimingSomething, GameObject aimedObject, Vector3 aimedPoint)
		{
			this.isAimingSomething = isAimingSomething;
			this.aimedObject = aimedObject;
			this.aimedPoint = aimedPoint;
		}

		/// <summary>
		/// Classifies the aimed object by its tag against five enemy tags. That object is the hit
		/// collider's parent when the collider has one.
		/// </summary>
		public bool IsAimingAtEnemy()
		{
			if(!this.isAimingSomething || this.aimedObject == null)
			{
				return false;
			}
			switch(this.aimedObject.tag)
			{
			case "Enemy_Small":
			case "Enemy_Medium":
			case "Enemy_Big":
			case "Enemy_Turret":
			case "Enemy_Kamikaze":
				return true;
			default:
				return false;
			}
		}
	}

	public bool showDebugGraphics;

	private Camera mainCamera;

	private GameObject player;
	private WeaponsManager weaponsManager;

	private bool doubleRaycastAim = false;

	private AimInfo lastAim;

	private Ray debugRay_Camera;
	private Ray debugRay_Weapon;

	/// <summary>
	/// The maximum distance for the sphere casts, and the fallback point used when nothing is hit.
	/// The first camera raycast in double mode has no distance limit.
	/// </summary>
	private float rayLength = 500.0f;

	/// <summary>
	/// A radius of 0.25 makes the cast a thick ray, so near misses of thin colliders still count as
	/// aimed.
	/// </summary>
	private float sphereCastRadius = 0.25f;

	private bool aimIsEnabled = true;

	public AimInfo GetLastAim()
	{
		return this.lastAim;
	}

	private void SwitchToSingleRaycastAim()
	{
		this.doubleRaycastAim = false;
	}

	private void SwitchToDoubleRaycastAim()
	{
		this.doubleRaycastAim = true;
	}

	// Events
	private void Awake()
	{
		FindMainCamera();
		FindPlayer();
		FindWeaponsManager();

		this.lastAim = new AimInfo();
		doubleRaycastAim = true;

		SetupDebugSphere();
	}

	private void FindMainCamera()
	{
		GameObject mainCameraGameObject = GameObject.FindGameObjectWithTag("MainCamera");
		Asserts.Assert(mainCameraGameObject != null, "MouseAim - could not find GameObject with tag \"MainCamera\".");

		this.mainCamera = mainCameraGameObject.camera;
		Asserts.Assert(this.mainCamera != null, "MouseAim - GameObject with tag \"MainCamera\" does not contain a Camera component.");
	}

	private void FindPlayer()
	{
		this.player = GameObject.FindGameObjectWithTag("Player");

		Asserts.Assert(this.player != null, "MouseAim - Could not find GameObject with tag \"Player\".");
	}

	/// <summary>
	/// Must run after FindPlayer, because it reads the component from the player found there.
	/// </summary>
	private void FindWeaponsManager()
	{
		this.weaponsManager = this.player.GetComponent<WeaponsManager>();
		Asserts.Assert(this.weaponsManager != null, "MouseAim - Could not find WeaponsManager on Player.");
	}

	private void SetupDebugSphere()
	{

	}

	private void Update()
	{
		AimUpdate();
	}

	private void AimUpdate()
	{
		if(!aimIsEnabled)
		{
			return;
		}

		if(doubleRaycastAim)
		{
			DoubleRaycastUpdate();
		}
		else
		{
			SingleRaycastUpdate();
		}
	}

	private void SingleRaycastUpdate()
	{
		bool isAimingSomething = false;
		GameObject aimedObject = null;
		Vector3 aimedPoint = Vector3.zero;

		Ray ray = this.mainCamera.ScreenPointToRay(Input.mousePosition);

		debugRay_Camera = ray;
		debugRay_Weapon = ray;

		Vector3 rayMaxDistanceBase = ray.origin + ray.direction * rayLength;
		aimedPoint = rayMaxDistanceBase;

		RaycastHit sphereCastHit;
		if(Physics.SphereCast(ray, sphereCastRadius, out sphereCastHit, rayLength))
		{
			if(sphereCastHit.collider.tag != "Player")
			{
				isAimingSomething = true;

				// The parent is reported instead of the collider, so objects built from child
				// colliders act as one target.
				if(sphereCastHit.collider.transform.parent != null)
				{
					aimedObject = sphereCastHit.collider.transform.parent.gameObject;
				}
				else
				{
					aimedObject = sphereCastHit.collider.gameObject;
				}
				aimedPoint = sphereCastHit.point;
			}
		}

		// Points nearer than the player along z are dropped and replaced by the far point on the
		// camera ray.
		if(aimedPoint.z < this.player.transform.position.z)
		{
			isAimingSomething = false;
			aimedObject = null;
			aimedPoint = rayMaxDistanceBase;
		}

		DrawDebugSphere(aimedPoint);
		this.lastAim.Set(isAimingSomething, aimedObject, aimedPoint);
		DrawDebugLine(isAimingSomething);
		SetDebugSphereColor(isAimingSomething);
	}

	private void DoubleRaycastUpdate()
	{
		bool isAimingSomething = false;
		GameObject aimedObject = null;
		Vector3 aimedPoint = Vector3.zero;

		// First raycast for precise aiming direction
		Ray cameraRay = this.mainCamera.ScreenPointToRay(Input.mousePosition);

		Vector3 rayMaxDistanceBase = cameraRay.origin + cameraRay.direction * rayLength;
		aimedPoint = rayMaxDistanceBase;

		RaycastHit hit;
		// This raycast only locates the point under the cursor. An object it hits is not reported
		// unless the weapon cast below also reaches it.
		if(Physics.Raycast(cameraRay, out hit))
		{
			if(hit.collider.tag != "Player")
			{
				aimedPoint = hit.point;
			}
		}

		// Second raycast for aiming correction
		debugRay_Camera = cameraRay;

		Vector3 cameraRayDirection = cameraRay.direction;
		Vector3 rayBase = cameraRay.origin + cameraRayDirection * rayLength;

		Vector3 weaponShootPoint = this.weaponsManager.WeaponShootPoint;
		// Aiming from the shoot point means an obstacle between weapon and cursor target is what
		// gets reported. If the camera ray hit nothing, the aim is toward the camera ray's far
		// end.
		Ray weaponRay = new Ray(weaponShootPoint, (aimedPoint - weaponShootPoint));

		// Resetting to the far camera point means a missed weapon cast falls back to where the
		// cursor ray ends.
		aimedPoint = rayBase;
		RaycastHit sphereCastHit;
		if(Physics.SphereCast(weaponRay, sphereCastRadius, out sphereCastHit, rayLength))
		{
			if(sphereCastHit.collider.tag != "Player")
			{
				isAimingSomething = true;

				if(sphereCastHit.collider.transform.parent != null)
				{
					aimedObject = sphereCastHit.collider.transform.parent.gameObject;
				}
				else
				{
					aimedObject = sphereCastHit.collider.gameObject;
				}
				aimedPoint = sphereCastHit.point;
			}
		}

		debugRay_Weapon = weaponRay;

		if(aimedPoint.z < this.player.transform.position.z)
		{
			isAimingSomething = false;
			aimedObject = null;
			aimedPoint = rayBase;
		}

		DrawDebugSphere(aimedPoint);
		this.lastAim.Set(isAimingSomething, aimedObject, aimedPoint);
		DrawDebugLine(isAimingSomething);
		SetDebugSphereColor(isAimingSomething);
	}

	private void DrawDebugSphere(Vector3 hitPoint)
	{
		if(!showDebugGraphics)
		{
			return;
		}
	}

	private void DrawDebugLine(bool isAimingSomething)
	{
		if(!showDebugGraphics)
		{
			return;
		}
	}

	private void SetDebugSphereColor(bool isAimingSomething)
	{
		if(!showDebugGraphics)
		{
			return;
		}
	}
}
