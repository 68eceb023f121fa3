/*
 * Flies a bullet along its forward axis at the speed given by LaunchWithSpeed. It hands the bullet
 * back to BulletManager when it hits the player or falls 3 units behind the player on Z.
 * OnStartGameplay must arrive before flight, since player is read every frame.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class EnemyBullet : MonoBehaviour
{
	
	private bool isFlying;
	private float speed;
	
	protected SphereCollider bulletCollider;
    protected GameObject player;
	
	private void Awake()
	{
		isFlying = false;
		bulletCollider = gameObject.GetComponent<SphereCollider>();
		// Raycasts skip this layer by default, so bullets never block EnemyShootBehaviour's
		// clean-shot check.
		gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}
	
	private void OnStartGameplay()
	{
		FindPlayer();
	}
	
	private void FindPlayer()
	{
        player = GameObject.FindGameObjectWithTag("Player");
        DALTETEC.Core.Asserts.Assert(player != null, "EnemyBullet - could not find GameObject with tag \"Player\".");
	}
	
	private void LaunchWithSpeed(float speed)
	{
		isFlying = true;
		this.speed = speed;
	}
	
	private void Update()
	{
		if(!isFlying)
			return;
		
		MoveForward();
		CheckPlayerOvercoming();
	}
	
	private void MoveForward()
	{
		Vector3 newPosition = transform.position + transform.forward * TimeManager.Instance.MasterSource.DeltaTime * speed;
		transform.position = newPosition;
	}
	
	private void CheckPlayerOvercoming()
	{
		if(gameObject != null)
		{
			// With the player at z = 10, the bullet is released once its z is 7 or less.
			if(transform.position.z <= player.transform.position.z - 3)
			{
				Die();
			}
		}
	}
	
	private void Die()
	{
		BulletManager.Instance.SendMessage("ReleaseBullet",gameObject);
		isFlying = false;
	}
	
	private void OnPlayerHit()
	{
		Die();
	}
}
