using UnityEngine;

/// <summary>
/// Lives on the bomb weapon. Each bomb shot drops a copy of the repository's bomb at the player;
/// its BombWave follows the player, grows and damages the enemies it touches.
/// </summary>
public class BombTrigger : MonoBehaviour
{
	public int bombDamage;

	private void TriggerBombShot()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		WeaponsRepository weaponsRepository = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<WeaponsRepository>();

		// The track runs along +Z, so the wave starts unrotated and moves forward from the player.
		GameObject bomb = Instantiate(weaponsRepository.BombPrefab, player.transform.position, Quaternion.identity) as GameObject;

		BombWave bombWave = bomb.AddComponent<BombWave>();
		bombWave.Player = player;
		bombWave.Damage = bombDamage;
	}
}
