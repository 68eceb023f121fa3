/*
 * Keeps the session state for a level: the game state and game-over type, score, the countdown
 * timer, shot accuracy for the powered weapon, and per-level counts of enemies and bonuses. Most
 * entry points are message handlers called by name through SendMessage or BroadcastMessage.
 * OnLevelStarted_Managers caches the player, cameras and track positions, and NewSession and
 * StartGameplay move the session toward Running. Update then runs the countdown and switches to
 * HappySad on death or timeout, then broadcasts OnTimeout. Update reads playerHealth once the
 * state leaves WaitStart, so level start must run first.
 */
using UnityEngine;

using DALTETEC.Core;
using DALTETECUtils.TimeManagementUtils;

public class ZG_GameManager : MonoBehaviour
{
	public enum GameStates
	{
		WaitStart = 0,
		Slideshow,
		Running,
		HappySad
	}

	public enum GameOverTypes
	{
		None = 0,
		Timeout,
		NoEnergy,
		Finished,
		DieVictory
	}

	public GameStates GameState
	{
		get{ return gameState; }
	}

	public float GameplayTime
	{
		get{ return gameplayTime; }
	}

	public GameOverTypes GameOverType
	{
		get{ return gameOverType; }
	}

	public ZG_Achievements Achievements
	{
		get { return achievements; }
	}

	public int Score
	{
		get{ return score; }
		set { score = value; }
	}

	public int Accuracy
	{
		get
		{
			if ( shotsInLevel == 0 )
				return 0;

			// Integer percentage, truncated: 7 hits out of 9 shots gives 77.
			return ( int )( ( ( float )shotHitsInLevel / shotsInLevel ) * 100.0f );
		}
	}

	public float StartGameplayTime
	{
		get{ return startGameplayTime; }
	}

	public int NumberOfEnemies
	{
		get { return numberOfEnemies; }
	}

	public int NumberOfTurrets
	{
		get { return numberOfTurrets; }
	}

	public int NumberOfKamikazes
	{
		get { return numberOfKamikazes; }
	}

	public int NumberOfBonuses
	{
		get { return numberOfBonuses; }
	}

	// PROPERTIES

	protected GameStates gameState;
	protected GameOverTypes gameOverType;

	protected int score;
	protected float gameplayTime;
	protected bool hurryUpPlayed;

	protected ZG_CameraManager cameraManager;
	protected ZG_Interface interfaces;
	protected ZG_CameraStates cameraStates;
	protected ZG_SoundsManager soundsManager;
	protected ZG_Achievements achievements;

	protected PlayerKinematics kinematics;
	protected HealthManager playerHealth;
	protected GameObject playerRef;
	protected WeaponsManager weaponsManager;

	/// <summary>
	/// Stays at -1 until StartGameplay records the master total time.
	/// </summary>
	protected float startGameplayTime = -1.0f;

	protected float startTrackPos;
	protected float endTrackPos;
	protected float trackLenght;

	protected int shotsInLevel;
	protected int shotHitsInLevel;

	protected int numberOfEnemies;
	protected int numberOfTurrets;
	protected int numberOfKamikazes;
	protected int numberOfBonuses;

	protected Bonus[] bonusList;
	protected bool bonusMessageSent;

	/// <summary>
	/// Makes Update send StartInterface once, on the first frame that canProcede allows.
	/// </summary>
	protected bool firstFrame = true;

	public bool canProcede;

	void EnemyKilled( Enemy.EnemyDatas eData )
	{
		// check achievements OnEnemyKilled
		achievements.SendMessage( "OnEnemyKilled", eData );

		// Points per enemy class; classes not listed here give no score, though achievements are
		// still notified.
		switch ( eData.enemyClass )
		{
			case EnemyManager.EnemyClasses.small:
				AddToScoreWithFlyer( 200, eData.enemyPosition );
				break;

			case EnemyManager.EnemyClasses.medium:
				AddToScoreWithFlyer( 300, eData.enemyPosition );
				break;

			case EnemyManager.EnemyClasses.big:
				AddToScoreWithFlyer( 400, eData.enemyPosition );
				break;

			case EnemyManager.EnemyClasses.kamikaze:
				AddToScoreWithFlyer( 350, eData.enemyPosition );
				break;

			case EnemyManager.EnemyClasses.turret:
				AddToScoreWithFlyer( 450, eData.enemyPosition );
				break;
		}
	}

