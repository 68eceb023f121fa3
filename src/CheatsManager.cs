/*
 * Maps debug key presses to game-wide effects: time scaling, moving the player or the level end,
 * camera shakes, bonuses and weapon changes broadcast through LevelRoot, and reward or achievement
 * messages sent to tagged objects. The player reference that several keys need is looked up when
 * OnStartGameplay arrives. Input.GetKeyDown is true only on the frame a key goes down, so each key
 * acts once per press whenever HandleCheats runs.
 */
using UnityEngine;
using DALTETEC.Core;
#pragma warning disable 0108

public class CheatsManager : MonoBehaviour
{
	/// <summary>
	/// Holds the fixed step saved before a slow-down or speed-up, so that key 2 can restore it.
	/// </summary>
	protected float prevFixedDeltaTime;

	protected GameObject player;

	void OnLevelStarted_Managers ()
	{
	
	}

	void HandleCheats ()
	{
		// The physics step scales with the time multiplier: with a 0.02 fixed step, key 1 gives
		// 0.001, key 3 gives 0.07, and key 2 puts back the saved 0.02.
		if (Input.GetKeyDown ("1")) {
			TimeManager.Instance.MasterSource.TimeMultiplier = 0.05f;
			prevFixedDeltaTime = Time.fixedDeltaTime;
			Time.fixedDeltaTime *= 0.05f;
		}

		if (Input.GetKeyDown ("2")) {
			TimeManager.Instance.MasterSource.TimeMultiplier = 1.0f;
			Time.fixedDeltaTime = prevFixedDeltaTime;
		}

		if (Input.GetKeyDown ("3")) {
			TimeManager.Instance.MasterSource.TimeMultiplier = 3.5f;
			prevFixedDeltaTime = Time.fixedDeltaTime;
			Time.fixedDeltaTime *= 3.50f;
		}

		if (Input.GetKeyDown ("4")) {
			// Places the level end's parent 65 units ahead of the player on z, with x set to 0.
			Vector3 position = player.transform.position + new Vector3 (0, 0, 65);
			position.x = 0.0f;
			GameObject.FindGameObjectWithTag ("LevelEnd").transform.parent.position = position;
		}

		if (Input.GetKeyDown ("5")) {
			// Keeps the player's x and y and moves it only on z, to the z of the object named
			// "Start".
			player.transform.position = new Vector3 (player.transform.position.x, player.transform.position.y, GameObject.Find ("Start").transform.position.z);
		}

		if (Input.GetKeyDown ("6")) {

			FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData (300, 0.018f, 0);

			GameObject.FindGameObjectWithTag ("MainCamera").SendMessage ("StartShakeCamera", shakeData);
		}

		if (Input.GetKeyDown ("7")) {

			FollowCharacter.ShakeData shakeData = new FollowCharacter.ShakeData (0.46f, 0.069f, 0);
			
			GameObject.FindGameObjectWithTag ("MainCamera").SendMessage ("StartShakeCamera", shakeData);
		}

		if (Input.GetKeyDown ("0")) {
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("GoToRewardCheat");
		}

		if (Input.GetKeyDown (KeyCode.O)) {
			GameObject.FindGameObjectWithTag ("Player").transform.position = new Vector3 (39.2482f, 13.96253f, 315.6993f);
		}

		if (Input.GetKeyDown (KeyCode.T)) {
			GameObject.FindGameObjectWithTag ("GameManagers").GetComponent<ZG_GameManager> ().SendMessage ("CheatGamplayBigTime");
		}

		if (Input.GetKeyDown (KeyCode.Y)) {
			GameObject.FindGameObjectWithTag ("GameManagers").GetComponent<ZG_GameManager> ().SendMessage ("CheatGamplayLittleTime");
		}

		if (Input.GetKeyDown (KeyCode.M)) {
			GameObject.FindGameObjectWithTag ("IngameSounds").SendMessage ("CheatMusicVolumeOff");
		}

		// The weapon and bonus keys act only once FindPlayer has found a player.
		if (player != null) {
			if (Input.GetKeyDown (KeyCode.H)) {
				LevelRoot.Instance.BroadcastMessage ("OnWeaponChanged", WeaponsManager.WeaponType.Default);
			}
			
			if (Input.GetKeyDown (KeyCode.J)) {
				LevelRoot.Instance.BroadcastMessage ("OnBonusHit", Bonus.BonusTypes.machineGun);
			}
			
			if (Input.GetKeyDown (KeyCode.K)) {
				LevelRoot.Instance.BroadcastMessage ("OnBonusHit", Bonus.BonusTypes.laser);
			}
			
			if (Input.GetKeyDown (KeyCode.L)) {
				LevelRoot.Instance.BroadcastMessage ("OnBonusHit", Bonus.BonusTypes.bomb);
			}
		}

		if (Input.GetKeyDown (KeyCode.Keypad7)) {
			// Keypad 7, 8 and 9 send the reward cheat with the argument 1, 2 or 3, while key 0
			// sends it with no argument.
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("GoToRewardCheat", 1);
		}

		if (Input.GetKeyDown (KeyCode.Keypad8)) {
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("GoToRewardCheat", 2);
		}

		if (Input.GetKeyDown (KeyCode.Keypad9)) {
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("GoToRewardCheat", 3);
		}

		if (Input.GetKeyDown (KeyCode.Keypad0)) {
			LevelRoot.Instance.BroadcastMessage ("OnBonusHit", Bonus.BonusTypes.energy);
		}

		if (Input.GetKeyDown (KeyCode.Keypad1)) {
			// Broadcasts a health bar hit of 15 to every receiver under LevelRoot.
			LevelRoot.Instance.BroadcastMessage ("OnNotifyHitHealthBar", 15.0f );
		}
		if (Input.GetKeyDown (KeyCode.Keypad2)) {
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("AchievementFailed", false);
		}
		if (Input.GetKeyDown (KeyCode.Keypad3)) {
			GameObject.FindGameObjectWithTag ("Interface").SendMessage ("AchievementCompleted", ZG_Achievements.AchievementType.ALL_DRONES);
		}
	}

	void Update ()
	{
	}

	void OnStartGameplay ()
	{
		FindPlayer ();
	}

	void FindPlayer ()
	{
		// Asserts.Assert checks that an object tagged Player was found.
		player = GameObject.FindGameObjectWithTag ("Player");
		Asserts.Assert (player != null, "CheatsManager - could not find GameObject with tag \"Player\".");
	}
}
