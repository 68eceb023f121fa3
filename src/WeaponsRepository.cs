/*
 * Holds two prefab references that are assigned in the Unity Inspector.
 */
using UnityEngine;

[AddComponentMenu("Zero Gravity/Weapons/WeaponsRepository")]
public class WeaponsRepository : MonoBehaviour
{
	public GameObject BombPrefab;
	public GameObject EnemyBullet;
}