	void OnBonusHit( Bonus.BonusTypes bonusType )
	{
		switch( bonusType )
		{
			case Bonus.BonusTypes.money:
				// Money bonuses show their flyer at a fixed point (350, 200), unlike kill flyers,
				// which appear at the enemy.
				AddToScore( 200 );

				interfaces.SendMessage( "CreateFlyier",
				                       new ZG_Interface.FlyiersOptions( ZG_Interface.FlyiersOptions.FlyierType.Score,
				                       								"200",
				                       								350,
				                       								200));
				break;

			case Bonus.BonusTypes.machineGun:
				LevelRoot.Instance.BroadcastMessage( "OnWeaponChanged", WeaponsManager.WeaponType.Powered );

				break;

			case Bonus.BonusTypes.laser:
				LevelRoot.Instance.BroadcastMessage( "OnWeaponChanged", WeaponsManager.WeaponType.Laser );
				break;

			case Bonus.BonusTypes.bomb:
				LevelRoot.Instance.BroadcastMessage("OnBombCollected", WeaponsManager.WeaponType.Bomb );
				break;

			case Bonus.BonusTypes.energy:
				// check achievements
				achievements.SendMessage( "OnPlayerHealthLow" );
				break;
		}
	}

	void AddToScore( int scoreToAdd )
	{
		score += scoreToAdd;

		interfaces.SendMessage( "UpdateScore", score );
	}

	void AddToScoreWithFlyer( int scoreToAdd, Vector3 flyerPos )
	{
		score += scoreToAdd;

		// The y value is flipped against Screen.height, so y 100 on a 768-pixel-high screen places
		// the flyer at 668; both coordinates are truncated to int.
		interfaces.SendMessage( "CreateFlyier",
		                       new ZG_Interface.FlyiersOptions( ZG_Interface.FlyiersOptions.FlyierType.ScoreFast,
		        												scoreToAdd.ToString(),
		        												(int)flyerPos.x,
		        												(int)( Screen.height - flyerPos.y ) ) );

		interfaces.SendMessage("UpdateScore", score);
	}

	void CheatGamplayLittleTime()
	{
		gameplayTime = 5;
	}

	void CheatGamplayBigTime()
	{
		gameplayTime = 600;
	}

	void OnShotHit()
	{
		// Only shots from the powered weapon count toward accuracy; hits and misses with other
		// weapons are ignored.
		if ( weaponsManager.CurrentWeaponType == WeaponsManager.WeaponType.Powered )
		{
			shotsInLevel++;
			shotHitsInLevel++;
		}
	}

	void OnShotMiss()
	{
		if ( weaponsManager.CurrentWeaponType == WeaponsManager.WeaponType.Powered )
		{
			shotsInLevel++;
		}
	}

