/*
 * Keeps one pool of effect GameObjects per EffectType, filled in Awake from the inspector prefab
 * and count for that type. RequestEffect and RequestEffectInPoint take a free object from the
 * type's pool and send it a Spawn or SpawnInPoint message. EffectFinshed puts an object back into
 * its type's pool and unparents it. OnStartGameplay looks up the camera and player by tag and
 * keeps them in fields.
 */
using System;
using System.Collections.Generic;
using SBS.Core;
using UnityEngine;

[AddComponentMenu ("Zero Gravity/Managers/EffectsManager")]
public class EffectsManager : MonoBehaviour {
	
	//===================================================================
	
	public enum EffectType
	{
		EnemyExplosion,
		DustPuff,
		Sparks,
		MetalImpact,
		LaserImpact
	}
	
	// Inspector-exposed settings.
	public GameObject	EnemyExplosionPrefab	= null;		public int NumEnemyExplosion;
	public GameObject	DustPuffPrefab			= null;		public int NumDustPuffs;
	public GameObject	SparksPrefab			= null;		public int NumSparks;
	public GameObject	MetalImpact				= null;		public int NumMetalImpacts;
	public GameObject	LaserImpact				= null;		public int NumLaserImpacts;
	
	// Settings.
	Dictionary<EffectType, Pool> poolsByType;
	Dictionary<EffectType, int> instancesCountersByType;
	
	protected GameObject mainCamera;
	protected GameObject playerRef;
	
	////////////////////////////////////////////////////
	// Init.
	////////////////////////////////////////////////////
	
	// Instance
	protected static EffectsManager instance = null;
	public static EffectsManager Instance { get { return instance; } }
	
	// Init.
	private void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;

		// Both dictionaries must exist before the InitializePool calls below, which add to them.
		poolsByType							= new Dictionary<EffectType,Pool>();
		instancesCountersByType				= new Dictionary<EffectType,int>();

		// Each type is initialised once; Dictionary.Add would throw on a second call for the same
		// type.
		InitializePool(NumEnemyExplosion, EffectType.EnemyExplosion);
		InitializePool(NumDustPuffs, EffectType.DustPuff);
		InitializePool(NumSparks, EffectType.Sparks);
		InitializePool(NumMetalImpacts, EffectType.MetalImpact);
		InitializePool(NumLaserImpacts, EffectType.LaserImpact);
	}
	
	private void LogPools() {
		string logString = ">>>>>>>>>>>>>> POOLS:\n";
		// Reads the first object of the first three enum values only, so those pools must be
		// non-null and non-empty.
		for(int i=0; i<3; i++) {
			logString = logString + "Type: " + ((EffectType)i).ToString() + " - GO name: " + poolsByType[(EffectType)i].pool[0].Object.name + "\n";
		}
		Debug.Log(logString);
	}
	private void OnStartGameplay() {
		FindMainCamera();
		FindPlayer();
	}
	
	private void FindMainCamera() {
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		Asserts.Assert(mainCamera != null, "EffectsManager - Could not find GameObject with tag \"MainCamera\".");
	}
	
	private void FindPlayer() {
		playerRef = GameObject.FindGameObjectWithTag("Player");
		Asserts.Assert(playerRef != null, "EffectsManager - Could not find GameObject with tag \"Player\".");
	}
	private void InitializePool(int poolDim, EffectType type)
	{
		// Create a pool of objects if not initialised for this object type.
		Pool pool = CreatePool(poolDim, type);
		instancesCountersByType.Add(type, 0);
		// Fill the pool.
		if(null != pool)
		{
			for(int i=0; i<(poolDim); i++)
			{
				pool.AddObject(InstantiateEffect(type));
			}
		}
		
		poolsByType.Add(type, pool);
	}
	
	private Pool CreatePool(int poolDim, EffectType type)
	{
		// A count of 0 or less, or a missing prefab, yields a null pool; requests for that type
		// then return nothing.
		if(poolDim <= 0 || !IsEffectPrefabAvailable(type))
				return null;
		else
			return new Pool(poolDim);
	}
	
	private GameObject InstantiateEffect(EffectType type)
	{
		GameObject effect = (GameObject)Instantiate(EffectTypeToPrefab(type), Vector3.zero, Quaternion.identity); 
		effect.name = type.ToString() + "_" + instancesCountersByType[type];
		EffectBehaviour behaviour = effect.AddComponent<EffectBehaviour>();
		// Recording the type lets EffectFinshed find the pool to return the object to.
		behaviour.effectType = type;
		
		
		DontDestroyOnLoad(effect);
		
		instancesCountersByType[type] = instancesCountersByType[type] + 1;
		return effect;
	}
	
	private bool IsEffectPrefabAvailable(EffectType type)
	{
		return null != EffectTypeToPrefab(type);
	}
	
	private GameObject EffectTypeToPrefab(EffectType type) {
		switch(type)
		{
			case EffectType.EnemyExplosion:
				return EnemyExplosionPrefab;
			case EffectType.DustPuff:
				return DustPuffPrefab;
			case EffectType.Sparks:
				return SparksPrefab;
			case EffectType.MetalImpact:
				return MetalImpact;
			case EffectType.LaserImpact:
				return LaserImpact;
		}
		
		// Reached only for a value outside the enum, which then counts as having no prefab.
		return null;
	}
	
	public void RequestEffect(Transform spawnTransform, Vector3 offset, EffectType type, bool parentToTransform)
	{		
		GameObject unusedEffect = GetUnusedEffect(type);
		// With no free object, or no pool, the request is silently dropped.
		if(unusedEffect == null)
			return;
		
		EffectBehaviour.EffectSpawnParameters sp = new EffectBehaviour.EffectSpawnParameters(spawnTransform, offset, parentToTransform);
		unusedEffect.SendMessage("Spawn", sp);
	}
	
	public void RequestEffectInPoint(Vector3 point, Vector3 offset, EffectType type) {
		GameObject unusedEffect = GetUnusedEffect(type);
		if(unusedEffect == null)
			return;
		
		unusedEffect.SendMessage("SpawnInPoint", point);
	}
	
	public GameObject GetUnusedEffect(EffectType type)
	{		
		Pool		pool = null;
		
		// Retrieve an unused effect object from the pool.
		if(poolsByType.TryGetValue(type, out pool))
		{
			return GetUnusedObjectFromPool(pool);
		}
		
		return null;
	}
	
	private GameObject GetUnusedObjectFromPool(Pool pool) {
		if(null == pool)
			return null;
		
		return pool.GetFreeObject();
	}
	
	public void EffectFinshed(GameObject effectGO)
	{
		// Requires an EffectBehaviour, which every pooled effect gets in InstantiateEffect.
		EffectType type = effectGO.GetComponent<EffectBehaviour>().effectType;
		
		Pool pool;
		if(poolsByType.TryGetValue(type, out pool)) {
			pool.SetFreeObject(effectGO);
			// Detaches the effect from any parent it was given while active.
			effectGO.transform.parent = null;
		}
	}
}
