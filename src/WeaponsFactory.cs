using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;


/// <summary>
/// Builds one hidden weapon object per WeaponType when constructed and hands them out by type; it
/// never creates another after that.
/// </summary>
public class WeaponsFactory
{
	public static bool isUsingFakeLaser = false;
	
	// Data.
	private Dictionary<WeaponsManager.WeaponType, GameObject> weapons;
	private WeaponsRepository weaponsRepository;
	private WeaponsManager weaponsManager;
	private GameObject player;
	
	
	/// <summary>
	/// Needs a GameObject tagged "Player" carrying a WeaponsManager, so it can only be constructed
	/// once that manager exists, as from its Awake.
	/// </summary>
	public WeaponsFactory()
	{
		FindWeaponsManager();
		SetupWeapons();
	}
	
	
	private void FindWeaponsManager()
	{
		// Reference the requested GameObject.
		player = GameObject.FindGameObjectWithTag("Player");
		Asserts.Assert(player != null, "WeaponsFactory - Could not find GameObject with tag \"Player\".");
		
		// Reference the requested component.
		weaponsManager = player.GetComponent<WeaponsManager>();
		Asserts.Assert(weaponsManager != null, "WeaponsFactory - Could not find WeaponsManager component in Player GameObject.");
	}
	
	
	private void SetupWeapons()
	{
		// Initialize the weapons dictionary. Each weapon is created by a helper function
		// for better readability.
		weapons = new Dictionary<WeaponsManager.WeaponType, GameObject>();
		// Loops up to Count, so each enum value below Count gets exactly one entry; a new type
		// must be added before Count and handled in the switch below.
		for (int i = 0; i < (int)WeaponsManager.WeaponType.Count; i++) {
			WeaponsManager.WeaponType type = (WeaponsManager.WeaponType)i;
			weapons.Add(type, CreateNewWeapon(type));
		}
	}
	
	
	private GameObject CreateNewWeapon(WeaponsManager.WeaponType type)
	{
		// Create a new blank weapon.
		GameObject newWeapon = GameObject.CreatePrimitive(PrimitiveType.Cube);
		Object.Destroy(newWeapon.collider);
		// Parks the weapon at the same off-screen spot that UnbindAndDisableCurrentWeapon uses for
		// unequipped weapons.
		newWeapon.transform.position = new Vector3(0.0f, 0.0f, -100.0f);
		newWeapon.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		// The previous function only destroys the collider at the next frame.
		// Force the destruction of the collider from now so the bounds of the weapon would be correct.
		Object.DestroyImmediate(newWeapon.collider);
		
		// Only one of these is set for a given type; the laser gets the continuous component and
		// every other type gets the discreet one.
		DiscreetWeapon discreetWeapon = null;
		ContinuousWeapon continuousWeapon = null;
		
		// Create the weapon with the relevant component.
		switch (type) {
		case WeaponsManager.WeaponType.Default:
		// Unknown types fall back to a copy of the default weapon instead of failing.
		default:
			newWeapon.renderer.material.color = Color.cyan;
			discreetWeapon = newWeapon.AddComponent<DiscreetWeapon>();
			discreetWeapon.SetupWeapon(WeaponsManager.INFINITE_AMMO_AMOUNT, 6.0f, 0.08f, 10, true, false, 0.05f, 0.1f);
			discreetWeapon.SetupFakeBullet(weaponsManager.FakeBulletPrefab);
			break;
		
		case WeaponsManager.WeaponType.Powered:
			newWeapon.renderer.material.color = Color.green;
			discreetWeapon = newWeapon.AddComponent<DiscreetWeapon>();
			discreetWeapon.SetupWeapon(60, 20.0f, 0.025f, 15, true, false, 0.2f, 0.1f);
			discreetWeapon.SetupFakeBullet(weaponsManager.FakeBulletPrefab);
			break;
		
		case WeaponsManager.WeaponType.Laser:
			newWeapon.renderer.material.color = Color.magenta;
			
			continuousWeapon = newWeapon.AddComponent<ContinuousWeapon>();
			continuousWeapon.SetupWeapon(35.0f, 150.0f, 0.1f, 0.1f);
			
			InstantiateLaser(newWeapon);
			break;
		
		case WeaponsManager.WeaponType.Bomb:
			// Kept in one local so the trigger and the weapon always use the same damage.
			int bombDamage = 10000;
			newWeapon.renderer.material.color = Color.yellow;
			
			BombTrigger bombTrigger = newWeapon.AddComponent<BombTrigger>();
			bombTrigger.bombDamage = bombDamage;
			
			discreetWeapon = newWeapon.AddComponent<DiscreetWeapon>();
			discreetWeapon.SetupWeapon(1, 1.0f, 0.5f, bombDamage, false, true, 0.5f, 0.2f);
			break;
		}
		
		// Hide mesh and change the name.
		newWeapon.renderer.enabled = false;
		newWeapon.name = "Weapon " + type.ToString();
		
		// The bomb will always be active so the player would instantiate bombs even
		// if the next shot is not with the bomb.
		if (type != WeaponsManager.WeaponType.Bomb) {
			// Every weapon except the bomb starts inactive until WeaponsManager equips it.
			newWeapon.active = false;
		}
		
		return newWeapon;
	}
	
	
	/// <summary>
	/// Parents a copy of the manager's LaserPrefab to the weapon, so it is shown and hidden
	/// together with the weapon.
	/// </summary>
	private void InstantiateLaser(GameObject newWeapon)
	{
		GameObject laser = Object.Instantiate(weaponsManager.LaserPrefab) as GameObject;
		laser.transform.position = newWeapon.transform.position;
		// Parenting comes before the local offset, so that offset is relative to the weapon.
		laser.transform.parent = newWeapon.transform;
		
		// Offset the laser's position and rotation so it would be correct when the weapon
		// is binded to the weapons manager.
		laser.transform.localPosition = new Vector3(-0.40f, -0.50f, 0.75f);
		laser.transform.localRotation = Quaternion.identity;
		
		laser.AddComponent<Laser>();
	}
	
	
	private void InstantiateFakeLaser(GameObject newWeapon)
	{
		isUsingFakeLaser = true;
		
		GameObject laser = new GameObject();
		laser.transform.position = newWeapon.transform.position;
		laser.transform.parent = newWeapon.transform;
		
		GameObject cylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
		cylinder.renderer.material.color = Color.green;
		cylinder.transform.position = laser.transform.position + new Vector3(0.0f , 0.0f, 0.5f);
		cylinder.transform.parent = laser.transform;
		cylinder.transform.localRotation = Quaternion.identity;
		Object.DestroyImmediate(cylinder.collider);
		
		// The scale on the parent stretches the child cylinder into a thin beam along local Z.
		laser.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
		
		laser.AddComponent<Laser>();
	}
	
	
	public GameObject GetWeapon(WeaponsManager.WeaponType type)
	{
		// Holds for every type below Count, since SetupWeapons fills all of them.
		Asserts.Assert(weapons.ContainsKey(type), "ZG_WeaponsFactory.GetWeapon(" + type.ToString() + ") - No weapon is available for the requested type.");
		return weapons[type];
	}
}