	/// <summary>
	/// Only this method sets Running, which starts the countdown in Update.
	/// </summary>
	void StartGameplay()
	{
		gameState = GameStates.Running;

		startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;

		interfaces.SendMessage("HideShowIngame", true);
		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Starting countdown in seconds per level scene name; any other scene gets 200.
	/// </summary>
	void InitializeSession()
	{
		switch ( Application.loadedLevelName )
		{
			case "level_1":
				gameplayTime = 120;
				break;

			case "level_2":
				gameplayTime = 120;
				break;
			case "level_3":
				gameplayTime = 120;
				break;
			case "level_4":
				gameplayTime = 120;
				break;
			case "level_5":
				gameplayTime = 100;
				break;
			case "level_6":
				gameplayTime = 120;
				break;
			case "level_7":
				gameplayTime = 120;
				break;
			case "level_8":
				gameplayTime = 125;
				break;
			case "level_9":
				gameplayTime = 120;
				break;
			case "level_10":
				gameplayTime = 110;
				break;

			default:
				gameplayTime = 200;
				break;
		}

		hurryUpPlayed = false;

		LevelRoot.Instance.BroadcastMessage( "OnInitSession", SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Order matters: the timer is set and OnInitSession is broadcast before the slideshow starts,
	/// and any earlier game-over type is cleared.
	/// </summary>
	void NewSession()
	{
		InitializeSession();

		LevelRoot.Instance.BroadcastMessage("OnSlideShow");

		gameOverType = GameOverTypes.None;

		cameraManager.SendMessage("OnStartSlideShow");
	}

	/// <summary>
	/// Returning to WaitStart makes Update stop the countdown and game-over checks.
	/// </summary>
	void OnReset()
	{
		numberOfKamikazes = 0;
		numberOfEnemies = 0;
		numberOfBonuses = 0;
		numberOfTurrets = 0;

		bonusMessageSent = false;

		gameState = GameStates.WaitStart;

		SoundsManager.Instance.SendMessage("StopMusicSource");
		LevelRoot.Instance.BroadcastMessage("OnSlideShow");
	}

	void OnRespawn()
	{
		// Each respawn costs 5 seconds; with 5 or fewer left, the timer is set to 0 and the game
		// ends by timeout. For example, 4.2 seconds becomes 0 rather than -0.8.
		if ( gameplayTime > 5 )
		{
			gameplayTime -= 5;
			interfaces.SendMessage("CreateFlyier",
			                       new ZG_Interface.FlyiersOptions( ZG_Interface.FlyiersOptions.FlyierType.Malus,
			                                                       "-5''",
			                                                       350,
			                                                       200));
		}
		else
		{
			gameplayTime = 0;
			gameOverType = GameOverTypes.Timeout;
		}
	}

	/// <summary>
	/// WaitStart makes Update return early, which freezes the timer and game-over checks.
	/// </summary>
	void Freeze()
	{
		gameState = GameStates.WaitStart;
	}

	void OnFinished()
	{
		gameOverType = GameOverTypes.Finished;
	}

	/// <summary>
	/// Counts spawners under the level root, including inactive ones; for turret and kamikaze
	/// classes only those are counted, and every other class, such as small, returns all spawners.
	/// </summary>
	int GetNumberOfEnemies( EnemyManager.EnemyClasses enemyClass )
	{
		EnemySpawner[] enemies = LevelRoot.Instance.gameObject.GetComponentsInChildren<EnemySpawner>(true);

		int count = 0;

		switch (enemyClass)
		{
			case EnemyManager.EnemyClasses.turret:
				foreach( EnemySpawner enemy in enemies )
				{
					if ( enemy.enemyClass == EnemyManager.EnemyClasses.turret )
						count++;
				}

				return count;

			case EnemyManager.EnemyClasses.kamikaze:
				foreach (EnemySpawner enemy in enemies)
				{
					if (enemy.enemyClass == EnemyManager.EnemyClasses.kamikaze )
						count++;
				}

				return count;

			default:
				return enemies.Length;
		}
	}

	/// <summary>
	/// Caches every bonus under the BonusManager object, including inactive ones, in bonusList, but
	/// returns only the money bonus count.
	/// </summary>
	int GetNumberOfBonus()
	{
		GameObject bonusManager = GameObject.FindGameObjectWithTag("BonusManager");
		bonusList = bonusManager.GetComponentsInChildren<Bonus>(true);

		int bonusCount = 0;

		foreach( Bonus bonus in bonusList )
		{
			if ( bonus.bonusType == Bonus.BonusTypes.money )
				bonusCount++;
		}

		return bonusCount;
	}

	void OnLevelStarted_Managers(ZG_Interface.StartLevelMessage message)
	{
		// The level root is initialized before spawners and bonuses are counted, so the counts see
		// the initialized hierarchy.
		LevelRoot.Instance.Initialize();

		playerRef = GameObject.FindGameObjectWithTag("Player");
		// Adds a new HealthManager to the player; Update later reads its IsKilled.
		playerHealth = playerRef.AddComponent<HealthManager>();

		achievements = gameObject.GetComponent<ZG_Achievements>();

		numberOfBonuses = GetNumberOfBonus();
		numberOfEnemies = GetNumberOfEnemies( EnemyManager.EnemyClasses.small );
		numberOfTurrets = GetNumberOfEnemies( EnemyManager.EnemyClasses.turret );
		numberOfKamikazes = GetNumberOfEnemies( EnemyManager.EnemyClasses.kamikaze );

		weaponsManager = playerRef.GetComponent<WeaponsManager>();
		Asserts.Assert( weaponsManager != null, "ZG_GameManager - Could not find WeaponsManager on Player." );

		interfaces.SetLevelID();

		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");

		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ZG_CameraManager>();
		cameraStates = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ZG_CameraStates>();

		kinematics = playerRef.GetComponent<PlayerKinematics>();
		soundsManager = GameObject.FindGameObjectWithTag("IngameSounds").GetComponent<ZG_SoundsManager>();

		startTrackPos = playerRef.GetComponent<VehicleTrackData>().TrackPosition;

		VehicleTrackData levelEndTrackData = GameObject.FindGameObjectWithTag("LevelEnd").GetComponent<VehicleTrackData>();
		// OnPostInit is sent before the level end's TrackPosition is read, so the track length
		// uses the position set after that step.
		levelEndTrackData.SendMessage("OnPostInit");

		endTrackPos = levelEndTrackData.TrackPosition;
		trackLenght = endTrackPos - startTrackPos;

		ResetAccuracyParams();
	}

	void ResetAccuracyParams()
	{
		shotHitsInLevel = 0;
		shotsInLevel = 0;
	}

	public float GetPlayerTrackPerc()
	{
		float playerTrackPos = playerRef.GetComponent<VehicleTrackData>().TrackPosition;

		// Fraction of the track covered: with start 10, end 110 and the player at 35, it returns
		// 0.25. This is float division, so a zero track length gives infinity or NaN rather than
		// an exception.
		return (playerTrackPos - startTrackPos) / trackLenght;
	}

	void Start()
	{
		achievements = gameObject.GetComponent<ZG_Achievements>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
		
		// When running on Norronor, Update does nothing until canProcede is set to true elsewhere.
		if ( NorronorAPIManager.IsOnNorronor() )
		{
			canProcede = false;
		}
		else
		{
			canProcede = true;
		}
	}

	void Update()
	{
		// Until canProcede is true, nothing here runs, not even the first-frame StartInterface.
		if ( !canProcede )
			return;

		if ( firstFrame )
		{
			GameObject.FindGameObjectWithTag("Interface").SendMessage( "StartInterface" );
			firstFrame = false;
		}

		if ( gameState == GameStates.WaitStart )
			return;

// GO TO GAMESTATE_HAPPY OR GAMESTATE_SAD
		// manage happy sad
		if ( gameOverType == GameOverTypes.None && playerHealth.IsKilled )
		{
			// Death is checked before the timer, so running out of energy takes priority over a
			// timeout in the same frame.
			gameOverType = GameOverTypes.NoEnergy;
			gameState = GameStates.HappySad;
		}

		// The session time runs down while playing; at 0 the game ends by timeout.
		if ( gameOverType == GameOverTypes.None && gameState == GameStates.Running )
		{
			gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
			if ( gameplayTime <= 0 )
			{
				gameplayTime = 0;
				gameOverType = GameOverTypes.Timeout;
			}
		}

// HAPPY SAD WORKFLOW
		// do timeout
		if ( gameOverType == GameOverTypes.Timeout && gameState == GameStates.Running )
		{
			// Only a timeout reached while Running broadcasts OnTimeout; a timeout set by
			// OnRespawn in another state waits until the state becomes Running.
			LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			gameState = GameStates.HappySad;
		}
	}
}
