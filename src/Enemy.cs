/*
 * Moves one enemy through its life and reports its death. Setup places it at a spawn point, aims
 * it at the first waypoint and sets its energy by class. Update flies it in, brakes it to a stop
 * near that waypoint, then switches to a phase that tracks the player's speed: most classes drift
 * along +Z, while kamikazes pause and then rush along -Z. When lifeTime runs out in that phase it
 * slides sideways. Shooting is started and stopped by broadcasting to child components, and hits
 * arrive as OnNotifyHit messages. At zero energy it notifies the game, sound, effects and camera,
 * then reports to EnemyManager through OnRemove, which also runs once the enemy is behind the
 * player.
 */
using UnityEngine;

public class Enemy : MonoBehaviour 
{
	#region Private Vars
	/// <summary>
	/// Used as the starting speed v0 in the braking formula in Update. Setup replaces it with the
	/// entrance speed, or with zero for turrets.
	/// </summary>
	protected float baseSpeed = 16.0f;
	protected float speed;
    protected float energy;
	protected float lifeTime;
	protected float maxSpeed;
	/// <summary>
	/// Start of the braking phase; -1 means braking is not running, and Update only tests for
	/// values above zero.
	/// </summary>
	protected float startDecelerationTime;
	/// <summary>
	/// Start of the phase after arrival; -1 means the enemy has not reached its waypoint yet.
	/// </summary>
	protected float backWardStartTime;
	/// <summary>
	/// Braking rate, negative once StartDeceleration runs; the phase after arrival uses a local
	/// variable of the same name instead.
	/// </summary>
	protected float acc = 1.0f;
	protected float backWardSpeedFactor;
	
	/// <summary>
	/// How long a kamikaze waits at its waypoint (0.4 s); zero for the other classes. The counter
	/// below counts down from it.
	/// </summary>
	protected float stayOnWayPointTime;
	protected float stayOnWaypointTimeCounter;

	protected Vector3 targetPos;
	protected Vector3 moveDirection;
	
	protected GameObject playerRef;
	protected EnemyManager.EnemyClasses enemyClass;
	protected EnemyManager enemyManager;
	protected PlayerKinematics kinematics;
	protected ZG_SoundsManager soundsManager;
	protected ZG_GameManager gameManager;
    protected Camera cameraRef;
 	
	protected bool startedToDisengage = false; 
	protected bool changingLookAt = false;
	protected Vector3 lookAtTarget;

    protected Transform spawnPoint;
    protected Transform[] waypoints;

	protected Animation animComp;
	protected bool imAlive;
	
	protected bool decelerated = false;
	
	protected bool shootActive;
	protected float startShootingTime;
	protected float startShootingDelay;

    /// <summary>
    /// A negative value turns the kamikaze beep loop in Update off; Setup arms it only for the
    /// kamikaze class.
    /// </summary>
    protected float kamikazeSoundTimer = -1;
    protected float kamikazeBaseSoundTime = 0.45f;
    protected float kamikazeSoundTimeDecrease = 0.025f;
    protected float kamikazeIterationCount = 0.0f;
    /// <summary>
    /// The source returned by PlayKamikazePass, kept so OnEnemyDead can stop the pass sound.
    /// </summary>
    protected AudioSource kamikazeSource = null;
   	#endregion
	
	#region Public Vars
	public bool ImAlive
	{
		get{return imAlive;}
		set{imAlive = value;}
	}
	
	public EnemyManager.EnemyClasses MyEnemyClass
	{
		get{return enemyClass;}
	}
	
