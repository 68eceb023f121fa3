using UnityEngine;

/// <summary>
/// Places one enemy of its class in the level. The enemy is made once, when the player comes
/// within spawnDistance of the spawner along Z, and flies from spawnPoint to the first waypoint.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
	public EnemyManager.EnemyClasses enemyClass;
	public Transform spawnPoint;
	public Transform[] waypoints;
	public float entranceSpeed = 16.0f;
	// Seconds the enemy stays after reaching its waypoint; 0 or less keeps it until it is behind
	// the player.
	public float lifeTime = 0.0f;
	public float startShootingDelay = 1.0f;
	public float spawnDistance = 80.0f;

	protected bool spawned = false;
	protected GameObject playerRef;
	protected EnemyManager enemyManager;

	void Start()
	{
		playerRef = GameObject.FindGameObjectWithTag("Player");
		enemyManager = GameObject.FindGameObjectWithTag("EnemyManager").GetComponent<EnemyManager>();
	}

	void Update()
	{
		if (spawned)
			return;

		if (transform.position.z - playerRef.transform.position.z < spawnDistance)
		{
			spawned = true;
			enemyManager.SpawnEnemy(enemyClass, spawnPoint, waypoints, entranceSpeed, lifeTime, startShootingDelay);
		}
	}
}
