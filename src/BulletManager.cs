/*
 * Keeps a pool of enemy bullet GameObjects built from the WeaponsRepository's EnemyBullet prefab
 * and hands free ones out through GetUnusedEnemyBullet. Awake registers the single instance. Start
 * then resets the shared name counter, finds the repository and fills the pool, in that order,
 * because filling reads the prefab from the repository. When an OnStartGameplay message arrives,
 * every pooled bullet is marked free, moved back to (0, 0, -100) and sent OnStartGameplay itself.
 */
using UnityEngine;
using SBS.Core;
using System;

[AddComponentMenu ("Zero Gravity/Managers/BulletManager")]
public class BulletManager : MonoBehaviour {
	
	// Instance
	protected static BulletManager instance = null;
	public static BulletManager Instance { get { return instance; } }
	
	// Inspector-exposed settings.
	public int numEnemyBullets;
	
	// Settings.
	protected Pool enemyBullets;
	
	// Utility variables.
	protected static int	bulletInstancesCounter;
	private GameObject root;
	private WeaponsRepository weaponsRepository;
	
	private bool logIsEnabled = false;
	
	////////////////////////////////////////////////////
	// Init.
	////////////////////////////////////////////////////
	
	public void Awake() {
		// One BulletManager is expected; the assertion checks that no other has registered before
		// this one claims the static instance.
		Asserts.Assert(null == instance);
		instance = this;
	}
	
	public void Start() {
		bulletInstancesCounter = 0;
		FindWeaponsRepository();
		InitializePool();
	}
	
	private void FindRoot() {
		root = LevelRoot.Instance.gameObject;
		Asserts.Assert(root != null, "BulletManager - Could not find GameObject with name \"Root\".");
	}
	
	private void FindWeaponsRepository() {
		GameObject gameManagersGameObject = GameObject.FindGameObjectWithTag("GameManagers");
		Asserts.Assert(gameManagersGameObject != null, "BulletManager - Could not find GameObject with tag \"GameManagers\".");
		
		weaponsRepository = gameManagersGameObject.GetComponent<WeaponsRepository>();
		Asserts.Assert(weaponsRepository != null, "BulletManager - GameObject with tag \"GameManagers\" does not contain a WeaponsRepository component.");
	}
	
	/// <summary>
	/// FindWeaponsRepository must run first, since IsPrefabAvailable dereferences
	/// weaponsRepository. With numEnemyBullets at 0 or less, or no prefab, enemyBullets stays null,
	/// GetUnusedEnemyBullet returns null and OnStartGameplay skips the bullet reset.
	/// </summary>
	protected void InitializePool()
	{
		// Create a pool of objects if not initialised for this object type.
		if(numEnemyBullets <= 0 || !IsPrefabAvailable())
				enemyBullets = null;
		else
			enemyBullets = new Pool(numEnemyBullets);
		
		// Fill the pool.
		if(null != enemyBullets)
		{
			for(int i=0; i<numEnemyBullets; i++)
			{
				enemyBullets.AddObject(InstatiateBullet());
			}
		}
	}
	
	protected bool IsPrefabAvailable()
	{
		return null != weaponsRepository.EnemyBullet;
	}
	
	protected GameObject InstatiateBullet()
	{
		GameObject bullet = InstantiateRealBullet();
		// The name is taken before this increment, so with numEnemyBullets = 3 the bullets are
		// Bullet_0 to Bullet_2 and the counter ends at 3.
		bulletInstancesCounter++;
		return bullet;
	}
	
	protected GameObject InstantiateRealBullet() {
		GameObject bullet = Instantiate(weaponsRepository.EnemyBullet) as GameObject;
		bullet.name = "Bullet_" + bulletInstancesCounter;
		bullet.tag = "EnemyBullet";
		bullet.transform.localScale = new Vector3(0.35f,0.35f,0.35f);
		bullet.transform.position = new Vector3(0.0f,0.0f,-100.0f);
		
		// DestroyImmediate removes the capsule at once rather than at frame end, so only the new
		// sphere collider remains.
		DestroyImmediate(bullet.GetComponent<CapsuleCollider>());
		SphereCollider coll = bullet.AddComponent<SphereCollider>();
		coll.center = new Vector3(0.0f, 0.0f, -0.4f);
		coll.radius = 1.5f;
		
		bullet.AddComponent<EnemyBullet>();
		// Bullets outlive scene loads, so the pool persists between levels.
		DontDestroyOnLoad(bullet);
		
		Log("BulletManager.InstatiateFakeBullet() - Instantiating fake bullet with name: " + bullet.name);
		return bullet;
	}
	
	protected GameObject InstatiateFakeBullet()
	{
		GameObject bullet = GameObject.CreatePrimitive(PrimitiveType.Sphere);
		bullet.name = "Bullet_" + bulletInstancesCounter;
		bullet.tag = "EnemyBullet";
		bullet.transform.localScale = new Vector3(0.35f,0.35f,1.5f);
		bullet.transform.position = new Vector3(0.0f,0.0f,-100.0f);
		bullet.renderer.material.color = Color.red;
		
		DestroyImmediate(bullet.GetComponent<SphereCollider>());
		bullet.AddComponent<CapsuleCollider>();
		
		bullet.AddComponent<EnemyBullet>();
		
		Log("BulletManager.InstatiateFakeBullet() - Instantiating fake bullet with name: " + bullet.name);
		return bullet;
	}
	
	////////////////////////////////////////////////////
	// Pool management.
	////////////////////////////////////////////////////
	
	public GameObject GetUnusedEnemyBullet()
	{	
		if(null == enemyBullets)
			return null;
		
		return enemyBullets.GetFreeObject();
	}
	
	protected void ReleaseBullet(GameObject bullet)
	{
		Log("BulletManager.ReleaseBullet() - Releasing bullet with name: " + bullet.name);
		// Expects enemyBullets to exist; there is no null check here.
		enemyBullets.SetFreeObject(bullet);
	}
	
	private void Log(string logString) {
		if(logIsEnabled) {
			Debug.Log(logString);
		}
	}
	
	private void OnStartGameplay() {
		FindRoot();
		if(null == enemyBullets)
			return;
		// Every bullet is freed before it is repositioned and restarted.
		ReleaseAllBullets();
		ParentAllBulletsToRootAndPlaceFarAway();
		SendStartGameplayMessageToAllBullets();
	}
	
	private void ReleaseAllBullets() {
		foreach(Pool.PoolObject poolObject in enemyBullets.pool) {
			enemyBullets.SetFreeObject(poolObject.Object);
		}
	}
	
	private void ParentAllBulletsToRootAndPlaceFarAway() {
		foreach(Pool.PoolObject poolObject in enemyBullets.pool) {
			poolObject.Object.transform.position = new Vector3(0.0f,0.0f,-100.0f);
		}
	}
	
	private void SendStartGameplayMessageToAllBullets() {
		foreach(Pool.PoolObject poolObject in enemyBullets.pool) {
			// SendMessage calls OnStartGameplay on any component of the bullet that defines it.
			poolObject.Object.SendMessage("OnStartGameplay");
		}
	}
	
	private void LogPoolStatus() {
		string poolStatus = string.Empty;
		foreach(Pool.PoolObject poolObject in enemyBullets.pool) {
			poolStatus = poolStatus + "name: " + poolObject.Object.name + ", free: " + poolObject.isFree + "\n";
		}
	}
}