	public Transform rotatingPart;
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Resets every per-spawn value, so the same object can be set up again. It must run before
	/// Update, because targetPos and moveDirection come from here. waypoints needs at least one
	/// entry, since index 0 is read.
	/// </summary>
	public void Setup( 	EnemyManager.EnemyClasses _enemyClass, Transform _spawnPoint, Transform[] _waypoints, 
                        float _entranceSpeed, float _lifeTime, float _startShootingDelay, GameObject parentObj )
	{
        spawnPoint = _spawnPoint;
        waypoints = _waypoints;
		enemyClass = _enemyClass;
        baseSpeed = _entranceSpeed;
		lifeTime = _lifeTime;
		startShootingDelay = _startShootingDelay;
		decelerated = false;
		
		backWardSpeedFactor = 1.0f;
		
		startShootingTime = -1.0f;
		
		stayOnWayPointTime = 0.0f;
		
		switch(enemyClass)
		{
			case EnemyManager.EnemyClasses.small:
				energy = 25.0f;
				break;
			case EnemyManager.EnemyClasses.medium:
				energy = 30.0f;
				break;
			case EnemyManager.EnemyClasses.big:
				energy = 35.0f;
				break;
            case EnemyManager.EnemyClasses.kamikaze:
                kamikazeSoundTimer = kamikazeBaseSoundTime;
                kamikazeIterationCount = 1.0f;
                stayOnWayPointTime = 0.4f;
                energy = 25.0f;
				break;
            case EnemyManager.EnemyClasses.turret:
                energy = 35.0f;
                baseSpeed = 0.0f;
                // The arrival handler skips turrets, so a turret's first shot is scheduled here
                // instead.
                startShootingTime = TimeManager.Instance.MasterSource.TotalTime + _startShootingDelay;
                break;
		}
		
		stayOnWaypointTimeCounter = stayOnWayPointTime;
		
        transform.rotation = spawnPoint.rotation;
        transform.position = spawnPoint.position;
        targetPos = waypoints[0].position;
        // The direction from spawn point to first waypoint is used during the entrance and the
        // braking.
        moveDirection = (targetPos - spawnPoint.position).normalized;
        startDecelerationTime = -1.0f;
        backWardStartTime = -1.0f;
        speed = baseSpeed;
        acc = 1.0f;
        
        if( parentObj != null )
        {
        	transform.parent = parentObj.transform;
        }
        
        startedToDisengage = false;
        changingLookAt = false;

        // Replaces the spawn rotation set above, so the body faces world -Z.
        transform.LookAt(transform.position - Vector3.forward, Vector3.up);
        gameObject.BroadcastMessage("DisableBeams",SendMessageOptions.DontRequireReceiver);
    }
    
	/// <summary>
	/// Turns only rotatingPart toward lookAtTarget, covering deltaTime*10 of the remaining angle
	/// each frame (0.1 of it at 100 fps). It does nothing when rotatingPart is unassigned.
	/// </summary>
	protected void SmoothLookAt()
	{		
		float rotationSpeed = 10.0f;
		if(null == rotatingPart)
			return;
		
		Vector3 relativePos = lookAtTarget - transform.position;

		Quaternion rotation = Quaternion.LookRotation(relativePos);

		rotatingPart.rotation = Quaternion.Slerp(rotatingPart.rotation,rotation,TimeManager.Instance.MasterSource.DeltaTime * rotationSpeed);
	}
	
	protected void StartDeceleration(float dist)
	{
		// From v² = 2·a·d, this is the constant rate that brings speed to zero over dist. For
		// example, speed 16 over 7 units gives acc = 256/14 ≈ -18.3, so the enemy stops in about
		// 0.87 s.
		acc = (speed * speed) / (2.0f * dist) * -1;
		startDecelerationTime = TimeManager.Instance.MasterSource.TotalTime;
		decelerated = true;
	}
	
	/// <summary>
	/// Runs once braking reaches zero. Non-turrets start the phase after arrival here, and classes
	/// other than kamikaze and turret schedule their first shot startShootingDelay seconds later.
	/// </summary>
	protected void OnNotifyArrivedAtWaypoint()
	{
		animComp.Play();
		// Setting this makes a later StopShooting broadcast its stop, even if no start was sent
		// yet.
		shootActive = true;
			
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		if(enemyClass != EnemyManager.EnemyClasses.turret)
    	{
			backWardStartTime = time;
			
			if(enemyClass != EnemyManager.EnemyClasses.kamikaze)
				startShootingTime = time + startShootingDelay;
			
		}
	}
	#endregion

    protected void StopShooting()
    {
        // The guard makes the stop message go out once per active period.
        if( shootActive )
        {
            shootActive = false;
            gameObject.BroadcastMessage("StopShooting", SendMessageOptions.DontRequireReceiver);
        }
    }

    #region Private Methods
    private void OnNotifyHit(float damage)
    {
        // Ignores hits once energy is used up, so OnEnemyDead runs only once. A small enemy (25)
        // hit for 10 goes 15, then 5, then -5 and dies on the third hit.
        if (energy <= 0) { return; }

        energy -= damage;
        if (energy <= 0)
        {
            OnEnemyDead();
        }
    }

