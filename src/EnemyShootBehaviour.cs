/*
 * Fires bursts of pooled bullets at the player, one burstOrigins point per shot. StartShooting and
 * StopShooting messages, broadcast by Enemy, drive a three-state machine. Bursting fires one
 * origin every shotsDeltaTime, and Reloading waits afterBurstReloadTime after the last origin
 * before the next burst. Each burst samples a new transversal from PlayerKinematics, and every
 * shot in it aims with that value. A ray that something other than the player blocks delays the
 * shot by noCleanShotTime. Each shot also lights that origin's beam and broadcasts the aim point
 * so Enemy can turn its rotating part.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Zero Gravity/Enemies/EnemyShootBehaviour")]
public class EnemyShootBehaviour : MonoBehaviour
{
	private enum ShotState
	{
		Bursting = 0,
		Reloading = 1,
		Stopped = 2,
	}

    #region Private Vars
    
    /// <summary>
    /// The aim point is pushed this far along +Z beyond the target PlayerKinematics returns.
    /// </summary>
    private const float aimPointOffset = 20.0f;
    private float shotsTimer;
    private float reloadTimer;
    private ShotState currentState;
    private int currentShotIndex;
    private PlayerKinematics playerKinematics;
    
    /// <summary>
    /// Sampled at burst start and after each reload, so all shots in one burst share it.
    /// </summary>
    private float burstAimTrasversal;
    
    /// <summary>
    /// Log prints only when this is true.
    /// </summary>
    private bool logIsEnabled;

    /// <summary>
    /// A cyan marker moved to each aim point; it is rendered only when aimSphereIsVisible is true.
    /// </summary>
    private GameObject testAimSphere;
    private bool aimSphereIsVisible;
    #endregion

    #region Public Vars

    public List <Transform> burstOrigins;
    public float shotsDeltaTime;
    public float afterBurstReloadTime;
	public float noCleanShotTime = 0.5f;
    public float beamOnTime;

    #endregion
    
    private bool IsTimeForNewShot
    {
        get { return shotsTimer <= 0; }
    }

    private bool HasFinishedReloading
    {
        get { return reloadTimer <= 0; }
    }

    private void Awake()
    {
        ResetShotsTimer();
        ResetReloadTimer();
        currentState = ShotState.Stopped;
        currentShotIndex = 0;
        FindPlayerKinematics();
        InitTestAimSphere();
        // The origins double as beam objects, so they start hidden; their transforms can still be
        // read while inactive.
        DisableBeams();
    }

    private void InitTestAimSphere()
    {
        testAimSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        testAimSphere.renderer.material.color = Color.cyan;
        testAimSphere.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        testAimSphere.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
        testAimSphere.collider.enabled = false;
        testAimSphere.renderer.enabled = aimSphereIsVisible;
    }

    private void DisableBeams()
    {
        foreach (Transform beam in  burstOrigins)
        {
            beam.gameObject.active = false;
        }
    }

    private void FindPlayerKinematics()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        DALTETEC.Core.Asserts.Assert(player != null, "EnemyShootBehaviour - could not find GameObject with tag \"Player\".");

        playerKinematics = player.GetComponent<PlayerKinematics>();
        DALTETEC.Core.Asserts.Assert(playerKinematics != null, "EnemyShootBehaviour - GameObject with tag \"Player\" does not contain a PlayerKinematics component.");
    }

    /// <summary>
    /// Neither the shot index nor the timer is reset, so a resumed burst continues from where the
    /// stop left off.
    /// </summary>
    private void StartShooting()
    {
        burstAimTrasversal = playerKinematics.GetTrasversalForEnemies();
        currentState = ShotState.Bursting;
        Log("EnemyShootBehaviour - StartShooting()");
    }
    
    private void StopShooting()
    {
        currentState = ShotState.Stopped;
        Log("EnemyShootBehaviour - StopShooting()");
    }
    
    private void Update()
    {
        switch(currentState)
        {
            case ShotState.Bursting:
            BurstUpdate();
            break;
            
            case ShotState.Reloading:
            ReloadUpdate();
            break;

            case ShotState.Stopped:
            return;
        }
    }
    
    private void BurstUpdate()
    {
        // The first shot of a burst also waits a full shotsDeltaTime.
        UpdateShotTimer(shotsTimer);
        if(IsTimeForNewShot)
        {
            Log("EnemyShootBehaviour - IsTimeForNewShot()");
			if( !HasCleanShot() )
			{
				// The index is unchanged, so the same origin retries after noCleanShotTime.
				SetNoCleanShotTime();
	            return;
			}

            Log("EnemyShootBehaviour - Enemy name: " + gameObject.name + ", Shooting at index: " + currentShotIndex);
            
            ResetShotsTimer();
            
            SpawnBulletAt(currentShotIndex);
            
			PrepareNextStepInBurst();
		}
	}

	/// <summary>
	/// Casts from origin 0 whatever the current index. The shot counts as clean when the first hit
	/// is tagged Player, or when the ray hits nothing.
	/// </summary>
	private bool HasCleanShot()
	{
		bool hasCleanShot = true;

		Vector3 aimPoint = GetBurstAimPoint(burstAimTrasversal);
		Ray shootCheckRay = new Ray(burstOrigins[0].position, aimPoint - burstOrigins[0].position);
		
		RaycastHit hitInfo;
		if( Physics.Raycast(shootCheckRay, out hitInfo) )
		{
			if( hitInfo.collider.tag == "Player" )
			{
				hasCleanShot = true;
			}
			else
			{
				hasCleanShot = false;
			}
		}
		
		return hasCleanShot;
	}

    private void SetNoCleanShotTime()
    {
        shotsTimer = noCleanShotTime;
    }
    
    private void SpawnBulletAt(int spawnIndex)
    {
        Log("EnemyShootBehaviour - SpawnBulletAt(" + spawnIndex + ")");
        gameObject.SendMessage("PlayEnemyShot");
        SpawnBulletFromPoolAt(spawnIndex);
    }
    
    private void SpawnBulletFromPoolAt(int spawnIndex)
    {
        Log("EnemyShootBehaviour.SpawnBulletFromPoolAt(" + spawnIndex + ")");
        GameObject bullet = BulletManager.Instance.GetUnusedEnemyBullet();
        // With an empty pool the shot is skipped, but the shot sound has already played and the
        // burst still advances.
        if (bullet == null) { return; }
        bullet.collider.enabled = true;
        Log("EnemyShootBehaviour.SpawnBulletFromPoolAt(" + spawnIndex + ") - bulletName: " + bullet.name);
        // The bullet spawns 1.9 units along the origin's up axis.
        Vector3 offsetUp = 1.9f * burstOrigins[spawnIndex].up;
        bullet.transform.position = burstOrigins[spawnIndex].position + offsetUp;
        
		Vector3 aimPoint = GetBurstAimPoint(burstAimTrasversal);
        // Broadcasting from the root reaches Enemy.OnNewAimPoint on the enemy object.
        gameObject.transform.root.BroadcastMessage("OnNewAimPoint", aimPoint);

        testAimSphere.transform.position = aimPoint;

        bullet.transform.LookAt(aimPoint);

        // Received by EnemyBullet.LaunchWithSpeed as 55 units per second.
        bullet.SendMessage("LaunchWithSpeed", 55.0f);
		
        // Activate beam
        StartCoroutine(BeamOnOffCoroutine(spawnIndex));
    }
    
    /// <summary>
    /// Builds a standalone sphere bullet instead of taking one from the pool, and tells only this
    /// object about the aim point.
    /// </summary>
    private void SpawnFakeBulletAt(int spawnIndex)
    {
        GameObject bullet = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        bullet.name = "Bullet_" + spawnIndex;
        bullet.tag = "EnemyBullet";
        Vector3 offsetUp = 1.9f * burstOrigins[spawnIndex].up;
        bullet.transform.position = burstOrigins[spawnIndex].position + offsetUp;
        bullet.transform.localScale = new Vector3(0.25f, 0.25f, 1.5f);
        Object.DestroyImmediate(bullet.GetComponent<SphereCollider>());
        bullet.renderer.material.color = Color.red;
        
		Vector3 aimPoint = GetBurstAimPoint(burstAimTrasversal);
        gameObject.SendMessage("OnNewAimPoint", aimPoint);

        testAimSphere.transform.position = aimPoint;
        bullet.transform.LookAt(aimPoint);
        bullet.AddComponent<CapsuleCollider>();
        bullet.AddComponent<EnemyBullet>();
        bullet.SendMessage("LaunchWithSpeed", 55.0f);
    }

    private Vector3 GetBurstAimPoint(float aimTrasversal)
    {
		Vector3 aimPoint = playerKinematics.GetShootTargetForEnemies(aimTrasversal);
		aimPoint += Vector3.forward * aimPointOffset;
		return aimPoint;
    }

    /// <summary>
    /// WaitForSeconds counts Unity's scaled time, not TimeManager's clock.
    /// </summary>
    private IEnumerator BeamOnOffCoroutine(int beamIndex)
    {
        burstOrigins[beamIndex].gameObject.active = true;
        yield return new WaitForSeconds(beamOnTime);
        burstOrigins[beamIndex].gameObject.active = false;
    }

    private void PrepareNextStepInBurst()
    {
        currentShotIndex++;
        // With three origins, shots use indices 0, 1 and 2, then the object reloads.
        if (currentShotIndex >= burstOrigins.Count)
        {
            currentShotIndex = 0;
            currentState = ShotState.Reloading;
        }
    }
    
    private void ReloadUpdate()
    {
        UpdateReloadTimer(reloadTimer);
        if (HasFinishedReloading)
        {
            ReloadingCompleted();
        }
    }

    private void ReloadingCompleted()
    {
        Log("EnemyShootBehaviour - ReloadingCompleted()");
        // Refilling here leaves the timer ready for the next reload.
        ResetReloadTimer();
        burstAimTrasversal = playerKinematics.GetTrasversalForEnemies();
        currentState = ShotState.Bursting;
    }

    private void UpdateShotTimer(float timer)
    {
        shotsTimer -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    private void ResetShotsTimer()
    {
        shotsTimer = shotsDeltaTime;
    }

    private void UpdateReloadTimer(float timer)
    {
        reloadTimer -= TimeManager.Instance.MasterSource.DeltaTime;
    }

    private void ResetReloadTimer()
    {
        reloadTimer = afterBurstReloadTime;
    }

    private void Log(string logString)
    {
        if (logIsEnabled)
        {
            Debug.Log(logString);
        }
    }
}
