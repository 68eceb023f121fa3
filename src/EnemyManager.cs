using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the enemies the spawners ask for, one template per class, and takes them out of play when
/// they die or fall behind the player. Enemies out of play wait, inactive, to be set up again.
/// Lives on the object tagged "EnemyManager".
/// </summary>
public class EnemyManager : MonoBehaviour
{
	public enum EnemyClasses
	{
		small,
		medium,
		big,
		kamikaze,
		turret
	}

	public GameObject smallTemplate;
	public GameObject mediumTemplate;
	public GameObject bigTemplate;
	public GameObject kamikazeTemplate;
	public GameObject turretTemplate;

	protected ZG_GameManager gameManager;
	protected PlayerKinematics kinematics;
	protected GameObject gameManagersRef;

	protected Dictionary<EnemyClasses, List<Enemy>> enemiesByClass = new Dictionary<EnemyClasses, List<Enemy>>();

	/// <summary>
	/// Enemies fire only while gameplay runs and the player is alive.
	/// </summary>
	public bool EnemyCanShoot
	{
		get
		{
			return gameManager.GameState == ZG_GameManager.GameStates.Running && !kinematics.PlayerIsDead;
		}
	}

	void Start()
	{
		gameManagersRef = GameObject.FindGameObjectWithTag("GameManagers");
		gameManager = gameManagersRef.GetComponent<ZG_GameManager>();
		kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
	}

	/// <summary>
	/// Sets up an enemy of the class, reusing one that left play or copying the class's template,
	/// and starts its entrance.
	/// </summary>
	public Enemy SpawnEnemy(EnemyClasses enemyClass, Transform spawnPoint, Transform[] waypoints,
	                        float entranceSpeed, float lifeTime, float startShootingDelay)
	{
		Enemy enemy = GetFreeEnemy(enemyClass);

		enemy.gameObject.active = true;
		enemy.ImAlive = true;
		enemy.Setup(enemyClass, spawnPoint, waypoints, entranceSpeed, lifeTime, startShootingDelay, gameObject);
		enemy.gameObject.SendMessage("PlayEnemyEntering");

		return enemy;
	}

	protected Enemy GetFreeEnemy(EnemyClasses enemyClass)
	{
		List<Enemy> enemies;
		if (!enemiesByClass.TryGetValue(enemyClass, out enemies))
		{
			enemies = new List<Enemy>();
			enemiesByClass.Add(enemyClass, enemies);
		}

		foreach (Enemy e in enemies)
		{
			if (!e.gameObject.active)
				return e;
		}

		GameObject enemyObj = Instantiate(ClassToTemplate(enemyClass)) as GameObject;
		Enemy enemy = enemyObj.GetComponent<Enemy>();
		enemies.Add(enemy);

		return enemy;
	}

	protected GameObject ClassToTemplate(EnemyClasses enemyClass)
	{
		switch (enemyClass)
		{
			case EnemyClasses.small:
				return smallTemplate;
			case EnemyClasses.medium:
				return mediumTemplate;
			case EnemyClasses.big:
				return bigTemplate;
			case EnemyClasses.kamikaze:
				return kamikazeTemplate;
			case EnemyClasses.turret:
				return turretTemplate;
		}

		return null;
	}

	/// <summary>
	/// Sent by an enemy that was killed or fell behind the player. One still alive escaped, and the
	/// achievements hear of it before it leaves play.
	/// </summary>
	private void OnNotifyEnemyDead(GameObject enemyObj)
	{
		Enemy enemy = enemyObj.GetComponent<Enemy>();

		if (enemy.ImAlive)
		{
			gameManagersRef.SendMessage("OnEnemyAlive", enemy.MyEnemyClass);
			enemy.ImAlive = false;
		}

		enemyObj.active = false;
	}
}