    private void OnEnemyDead() 
    {
        // Passes the screen-space position, so this relies on Start having found the camera.
        gameManager.SendMessage("EnemyKilled", new EnemyDatas(enemyClass, cameraRef.WorldToScreenPoint(gameObject.transform.position)));
        soundsManager.SendMessage("PlayEffectSound", new ZG_SoundsManager.EffectData(gameObject.transform.position, ZG_SoundsManager.EffectType.explosion));
        EffectsManager.Instance.RequestEffect(transform, Vector3.zero, EffectsManager.EffectType.EnemyExplosion, false);
        FollowCharacter.ShakeData data = new FollowCharacter.ShakeData(0.3f, 0.3f, 0.0f);
        cameraRef.SendMessage("StartShakeCamera", data);

        if (enemyClass == EnemyManager.EnemyClasses.kamikaze && kamikazeSource != null)
        {
            kamikazeSource.Stop();
        }
        imAlive = false;
        StopShooting();
        OnRemove();
    }

    /// <summary>
    /// Clearing the timer stops Update from sending PlayEnemyKamikaze again.
    /// </summary>
    private void OnRemove()
    {
        if (enemyClass == EnemyManager.EnemyClasses.kamikaze)
        {
            kamikazeSoundTimer = -1;
            kamikazeSource = null;
        }
        enemyManager.SendMessage("OnNotifyEnemyDead", gameObject);
    }
	
	#region Messages
	/// <summary>
	/// Arrives from EnemyShootBehaviour's broadcast. changingLookAt is never cleared here, so the
	/// rotating part keeps tracking the last aim point.
	/// </summary>
	private void OnNewAimPoint(Vector3 aimPoint)
	{
		changingLookAt = true;
		lookAtTarget = aimPoint;
	}

    private void OnEmptyHealth()
    {
        StopShooting();
        // Also cancels a shot that is scheduled but not yet started.
        startShootingTime = -1.0f;
        shootActive = false;
    }
	#endregion
	
	#endregion
	
	#region Monobehaviour
	void Awake()
	{
		imAlive = false;
		
		// Needs objects tagged Player and EnemyManager, and an Animation in the children;
		// otherwise the calls below fail on null.
		playerRef = GameObject.FindGameObjectWithTag("Player");
		enemyManager = GameObject.FindGameObjectWithTag("EnemyManager").GetComponent<EnemyManager>();
		
		animComp = gameObject.GetComponentInChildren<Animation>();
		kinematics = playerRef.GetComponent<PlayerKinematics>();
		
		speed = baseSpeed;
		maxSpeed = baseSpeed;
		
		animComp.Stop();
	}
	
	// Use this for initialization
	void Start() 
	{
		animComp.Stop();
		soundsManager = GameObject.FindGameObjectWithTag("IngameSounds").GetComponent<ZG_SoundsManager>();
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
		cameraRef = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
	}
	
	// Update is called once per frame
	void Update() 
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float targetDistance = ( targetPos - transform.position ).magnitude;
        // Kamikaze beep: each gap is 0.45 - 0.025·n seconds, so 0.425, 0.4 and so on. At n = 18
        // the gap reaches 0, is clamped to 0.005, and n stops growing.
        if (kamikazeSoundTimer >= 0)
        {
            kamikazeSoundTimer -= deltaTime;
            if (kamikazeSoundTimer < 0)
            {
                gameObject.SendMessage("PlayEnemyKamikaze");
                kamikazeSoundTimer = kamikazeBaseSoundTime - kamikazeSoundTimeDecrease*kamikazeIterationCount;
                if (kamikazeSoundTimer < 0.005f)
                {
                    kamikazeSoundTimer = 0.005f;
                }
                else if(kamikazeIterationCount < 20.0f)
                {
                    kamikazeIterationCount += 1.0f;
                }
            }
            
        }
		
		// Resetting to -1 makes StartShooting broadcast once per scheduled time.
		if( enemyManager.EnemyCanShoot && startShootingTime > 0 && time > startShootingTime)
    	{
			startShootingTime = -1.0f;
			shootActive = true;
            gameObject.BroadcastMessage("StartShooting",SendMessageOptions.DontRequireReceiver);
    	}

