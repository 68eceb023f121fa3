using UnityEngine;

/// <summary>
/// Moves the player along the track, which runs along +Z with its centre line at X = 0: forward at
/// LinearVelocity once the start animation sends OnAccelerationStarted, and sideways by a step per
/// turn. Takes the hits of enemy bullets and obstacles (objects with a PassingByBehaviour), finishes
/// the level at the teleport and ends it when health runs out.
/// </summary>
public class PlayerKinematics : MonoBehaviour
{
	public enum CollisionTypes
	{
		obstacleFront,
		obstacleLeft,
		obstacleRight,
		shot
	}

	public enum ShotDirections
	{
		center,
		left,
		right
	}

	public float maxLinearVelocity = 20.0f;
	public float acceleration = 10.0f;
	// Each turn moves the target offset from the centre line by turnStep, up to maxTrasversal.
	public float turnStep = 2.0f;
	public float maxTrasversal = 4.0f;
	public float trasversalSpeed = 10.0f;
	public float shotDamage = 10.0f;
	public float obstacleDamage = 20.0f;
	// A hit this far or less from the player's X counts as central.
	public float sideThreshold = 0.5f;

	// After death the screen fades out at deadFadeTime and the game leaves for the offgame pages at
	// deadEndTime, as the finished level's camera does.
	protected float deadFadeTime = 2.0f;
	protected float deadEndTime = 4.0f;

	protected float linearVelocity = 0.0f;
	protected bool accelerating = false;
	protected float targetTrasversal;
	protected bool turnLeft;

	protected CollisionTypes lastCollisionType = CollisionTypes.shot;
	protected ShotDirections shotDirection = ShotDirections.center;

	protected bool playerIsDead = false;
	protected float deadTime = -1.0f;
	protected bool fadeStarted = false;
	protected bool levelEnded = false;

	public float LinearVelocity
	{
		get { return linearVelocity; }
	}

	// Direction of the latest turn; the turn animation reads it.
	public bool TurnLeft
	{
		get { return turnLeft; }
	}

	public CollisionTypes LastCollisionType
	{
		get { return lastCollisionType; }
	}

	public ShotDirections ShotDirection
	{
		get { return shotDirection; }
	}

	public bool PlayerIsDead
	{
		get { return playerIsDead; }
	}

	/// <summary>
	/// The player's offset from the track's centre line, where enemies aim a burst.
	/// </summary>
	public float GetTrasversalForEnemies()
	{
		return transform.position.x;
	}

	/// <summary>
	/// The point the enemies shoot at: the player's position at the given offset from the centre
	/// line.
	/// </summary>
	public Vector3 GetShootTargetForEnemies(float trasversal)
	{
		return new Vector3(trasversal, transform.position.y, transform.position.z);
	}

	/// <summary>
	/// Steps the player's target offset one turnStep to the left or right and tells the player's
	/// components (animations, boosters) with OnTurn. Before the start animation sends
	/// OnAccelerationStarted there is no turn: it would cut that animation short.
	/// </summary>
	public void Turn(bool left)
	{
		if (!accelerating)
			return;

		turnLeft = left;

		float step = left ? -turnStep : turnStep;
		targetTrasversal = Mathf.Clamp(targetTrasversal + step, -maxTrasversal, maxTrasversal);

		gameObject.SendMessage("OnTurn", turnLeft);
	}

	void Start()
	{
		targetTrasversal = transform.position.x;
	}

	void Update()
	{
		if (playerIsDead)
		{
			UpdateDeadEnd();
			return;
		}

		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

		if (accelerating)
		{
			linearVelocity = Mathf.MoveTowards(linearVelocity, maxLinearVelocity, acceleration * deltaTime);
		}

		Vector3 position = transform.position;
		position.x = Mathf.MoveTowards(position.x, targetTrasversal, trasversalSpeed * deltaTime);
		position.z += linearVelocity * deltaTime;
		transform.position = position;
	}

	/// <summary>
	/// The dead player's level ends as a finished one does: fade out, then back to the offgame
	/// pages, where the game-over type opens the retry page.
	/// </summary>
	protected void UpdateDeadEnd()
	{
		float elapsed = TimeManager.Instance.MasterSource.TotalTime - deadTime;

		if (elapsed > deadFadeTime && !fadeStarted)
		{
			fadeStarted = true;
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.8f, null));
		}

		if (elapsed > deadEndTime && !levelEnded)
		{
			levelEnded = true;
			LevelRoot.Instance.BroadcastMessage("GoToOffgame");
		}
	}

	/// <summary>
	/// Hits still land after death, but the hit animation is left out so the dead one stays.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		float sideOffset = other.transform.position.x - transform.position.x;

		if (other.tag == "EnemyBullet")
		{
			lastCollisionType = CollisionTypes.shot;
			if (sideOffset < -sideThreshold)
				shotDirection = ShotDirections.left;
			else if (sideOffset > sideThreshold)
				shotDirection = ShotDirections.right;
			else
				shotDirection = ShotDirections.center;

			// The bullet is used up; its collider is enabled again when it is fired next.
			other.enabled = false;
			other.SendMessage("OnPlayerHit");

			// OnHit goes first, so a hit that empties health leaves the player in the dead state.
			if (!playerIsDead)
				gameObject.SendMessage("OnHit");
			LevelRoot.Instance.BroadcastMessage("OnNotifyHitHealthBar", shotDamage);
		}
		else if (other.GetComponent<PassingByBehaviour>() != null)
		{
			if (sideOffset < -sideThreshold)
				lastCollisionType = CollisionTypes.obstacleLeft;
			else if (sideOffset > sideThreshold)
				lastCollisionType = CollisionTypes.obstacleRight;
			else
				lastCollisionType = CollisionTypes.obstacleFront;

			if (!playerIsDead)
				gameObject.SendMessage("OnHit");
			GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnPlayerCollided");
			LevelRoot.Instance.BroadcastMessage("OnNotifyHitHealthBar", obstacleDamage);
		}
	}

	private void OnAccelerationStarted()
	{
		accelerating = true;
	}

	/// <summary>
	/// Sent by the interface when the player reaches the teleport; the level is finished.
	/// </summary>
	private void OnReachedTeleport()
	{
		LevelRoot.Instance.BroadcastMessage("OnFinished");
	}

	/// <summary>
	/// Health repeats OnEmptyHealth on each further hit at zero; only the first one kills.
	/// </summary>
	private void OnEmptyHealth()
	{
		if (playerIsDead)
			return;

		playerIsDead = true;
		accelerating = false;
		linearVelocity = 0.0f;
		deadTime = TimeManager.Instance.MasterSource.TotalTime;

		LevelRoot.Instance.BroadcastMessage("OnDead");
	}
}
