/*
 * Tracks achievements for a racing game. It keeps a list of seven per-level dictionaries, which
 * Awake builds from PlayerPrefs flags. OnLevelStarted finds the interface, game manager and player
 * by tag, clears the current level's done flags and arms its check flags. Event handlers then
 * count kills and bonuses, or clear a check flag when a rule is broken and broadcast
 * OnAchievementFailed. While racing and Running, Update compares the counters and flags with the
 * game manager's totals and broadcasts AchievementCompleted once per achievement until it is
 * reset. ResetAchievements and OnRestart rearm the current level for another run.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZG_Achievements : MonoBehaviour
{
    /// <summary>
    /// The numbering starts at 1, but these values are never used as list indexes; the list index
    /// comes from the interface's LevelID.
    /// </summary>
    public enum AchievementType
    {
        ALL_DRONES = 1,
        ALL_TURRETS = 2,
        ALL_SCORE_BONUS = 3,
        NO_FIRE = 4,
        ALL_EXPLOSIVE_DRONES = 5,
        NO_ENERGY_PACK = 6,
        NO_COLLISIONS = 7
    }

    /// <summary>
    /// Assigned only in OnLevelStarted, so any handler that reads it needs that call to have run
    /// first or it fails with a null reference.
    /// </summary>
    protected ZG_GameManager gameManager;
	protected ZG_Interface interfaces;
	protected bool started = false;
	protected GameObject playerRef;
    protected PlayerKinematics playerKinematics;

	protected int bonus;
	protected int velox;
	protected int veloxLevelCount;

    /// <summary>
    /// Gates Update: it is true from OnLevelStarted until GoToOffgame.
    /// </summary>
    protected bool racing = false;
	/// <summary>
	/// Armed at level start for a level with ALL_SCORE_BONUS. While it is true, Update watches for
	/// passed bonuses. It is cleared once the final bonus count has been judged at level end.
	/// </summary>
	protected bool bonusCheck = false;
    /// <summary>
    /// Holds the BONUS-type bonuses gathered at level start. OnFinished empties it, which stops the
    /// miss scan once the level is finished.
    /// </summary>
    protected List<Bonus> bonusList = new List<Bonus>();
	protected List<CheckBonusData> bonusesList;
	protected int currentBonus = 0;
	protected int missedBonusCount = 0;
    protected int achievementAllBonusTarget;
	/// <summary>
	/// Each of these flags stays true while its rule is unbroken: hitCheck for no collisions,
	/// shootCheck for no shooting, healthCheck for health never reported low. The matching handler
	/// clears the flag, and the achievement can then no longer complete in this run.
	/// </summary>
	protected bool hitCheck = false;
	protected bool shootCheck = false;
	protected bool healthCheck = false;
	protected bool healthMessageSent = false;
    /// <summary>
    /// Cleared by OnEnemyAlive when an enemy of that class gets through, so that class's failure is
    /// broadcast at most once.
    /// </summary>
    protected bool dronesCheck = false;
    protected bool turretsCheck = false;
    protected bool kamikazeCheck = false;
    /// <summary>
    /// Reset at level start and raised by OnEnemyKilled and OnBonusHit. Update tests them for exact
    /// equality with the game manager's totals.
    /// </summary>
    protected int enemiesKilled;
    protected int turretsKilled;
    protected int kamikazesKilled;
    protected int bonusesTaken;
	protected bool levelFinished = false;

	/// <summary>
	/// Indexed by LevelID, so LevelID must be 0 to 6. Each dictionary holds the achievements of one
	/// level, here one entry each.
	/// </summary>
	protected List<Dictionary<AchievementType, AchievementInfo>> achievementsList;

	/// <summary>
	/// Set at level start for each achievement the level has. ResetAchievements uses them to turn
	/// done back to false for those entries.
	/// </summary>
	protected bool achievementBonusToDo = false;
	protected bool achievementNoCollisionToDo = false;
	protected bool achievementAllDronesToDo = false;
	protected bool achievementAllTurretsToDo = false;
	protected bool achievementNoFireToDo = false;
	protected bool achievementAllExplosiveDronesToDo = false;
	protected bool achievementNoEnergyPackToDo = false;
    /// <summary>
    /// Latch so that a missed bonus is reported once per run, however many bonuses are passed.
    /// </summary>
    protected bool bonusMessageSent;
    /// <summary>
    /// Shared by drones, kamikazes and turrets. After the first escape of any class, escapes of the
    /// other classes send no failure.
    /// </summary>
    protected bool enemyMessageSent;

    protected bool haveToDebug = true;

    /// <summary>
    /// Stays -1 until OnLevelEnd records the master time source's total time; OnLevelStarted sets
    /// it back to -1.
    /// </summary>
    protected float levelEndTime = -1f;

    /// <summary>
    /// A mutable record held by reference in the dictionaries, so setting done on a TryGetValue
    /// result updates the stored entry.
    /// </summary>
    public class AchievementInfo
    {
        public bool done;
        public float value;
        public AchievementInfo(bool _done, float _value = 0f)
        {
            done = _done;
            value = _value;
        }
    }

    public class CheckBonusData
    {
        public Bonus bonus;
        public float trackPos;
        public CheckBonusData(Bonus _bonus, float _trackPos = 0f)
        {
            bonus = _bonus;
            trackPos = _trackPos;
        }
    }

    /// <summary>
    /// Compares objects by VehicleTrackData.TrackPosition. The float difference is truncated to
    /// int, so positions less than 1 apart compare equal: 3.7 and 3.2 give (int)0.5 = 0. Both
    /// objects need a VehicleTrackData component.
    /// </summary>
    int SortBonuses(GameObject a, GameObject b)
    {
        float aPos = a.GetComponent<VehicleTrackData>().TrackPosition;
        float bPos = b.GetComponent<VehicleTrackData>().TrackPosition;

        return (int)(aPos - bPos);
    }

	/// <summary>
	/// Reads one PlayerPrefs int per level, where 1 means done and a missing key defaults to 0. The
	/// order of the Add calls sets the index, so the lev1 entry lands at index 0 and the lev7 entry
	/// at index 6.
	/// </summary>
	void Awake()
	{
        achievementsList = new List<Dictionary<AchievementType, AchievementInfo>>();
		
		DebugLog("### START ACHIEVEMENTS");

		// NIVEAUX 1
		Dictionary<AchievementType, AchievementInfo> level1 = new Dictionary<AchievementType, AchievementInfo>();
		level1.Add(AchievementType.ALL_DRONES, new AchievementInfo((PlayerPrefs.GetInt("lev1_ALL_DRONES", 0) == 1), 0f));
		achievementsList.Add(level1);
		
        // NIVEAUX 2
		Dictionary<AchievementType, AchievementInfo> level2 = new Dictionary<AchievementType, AchievementInfo>();
		level2.Add(AchievementType.ALL_TURRETS, new AchievementInfo((PlayerPrefs.GetInt("lev2_ALL_TURRETS", 0) == 1), 0f));
		achievementsList.Add(level2);

        // NIVEAUX 3
		Dictionary<AchievementType, AchievementInfo> level3 = new Dictionary<AchievementType, AchievementInfo>();
		level3.Add(AchievementType.ALL_SCORE_BONUS, new AchievementInfo((PlayerPrefs.GetInt("lev3_ALL_SCORE_BONUS", 0) == 1), 0f));
		achievementsList.Add(level3);

        // NIVEAUX 4
		Dictionary<AchievementType, AchievementInfo> level4 = new Dictionary<AchievementType, AchievementInfo>();
		level4.Add(AchievementType.NO_FIRE, new AchievementInfo((PlayerPrefs.GetInt("lev4_NO_FIRE", 0) == 1), 0f));
		achievementsList.Add(level4);

		// NIVEAUX 5
        Dictionary<AchievementType, AchievementInfo> level5 = new Dictionary<AchievementType, AchievementInfo>();
		level5.Add(AchievementType.ALL_EXPLOSIVE_DRONES, new AchievementInfo((PlayerPrefs.GetInt("lev5_ALL_EXPLOSIVE_DRONES", 0) == 1), 0f));
        achievementsList.Add(level5);

        // NIVEAUX 6
		Dictionary<AchievementType, AchievementInfo> level6 = new Dictionary<AchievementType, AchievementInfo>();
		level6.Add(AchievementType.NO_ENERGY_PACK, new AchievementInfo((PlayerPrefs.GetInt("lev6_NO_ENERGY_PACK", 0) == 1), 0f));
		achievementsList.Add(level6);

		// NIVEAUX 7
		Dictionary<AchievementType, AchievementInfo> level7 = new Dictionary<AchievementType, AchievementInfo>();
		level7.Add(AchievementType.NO_COLLISIONS, new AchievementInfo((PlayerPrefs.GetInt("lev7_NO_COLLISIONS", 0) == 1), 0f));
		achievementsList.Add(level7);
	}

    void Update()
    {
        // Nothing is evaluated before OnLevelStarted, after GoToOffgame, or without a player.
        if(!racing) return;
        if( playerRef == null ) return;

        int levelId = interfaces.LevelID;
        // Throws if LevelID is outside 0 to 6.
        Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];

        if (gameManager.GameState == ZG_GameManager.GameStates.Running)
        {
            AchievementInfo info;
             
            if (levelAchievements.TryGetValue(AchievementType.ALL_DRONES, out info))
            {
                // This is an exact-equality test, so with zero enemies in the level it holds on
                // the first Running frame. Once done is set, later frames skip it.
                if (!info.done && enemiesKilled == gameManager.NumberOfEnemies )
                {
                    info.done = true;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_DRONES);
                }
            }

            if (levelAchievements.TryGetValue(AchievementType.ALL_TURRETS, out info))
            {
                if (!info.done && turretsKilled == gameManager.NumberOfTurrets)
                {
                    info.done = true;
                    turretsCheck = false;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_TURRETS, SendMessageOptions.DontRequireReceiver);
                }
            }

            if (levelAchievements.TryGetValue(AchievementType.ALL_SCORE_BONUS, out info))
            {
				// Judged once, after OnFinished. bonusCheck is cleared whether or not the count
				// matched, so a short count fails the achievement for this run.
				if (!info.done && levelFinished && bonusCheck )
				{
					if( bonusesTaken == gameManager.NumberOfBonuses)
					{
                        info.done = true;
                        LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_SCORE_BONUS, SendMessageOptions.DontRequireReceiver);
					}

                    bonusCheck = false;
				}
            }

            if (levelAchievements.TryGetValue(AchievementType.NO_FIRE, out info))
            {
				// Requires the level to be finished, no shot to have been reported, and the player
				// to be alive.
				if (!info.done && levelFinished && shootCheck && !playerKinematics.PlayerIsDead )
				{
					info.done = true;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_FIRE, SendMessageOptions.DontRequireReceiver);
				}
            }

            if (levelAchievements.TryGetValue(AchievementType.ALL_EXPLOSIVE_DRONES, out info))
            {
				// Not gated by levelFinished, so it completes mid-run as soon as the count
				// matches. With zero kamikazes that happens on the first Running frame.
				if (!info.done && kamikazesKilled == gameManager.NumberOfKamikazes) 
				{
					info.done = true;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_EXPLOSIVE_DRONES, SendMessageOptions.DontRequireReceiver);
				}
            }

            if (levelAchievements.TryGetValue(AchievementType.NO_ENERGY_PACK, out info))
            {
				// healthCheck is cleared by OnPlayerHealthLow, so this completes only if low
				// health was never reported while Running.
				if (!info.done && levelFinished && healthCheck) 
				{
                    info.done = true;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_ENERGY_PACK, SendMessageOptions.DontRequireReceiver);
				}
            }

            if (levelAchievements.TryGetValue(AchievementType.NO_COLLISIONS, out info))
            {
				if (!info.done && levelFinished && hitCheck)
				{
                    info.done = true;
                    LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_COLLISIONS, SendMessageOptions.DontRequireReceiver);
				}
            }

            // A bonus counts as missed once its z is behind the player's z and it was not taken.
            // Example: a bonus at z 40 and the player at z 45, untaken, triggers BonusMissed.
            // bonusMessageSent limits this to one call per run.
            if (bonusCheck && playerRef != null && bonusList != null)
            {
                foreach (Bonus bonus in bonusList)
                {
                    if (bonus != null)
                    {
                        if (bonus.gameObject.transform.position.z < playerRef.transform.position.z && !bonusMessageSent && !bonus.playerTookMe)
                        {
                            bonusMessageSent = true;
                            BonusMissed();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false when the level has no entry of that type; an out-of-range levelId throws.
    /// </summary>
    public bool IsAchievementDone(int levelId, AchievementType achievementType)
    {
        Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
        AchievementInfo achievementInfo;
        if( levelAchievements.TryGetValue(achievementType, out achievementInfo) )
        {
            return achievementInfo.done;
        }

        return false;
    }

    /// <summary>
    /// Returns the stored value, which Awake sets to 0 for every entry, or 0 when the type is
    /// absent.
    /// </summary>
    public float GetAchievementTargetValue(int levelId, AchievementType achievementType)
    {
        Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
        AchievementInfo achievementInfo;
        if( levelAchievements.TryGetValue(achievementType, out achievementInfo) )
        {
            return achievementInfo.value;
        }

        return 0f;
    }

    /// <summary>
    /// Returns the live dictionary, so a caller that changes an entry changes the tracked state.
    /// </summary>
    public Dictionary<AchievementType, AchievementInfo> GetLevelAchievements(int levelId)
    {
        return achievementsList[levelId];
    }

	public void SaveAchievements()
	{
		DebugLog( "************************ SaveAchievements ");
	}

    /// <summary>
    /// Handles an enemy that got through. While the class's check flag is armed, it disarms the
    /// flag and broadcasts a failure. Nothing happens outside the Running state.
    /// </summary>
    void OnEnemyAlive(EnemyManager.EnemyClasses enemyClass)
    {
        if (gameManager.GameState == ZG_GameManager.GameStates.Running )
        {
            switch (enemyClass)
            {
                case EnemyManager.EnemyClasses.small:
                    if (dronesCheck && !enemyMessageSent)
                    {
                        Debug.Log("ACHIEVEMENTS FAILED DRONES");
                        enemyMessageSent = true;
                        dronesCheck = false;

                        LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case EnemyManager.EnemyClasses.kamikaze:
                    if (kamikazeCheck && !enemyMessageSent)
                    {
                        Debug.Log("ACHIEVEMENTS FAILED KAMIKAZE");
                        enemyMessageSent = true;
                        kamikazeCheck = false;

                        LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
                    }
                    break;
                case EnemyManager.EnemyClasses.turret:
                    if (turretsCheck && !enemyMessageSent)
                    {
                        Debug.Log("ACHIEVEMENTS FAILED TURRETS");
                        enemyMessageSent = true;
                        turretsCheck = false;

                        LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Emptying the list ends the bonus miss scan, and levelFinished lets Update judge the
    /// end-of-level achievements.
    /// </summary>
    void OnFinished()
    {
        bonusList.Clear();
        levelFinished = true;
    }

    void GoToOffgame()
    {
        racing = false;
    }

    /// <summary>
    /// Records the end time. Unless the game is in the HappySad state, it also turns the level's
    /// done flags back for another run.
    /// </summary>
    void OnLevelEnd()
    {
        levelEndTime = TimeManager.Instance.MasterSource.TotalTime;

        if( gameManager.GameState != ZG_GameManager.GameStates.HappySad )
        {
            ResetAchievements();
        }
    }

	/// <summary>
	/// Resolves the tagged objects used by Update and the handlers. These lookups throw if no
	/// object carries the Interface, GameManagers or Player tag.
	/// </summary>
	void OnLevelStarted()
    {
        Debug.Log("ZG_Achievements.OnLevelStarted @@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@");
        enemyMessageSent = false;
		levelFinished = false;
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
		started = true;

		playerRef = GameObject.FindGameObjectWithTag( "Player" );
        playerKinematics = playerRef.GetComponent<PlayerKinematics>();
        racing = true;

        levelEndTime = -1f;

        DebugLog("ZG_Achievements OnLevelStarted");

		achievementBonusToDo = false;
		achievementNoCollisionToDo = false;
		achievementAllDronesToDo = false;
		achievementAllTurretsToDo = false;
		achievementNoFireToDo = false;
		achievementAllExplosiveDronesToDo = false;
		achievementNoEnergyPackToDo = false;

        // The enemy check flags start disarmed and are armed only for achievements this level has.
        dronesCheck = false;
        turretsCheck = false;
        kamikazeCheck = false;

		int levelId = interfaces.LevelID;
		DebugLog("ACHIEVEMENTS LEVEL ID = " + levelId);
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo achievementInfo;
        if (levelAchievements.TryGetValue(AchievementType.ALL_DRONES, out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement ALL_DRONES");
            enemiesKilled = 0;
            dronesCheck = true;

            if (!achievementInfo.done)
            {
                achievementAllDronesToDo = true;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.ALL_TURRETS, out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement ALL_TURRETS");
            turretsKilled = 0;
            turretsCheck = true;

            if (!achievementInfo.done)
            {
                achievementAllTurretsToDo = true;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.ALL_SCORE_BONUS, out achievementInfo))
        {
            bonusCheck = false;
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement ALL_SCORE_BONUS");
            if (!achievementInfo.done)
            {
                DebugLog("SCORE BONUS INITIALIZED: achievementInfo NOT DONE");
                bonusList.Clear();
                bonusCheck = true;
                bonusMessageSent = false;
                // Only Bonus components under the object tagged BonusManager with type BONUS are
                // tracked. Other bonus types are neither watched here nor counted by OnBonusHit.
                Bonus[] bonuses = GameObject.FindGameObjectWithTag("BonusManager").GetComponentsInChildren<Bonus>();
                foreach (Bonus bonus in bonuses)
                {
                    if (bonus.bonusType == Bonus.BonusTypes.BONUS)
                    {
                        bonusList.Add(bonus);
                    }
                }

                achievementBonusToDo = true;
                bonusesTaken = 0;
                missedBonusCount = 0;
                currentBonus = 0;
            }
            else
            {
                bonusCheck = false;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.NO_FIRE, out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement NO_FIRE");
            shootCheck = true;
            if (!achievementInfo.done)
            {
                achievementNoFireToDo = true;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.ALL_EXPLOSIVE_DRONES , out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement ALL_EXPLOSIVE_DRONES");
			kamikazesKilled = 0;
            kamikazeCheck = true;
            if (!achievementInfo.done)
            {
                achievementAllExplosiveDronesToDo = true;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.NO_COLLISIONS, out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement NO_COLLISIONS");
            hitCheck = true;
            if (!achievementInfo.done)
            {
                achievementNoCollisionToDo = true;
            }
        }

		if (levelAchievements.TryGetValue(AchievementType.NO_ENERGY_PACK, out achievementInfo))
        {
            achievementInfo.done = false;
            DebugLog("@@@@@@ Initialize Achievement NO_ENERGY_PACK");
            healthCheck = true;
            // Sets healthMessageSent as well as arming healthCheck; OnPlayerHealthLow does the
            // same when it fires.
            healthMessageSent = true;

            if (!achievementInfo.done)
            {
                achievementNoEnergyPackToDo = true;
            }
        }
    }

	/// <summary>
	/// Counts kills per class and ignores any other class; Update compares the counts.
	/// </summary>
	void OnEnemyKilled( Enemy.EnemyDatas eData )
	{
		switch( eData.enemyClass)
		{
		case EnemyManager.EnemyClasses.small:
			enemiesKilled++;
			break;
		case EnemyManager.EnemyClasses.turret:
			turretsKilled++;
			break;
		case EnemyManager.EnemyClasses.kamikaze:
			kamikazesKilled++;
			DebugLog("Achievements Kamikazes Killed: "+kamikazesKilled+ " totalEnemies: "+gameManager.NumberOfKamikazes);
			break;
		}
    }
    
    /// <summary>
    /// Broadcasts the failure only while Running with bonusCheck armed. It does not touch done; the
    /// final count at level end still decides the achievement.
    /// </summary>
    void BonusMissed()
    {
        if (gameManager.GameState == ZG_GameManager.GameStates.Running && bonusCheck)
        {
            Debug.Log("ACHIEVEMENTS FAILED BONUS");
            LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
        }
    }

	/// <summary>
	/// Counts only BONUS-type pickups, matching the set gathered in OnLevelStarted.
	/// </summary>
	void OnBonusHit(Bonus.BonusTypes bonusType)
	{
		if( bonusType == Bonus.BonusTypes.BONUS)
		{
			bonusesTaken++;
		}
	}

	/// <summary>
	/// Clearing healthCheck blocks NO_ENERGY_PACK for the rest of this run, and later reports send
	/// nothing.
	/// </summary>
	void OnPlayerHealthLow()
    {
        if (gameManager.GameState != ZG_GameManager.GameStates.Running ) return;

		DebugLog("Achievements OnPlayerHealthLow");

        if (healthCheck)
        {
            healthCheck = false;
            healthMessageSent = true;

            Debug.Log("ACHIEVEMENTS FAILED HEALTH");
            LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
        }
	}
    
	/// <summary>
	/// The first shot while Running clears shootCheck and fails NO_FIRE; later shots only log.
	/// </summary>
	void OnPlayerIsShooting()
    {
        if (gameManager.GameState != ZG_GameManager.GameStates.Running ) return;
		DebugLog("Achievements OnPlayerIsShooting "+shootCheck);

        if (shootCheck)
        {
            shootCheck = false;
            
            Debug.Log("ACHIEVEMENTS FAILED SHOOTS");
            LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
        }
	}
    
    /// <summary>
    /// The first collision while Running clears hitCheck and fails NO_COLLISIONS; later collisions
    /// only log.
    /// </summary>
    void OnPlayerCollided()
    {
        if (gameManager.GameState != ZG_GameManager.GameStates.Running ) return;
        DebugLog("Achievements OnPlayerCollided");

        if (hitCheck)
        {
            hitCheck = false;
            
            Debug.Log("ACHIEVEMENTS FAILED COLLISIONS");
            LevelRoot.Instance.BroadcastMessage("OnAchievementFailed", false, SendMessageOptions.DontRequireReceiver);
        }
	}

	/// <summary>
	/// Marks each not-yet-done achievement of the current level as done and broadcasts
	/// AchievementCompleted for it, without checking any condition.
	/// </summary>
	public void GoToRewardCheatWithAchievDone()
    {
		int levelId = interfaces.LevelID;
		Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
		AchievementInfo achievementInfo;
		
		if (levelAchievements.TryGetValue(AchievementType.ALL_DRONES, out achievementInfo))
        {

            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_DRONES, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_TURRETS, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_TURRETS, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_SCORE_BONUS, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_SCORE_BONUS, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_FIRE, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_FIRE, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_EXPLOSIVE_DRONES, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.ALL_EXPLOSIVE_DRONES, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_ENERGY_PACK, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_ENERGY_PACK, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_COLLISIONS, out achievementInfo))
        {
            if (!achievementInfo.done)
            {
                achievementInfo.done = true;
                LevelRoot.Instance.BroadcastMessage("AchievementCompleted", AchievementType.NO_COLLISIONS, SendMessageOptions.DontRequireReceiver);
            }
        }
	}
    
    void ResetAchievements()
    {
        int levelId = interfaces.LevelID;
        Dictionary<AchievementType, AchievementInfo> levelAchievements = achievementsList[levelId];
        AchievementInfo achievementInfo;

        if (levelAchievements.TryGetValue(AchievementType.ALL_SCORE_BONUS, out achievementInfo))
        {
            bonusCheck = true;
            achievementInfo.done = !achievementBonusToDo;
            missedBonusCount = 0;
            currentBonus = 0;
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_DRONES, out achievementInfo))
        {
            achievementInfo.done = !achievementAllDronesToDo;
            velox = 0;
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_FIRE, out achievementInfo))
        {
            achievementInfo.done = !achievementNoFireToDo;
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_TURRETS, out achievementInfo))
        {
            achievementInfo.done = !achievementAllTurretsToDo;
        }

        if (levelAchievements.TryGetValue(AchievementType.ALL_EXPLOSIVE_DRONES, out achievementInfo))
        {
            achievementInfo.done = !achievementAllExplosiveDronesToDo;
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_COLLISIONS, out achievementInfo))
        {
            achievementInfo.done = !achievementNoCollisionToDo;
        }

        if (levelAchievements.TryGetValue(AchievementType.NO_ENERGY_PACK, out achievementInfo))
        {
            achievementInfo.done = !achievementNoEnergyPackToDo;
        }
    }

    void OnRestart()
    {
        ResetAchievements();
        OnLevelStarted();
    }

	/// <summary>
	/// Logs only while haveToDebug is true, which is its starting value.
	/// </summary>
	void DebugLog(string message)
	{
		if( haveToDebug )
		{
			Debug.Log( message );
		}
	}
}
