/*
 * Adds three AudioSources in Awake: a one-shot voice, a weapons source and a loop. It plays clips
 * on them through SoundsManager when messages arrive, such as PlayEnemyShot from
 * EnemyShootBehaviour, PlayEnemyKamikaze from Enemy and OnNotifyHit.
 */
using UnityEngine;

public class EnemySounds : MonoBehaviour 
{
	#region Public Var
	public AudioClip[] explosions;
    public AudioClip kamikaze;
    public AudioClip weapons;
    public AudioClip enemyHit;
    public AudioClip enemyEntering;
	#endregion
	#region Private Vars
	protected AudioSource enemySource;
	protected AudioSource enemyWeapons;
	protected AudioSource enemyLoop;
	#endregion
	#region Private Methods
	private void OnNotifyHit(float damage)
	{
		PlayEnemyHit();
	}
	private void EnemyDied()
	{
		StopLoop();
	}
	private void PlayExplosionSound()
	{
	}

    private void PlayEnemyShot()
    {
        enemyWeapons.clip = weapons;
        SoundsManager.Instance.PlaySource(enemyWeapons);
    }

	private void PlayEnemyHit()
	{
        // The hit sound plays only while the source component is active.
        if (enemySource.active)
        {
            enemySource.clip = enemyHit;
            SoundsManager.Instance.PlaySource(enemySource);
        }
	}

    private void PlayEnemyEntering()
    {
        enemySource.clip = enemyEntering;
        SoundsManager.Instance.PlaySource(enemySource);
    }

    private void PlayEnemyKamikaze()
    {
        enemySource.clip = kamikaze;
        // These distances stay on the shared source, so later hit and entering sounds on it also
        // use 15 to 30.
        enemySource.minDistance = 15.0f;
        enemySource.maxDistance = 30.0f;
        SoundsManager.Instance.PlaySource(enemySource);
    }
	
    private void StopLoop()
    {
        enemyLoop.Stop();
    }
	#endregion
	#region Monobehaviour
	private void Awake()
	{
        enemySource = gameObject.AddComponent<AudioSource>();
		enemySource.name = "EnemySource";
		enemySource.playOnAwake = false;
		enemySource.loop = false;
		enemySource.volume = 1.0f;
        enemySource.minDistance = 3.0f;

        enemyWeapons = gameObject.AddComponent<AudioSource>();
		enemyWeapons.playOnAwake = false;
		enemyWeapons.loop = false;
		enemyWeapons.volume = 1.0f;
        enemyWeapons.minDistance = 3.0f;

        enemyLoop = gameObject.AddComponent<AudioSource>();
		enemyLoop.playOnAwake = false;
		// The only looping source, which StopLoop halts when EnemyDied arrives.
		enemyLoop.loop = true;
		enemyLoop.volume = 1.0f;
	}

	// Use this for initialization
	void Start() 
	{
	
	}
	#endregion
}
