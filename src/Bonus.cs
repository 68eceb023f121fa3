using UnityEngine;

/// <summary>
/// A pickup on the track. The player's touch takes it once: it is marked taken, hidden, and
/// OnBonusHit is broadcast from the level root with its type.
/// </summary>
public class Bonus : MonoBehaviour
{
	public enum BonusTypes
	{
		money,
		energy,
		machineGun,
		laser,
		bomb,
		// The score bonus under the name the achievements use; the same value as money.
		BONUS = money
	}

	public BonusTypes bonusType;

	// Read by the achievements to tell a missed bonus from a taken one.
	public bool playerTookMe = false;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Player" || playerTookMe)
			return;

		playerTookMe = true;
		gameObject.active = false;

		LevelRoot.Instance.BroadcastMessage("OnBonusHit", bonusType);
	}
}
