/*
 * Moves a purely visual bullet toward a point. LaunchWithSpeed turns it to face the target; until
 * then Update does nothing. Each frame it advances speed times master delta time along its forward
 * axis: at 140 and 0.02 s, that is 2.8 units. Once the target is level with or behind it, the
 * bullet destroys itself, possibly after overshooting by up to one step.
 */
using UnityEngine;
using SBS.Math;

public class FakeBullet : MonoBehaviour {

private Vector3 aimPoint;
private bool isFlying;
private float speed;

	public void LaunchWithSpeed(Vector3 aimPoint, float speed)
	{
		this.aimPoint = aimPoint;
		transform.LookAt(aimPoint);
		this.isFlying = true;
		this.speed = speed;
	}

void Update() {
		if (!isFlying) {
						return;
				}

		MoveForward ();
		CheckAimPointReached ();
	}

	void MoveForward()
	{
		Vector3 newPos = transform.position + transform.forward * TimeManager.Instance.MasterSource.DeltaTime * speed;
		transform.position = newPos;
	}

	void CheckAimPointReached() {
		if (Vector3.Dot ((aimPoint - transform.position), transform.forward) <= 0) {
			Die();
		}
	}

	void Die ()
	{
		isFlying = false;
		DestroyImmediate (gameObject);
	}
}
