using UnityEngine;
using DALTETEC.Core;


/// <summary>
/// Lives on the object tagged "Player", because WeaponsFactory looks it up there.
/// </summary>
[AddComponentMenu("Zero Gravity/Weapons/WeaponsManager")]
public class WeaponsManager : MonoBehaviour
{
	// Shared variables related to weapons.
	public const int INFINITE_AMMO_AMOUNT = -100;
	
	// In-Editor variables.
	public Transform weaponAnchor;
	public GameObject LaserPrefab;
	public GameObject FakeBulletPrefab;
	
	// Private variables.
	private GameObject currentWeapon = null;
	/// <summary>
	/// Always set together with currentWeapon in EquipWeapon, so the ammo getters read the matching
	/// component.
	/// </summary>
	private WeaponType currentWeaponType;
	private WeaponsFactory factory;
	private int bombShotsAvailable = 0;
	
	// Private pre-defined constants.
	private Vector3 anchorOffset = new Vector3(0.15f, 0.4f, 0.4f);
	
	
	// Utility enums.
	public enum WeaponType
	{
		Default = 0,
		Powered = 1,
		Laser = 2,
		Bomb = 3,
		/// <summary>
		/// Count must stay last and equal the number of real types, since the factory loops up to
		/// it.
		/// </summary>
		Count = 4
	}
	
	
	// Getters that are used regularly.
	public Vector3 WeaponShootPoint {
		get {
			// Uses the same offset that BindAndEnableCurrentWeapon gives the held weapon, so shots
			// start where the weapon sits.
			return weaponAnchor.TransformPoint(anchorOffset);
		}
	}
	public GameObject CurrentWeaponObject {
		get {
			return currentWeapon;
		}
	}
	public WeaponType CurrentWeaponType {
		get {
			return currentWeaponType;
		}
	}
	/// <summary>
	/// Asks the equipped weapon's component on every read, so the value is never stale.
	/// </summary>
	public float CurrentWeaponAmmo {
		get {
			return GetCurrentAmmo();
		}
	}
	public float CurrentWeaponMaxAmmo {
		get {
			return GetMaxAmmo();
		}
	}
	
	
	/// <summary>
	/// Runs before any Start, so a weapon is already equipped when other scripts first read these
	/// getters.
	/// </summary>
	private void Awake()
	{
		// Start with the factory instance.
		factory = new WeaponsFactory();
		
		// The default weapon is equipped by default.
		EquipWeapon(WeaponType.Default);
	}
	
	
	// Start using the given weapon.
	private void EquipWeapon(WeaponType type)
	{
		// If the character is using a weapon already, remove it.
		DetachEquippedWeapon();
		
		// Change the reference to the current weapon and the weapons manager attach it.
		currentWeapon = factory.GetWeapon(type);
		// Set before binding, so receivers of OnWeaponEquipped already see the new type.
		currentWeaponType = type;
		
		// Bind and enable the new weapon.
		BindAndEnableCurrentWeapon();
		
		// Make sure the correct raycast aim method is equipped.
		SetAimSystem(type);
	}
	
	
	// Stop the use of the given weapon and make it invisible.
	private void DetachEquippedWeapon()
	{
		// On the first equip in Awake nothing is held yet.
		if (currentWeapon == null) {
			return;
		}
		
		// Unbind and disable
		UnbindAndDisableCurrentWeapon();
	}
	
	
	private void BindAndEnableCurrentWeapon()
	{
		currentWeapon.transform.parent = weaponAnchor;
		currentWeapon.transform.localPosition = anchorOffset;
		// Activates the object before the broadcast, because BroadcastMessage skips inactive
		// objects.
		currentWeapon.active = true;
		
		currentWeapon.BroadcastMessage("OnWeaponEquipped", SendMessageOptions.DontRequireReceiver);
	}
	
	
	// Make sure the current weapon is the correct one to be aimed by the camera.
	// The laser takes the third spot in the weapons enum and any other should all use the
	// default single raycast system.
	private void SetAimSystem(WeaponType type)
	{
		switch (type) {
		// Default uses a single raycast so player will be able to choose
		// his own destination.
		case WeaponType.Default:
		case WeaponType.Powered:
		case WeaponType.Bomb:
		default:
			gameObject.BroadcastMessage("SwitchToSingleRaycastAim");
			break;
		
		// The laser takes the third weapon spot in the enum and uses
		// a double raycast.
		case WeaponType.Laser:
			// Only the laser uses the double raycast; any type that is not handled here gets
			// single raycast aiming.
			gameObject.BroadcastMessage("SwitchToDoubleRaycastAim");
			break;
		}
	}
	
	
	private void UnbindAndDisableCurrentWeapon()
	{
		// Sent before deactivating, while the weapon still receives messages.
		currentWeapon.BroadcastMessage("OnWeaponUnequipped", SendMessageOptions.DontRequireReceiver);
		
		currentWeapon.transform.parent = null;
		currentWeapon.transform.position = new Vector3(0.0f, 0.0f, -100.0f);
		// For the bomb this also turns it off after it has been held, even though it started
		// active.
		currentWeapon.active = false;
	}
	
	
	// Get the current weapon's ammo from the relevant component.
	private float GetCurrentAmmo()
	{
		switch (currentWeaponType) {
		case WeaponType.Default:
		case WeaponType.Powered:
		case WeaponType.Bomb:
		default:
			DiscreetWeapon discreetWeapon = currentWeapon.GetComponent<DiscreetWeapon>();
			Asserts.Assert(discreetWeapon != null,
			               "WeaponsManager.GetCurrentAmmo() - Could not find DiscreetWeapon component on weapon of type: " + currentWeaponType.ToString());
			return discreetWeapon.Ammo;
		
		case WeaponType.Laser:
			ContinuousWeapon continuousWeapon = currentWeapon.GetComponent<ContinuousWeapon>();
			Asserts.Assert(continuousWeapon != null,
			               "WeaponsManager.GetCurrentAmmo() - Could not find ContinuousWeapon component on weapon of type: " + currentWeaponType.ToString());
			return continuousWeapon.Ammo;
		}
	}
	
	
	// Get the current weapon's max ammo from the relevant component.
	private float GetMaxAmmo()
	{
		switch (currentWeaponType) {
		case WeaponType.Default:
		case WeaponType.Powered:
		case WeaponType.Bomb:
		default:
			DiscreetWeapon discreetWeapon = currentWeapon.GetComponent<DiscreetWeapon>();
			Asserts.Assert(discreetWeapon != null,
			               "WeaponsManager.GetMaxAmmo() - Could not find DiscreetWeapon component on weapon of type: " + currentWeaponType.ToString());
			return discreetWeapon.MaxAmmo;
		
		case WeaponType.Laser:
			ContinuousWeapon continuousWeapon = currentWeapon.GetComponent<ContinuousWeapon>();
			Asserts.Assert(continuousWeapon != null,
			               "WeaponsManager.GetMaxAmmo() - Could not find ContinuousWeapon component on weapon of type: " + currentWeaponType.ToString());
			return continuousWeapon.MaxAmmo;
		}
	}
	
	
	/// <summary>
	/// Message receiver; type must be below Count, or the factory assert fails.
	/// </summary>
	private void OnWeaponChanged(WeaponType type)
	{
		EquipWeapon(type);
	}
	
	
	// A bomb has been collected. Activate the single use bomb.
	private void OnBombCollected()
	{
		// Sets the count instead of adding to it, so collecting several bombs still gives a single
		// shot.
		bombShotsAvailable = 1;
	}
	
	
	// The bomb input button has been pressed. Do the same movements as if the user had shot
	// the active weapon BUT never change the weapon.
	private void OnBombInputDown()
	{
		if (bombShotsAvailable > 0) {
			// The bomb object is asked to fire directly, so the held weapon and aiming mode stay
			// the same.
			bombShotsAvailable--;
			
			// Send the TriggerBombShot() to the bomb instance object, which will instantiate itself.
			GameObject bombWeapon = factory.GetWeapon(WeaponType.Bomb);
			bombWeapon.SendMessage("TriggerBombShot");
			
			// Announced only once the last shot is used.
			if (bombShotsAvailable == 0)
			{
				LevelRoot.Instance.BroadcastMessage("OnBombDropped");
			}
		}
	}
}
