using UnityEngine;

/// <summary>
/// Reads the player's controls while gameplay runs and nothing is paused: mouse button 0 fires
/// while held, space drops a bomb, the left and right arrow keys turn; the interface's crosshair
/// shows whether the aim is on an enemy.
/// </summary>
public class PlayerInputs : MonoBehaviour
{
	private const int MOUSE_LEFT = 0;

	protected bool isShooting = false;
	// Set on return from a pause, so the press that closed a popup does not fire.
	protected bool waitForRelease = false;

	protected ZG_GameManager gameManager;
	protected ZG_Interface interfaces;
	protected PlayerKinematics kinematics;
	protected MouseAim mouseAim;

	public bool IsShooting
	{
		get { return isShooting && !TimeManager.Instance.MasterSource.IsPaused; }
	}

	void Start()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		mouseAim = gameObject.GetComponent<MouseAim>();
	}

	/// <summary>
	/// Gameplay runs from its start until the level is over or the player dies; a popup or the
	/// master time's pause stops the controls.
	/// </summary>
	protected bool CanPlay()
	{
		return gameManager.GameState == ZG_GameManager.GameStates.Running
			&& gameManager.GameOverType == ZG_GameManager.GameOverTypes.None
			&& !kinematics.PlayerIsDead
			&& !TimeManager.Instance.MasterSource.IsPaused
			&& !interfaces.interfaceIsPaused;
	}

	void Update()
	{
		if (waitForRelease && !Input.GetMouseButton(MOUSE_LEFT))
		{
			waitForRelease = false;
		}

		if (!CanPlay())
		{
			if (isShooting)
			{
				ShootEnd();
			}
			return;
		}

		// The crosshair is red while the aim is on an enemy.
		interfaces.SendMessage("CrosshairOnEnemy", mouseAim.GetLastAim().IsAimingAtEnemy());

		if (!isShooting && !waitForRelease && Input.GetMouseButtonDown(MOUSE_LEFT))
		{
			ShootStart();
		}
		else if (isShooting && !Input.GetMouseButton(MOUSE_LEFT))
		{
			ShootEnd();
		}

		if (Input.GetKeyDown("space"))
		{
			gameObject.SendMessage("OnBombInputDown");
		}

		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			kinematics.Turn(true);
		}

		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			kinematics.Turn(false);
		}
	}

	protected void ShootStart()
	{
		isShooting = true;
		LevelRoot.Instance.BroadcastMessage("OnShootStart", SendMessageOptions.DontRequireReceiver);
		gameManager.Achievements.SendMessage("OnPlayerIsShooting");
	}

	protected void ShootEnd()
	{
		isShooting = false;
		LevelRoot.Instance.BroadcastMessage("OnShootEnd", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Sent by the interface when its last popup closes: fire stops, and a button still held waits
	/// for its release.
	/// </summary>
	private void ReturnFromPause()
	{
		waitForRelease = true;
		if (isShooting)
		{
			ShootEnd();
		}
	}
}
