/*
 * Shows a laser beam while fire input is held. When WeaponsFactory.isUsingFakeLaser is set, the
 * renderer of child 0 is toggled; otherwise the object's own renderer is. Awake hides the beam.
 * Shoot-start and equip messages show it, and shoot-end, death and unequip hide it. Each held
 * frame, the beam turns toward the aim point and is stretched to reach it.
 */
using UnityEngine;
using SBS.Core;

public class Laser : MonoBehaviour
{
	private bool isShooting;
	private MouseAim mouseAim;
	private PlayerInputs playerInputs;

	private void OnShootStart()
	{
		if (WeaponsFactory.isUsingFakeLaser) {
			transform.GetChild(0).renderer.enabled = true;
		} else {
			renderer.enabled = true;
		}
	}

	private void OnShootEnd()
	{
		// Stopping also tells the player's PlayerSounds to stop the laser sound, so death and
		// unequipping silence it too.
		GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSounds>().SendMessage("StopLaserSource");
		if (WeaponsFactory.isUsingFakeLaser) {
			transform.GetChild(0).renderer.enabled = false;
		} else {
			renderer.enabled = false;
		}
	}

	private void OnDead()
	{
		OnShootEnd ();
	}

	void Awake()
	{
		if (WeaponsFactory.isUsingFakeLaser) {
			transform.GetChild(0).renderer.enabled = false;
		} else {
			renderer.enabled = false;
		}
		FindMouseAim ();
	}	
	
	void FindMouseAim()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Asserts.Assert(player != null, "ContinuousWeapon - could not find GameObject with tag \"Player\".");
		playerInputs = player.GetComponent<PlayerInputs>();
		mouseAim = player.GetComponent<MouseAim>();
		Asserts.Assert(mouseAim != null, "ContinuousWeapon - GameObject with tag \"Player\" does not contain a MouseAim component.");
	}

	void Update () {
		if (!playerInputs.IsShooting)
		{
			return;
		}

		MouseAim.AimInfo aimInfo = mouseAim.GetLastAim();

		OrientBeamToTarget(aimInfo.AimedPoint);
		ScaleBeamToTarget(aimInfo.AimedPoint);
		ScaleBeamThickness();
	}

	void OrientBeamToTarget(Vector3 target)
	{
		Vector3 direction = target - transform.position;
		transform.rotation = Quaternion.LookRotation(direction);
	}

	void ScaleBeamToTarget(Vector3 target)
	{
		// Local z is set to ten times the distance, so a target 12 units away gives a z scale of
		// 120. x and y keep their current values.
		float distanceToTarget = (target - transform.position).magnitude*10;
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, distanceToTarget);
	}

	void ScaleBeamThickness()
	{

	}

	void OnWeaponUnequipped() {
		OnShootEnd();
	}

	/// <summary>
	/// Re-shows the beam if the button was held through a weapon switch.
	/// </summary>
	void OnWeaponEquipped() {
		if (playerInputs.IsShooting) {
			OnShootStart();
		}
	}
}