        // Distance ahead of the player on Z. Under 20 the enemy stops firing, and under 0 it is
        // removed at the end of Update.
        float camDistance = transform.position.z - playerRef.transform.position.z;
        float camShootMinDist = 20;

        if( camDistance < camShootMinDist )
        {
            if( shootActive )
            {
                StopShooting();
            }
        }
		
		// Braking starts within 7 units of the target, and only once per Setup.
		if( targetDistance < 7.0f && startDecelerationTime < 0.0f && backWardStartTime < 0.0f && !decelerated )
		{
			StartDeceleration(targetDistance);
		}
		
	    if( startDecelerationTime > 0.0f )
	    {
			// Uses v = v0 + a·t with baseSpeed as v0. In the example above, speed falls to 0.1
			// after about 0.87 s, which counts as arrival.
			speed = baseSpeed + ( acc * (time-startDecelerationTime) );
			
			if( speed <= 0.1f )
			{
				OnNotifyArrivedAtWaypoint();
				speed = 0.0f;
				startDecelerationTime = -1.0f;
			}
	    }
		
		if( backWardStartTime > 0.0f )
		{
			// While a kamikaze waits, this early return also skips movement, look-at and the
			// behind-player removal.
			if( stayOnWaypointTimeCounter > 0.0f && enemyClass == EnemyManager.EnemyClasses.kamikaze )
			{
				UpdateStayOnWaypointTimer();
				SpeedUpAnimation();
				return;
			}
			
			float acc = 40.0f;
			
			if(enemyClass == EnemyManager.EnemyClasses.kamikaze)
			{
				backWardSpeedFactor = 40.0f;
				
				acc = 50.0f;
			}
			// The target speed follows the player's speed: factor 1 keeps pace along +Z, and
			// kamikazes use 40, clamped to 100, along -Z.
			float speedToReach = kinematics.LinearVelocity * backWardSpeedFactor;
            speed = Mathf.MoveTowards(speed, speedToReach, acc * deltaTime);
			
			if(enemyClass == EnemyManager.EnemyClasses.kamikaze)
				speed = Mathf.Clamp(speed,0.0f,100.0f);
			
			if(enemyClass == EnemyManager.EnemyClasses.kamikaze)
				moveDirection = -Vector3.forward;
			else
				moveDirection = Vector3.forward;
			
			// Runs only when lifeTime is positive. Each frame after expiry, speed is reset to 70%
			// of the target and the enemy slides away from x = 0.
			if(time - backWardStartTime > lifeTime && backWardStartTime > 0.0f && lifeTime > 0.0f)
			{
				speed = speedToReach * 0.7f;
				
				if(transform.position.x > 0.0f)
					moveDirection = Vector3.right;
				else
					moveDirection = Vector3.left;

                StopShooting();
			}
		}
		
		speed = Mathf.Max(0.0f,speed);

        if( speed > 0.0f )
		    transform.position += moveDirection * speed * deltaTime;
		
		if(changingLookAt)
			SmoothLookAt ();

        if (camDistance < 0.0f)
        {
            OnRemove();
        }
	}
	#endregion
	
	private void UpdateStayOnWaypointTimer()
	{
		stayOnWaypointTimeCounter -= TimeManager.Instance.MasterSource.DeltaTime;
	}

    /// <summary>
    /// The payload sent with EnemyKilled.
    /// </summary>
    public class EnemyDatas
    {
        public EnemyManager.EnemyClasses enemyClass;
        public Vector3 enemyPosition;

        public EnemyDatas(EnemyManager.EnemyClasses enemyClass, Vector3 enemyPosition)
        {
            this.enemyClass = enemyClass;
            this.enemyPosition = enemyPosition;
        }
    }
	
	/// <summary>
	/// Animation speed rises linearly as the wait drains, e.g. 1 at 0.4 s left, 3 at 0.2 s and 5 at
	/// 0. It is called only for kamikazes, whose wait time is non-zero. The pass sound is started
	/// once.
	/// </summary>
	private void SpeedUpAnimation()
	{
		float multiplier = 4.0f;
		
		foreach (AnimationState state in animComp)
		{
			state.speed = 1.0f + ((stayOnWayPointTime - stayOnWaypointTimeCounter) / stayOnWayPointTime) * multiplier;			
		}
        if (kamikazeSource == null)
        {
            kamikazeSource = soundsManager.PlayKamikazePass();
        }
    }
}
