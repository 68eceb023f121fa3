/*
 * Tracks the player's energy as a real value plus a trailing fake value used for a delayed
 * health-bar drop, and broadcasts changes through LevelRoot. Damage and bonus messages change
 * healthValue and announce the new fraction. Update then lowers fakeHealthValue toward the real
 * value after a delay, faster when the gap is larger. Start loads the maximum from LevelSettings
 * and fills both values, so it must run before damage arrives.
 */
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using pumpkin.text;


public class HealthManager : MonoBehaviour {

    public float healthValue;
    protected bool fakeBarMoving = false;
    
    protected ZG_Interface interfaces;
    protected ZG_GameManager gameManager;
    protected Camera mainCamera;
    protected bool isPlayer;

    protected MovieClip mcEnemyEnergyBar;
    protected MovieClip mcBar;
    protected bool isKilled = false;

    protected float maxHealthValue = 100.0f;

    public float fakeHealthValue = 100.0f;
    protected float lastHealthChangeTime = -1.0f;

    protected float playerLastHitTime = -1.0f;
    protected float pianistLastHitTime = -1.0f;

    protected bool energyBarEnable = true;
    public int barYOffset = -2;

    /// <summary>
    /// Setting the maximum also refills the current health. The fake value keeps whatever it held.
    /// </summary>
    public int MaxHealthValue {
        get { return (int)maxHealthValue; }
        set { maxHealthValue = value; healthValue = maxHealthValue;}
    }

    public float HealthValue { get { return healthValue; } }
    public float FakeHealtValue { get { return fakeHealthValue; }}
    public bool IsFakeBarMoving { get {return fakeBarMoving; }}

    public bool IsKilled {
        get {return isKilled;}
        set {isKilled = value;}
    }

   
    public float fakeHealthDropDelay = 0.6f;
    public float fakeHealthDropSpeed = 10.0f;
    public float fakeHealthDropFactor = 0.2f;


    /// <summary>
    /// An energy bonus restores 25 points, capped at the maximum. It snaps the fake value up so the
    /// trailing bar does not lag behind a gain.
    /// </summary>
    private void OnBonusHit(Bonus.BonusTypes bonusType) {
        if(bonusType == Bonus.BonusTypes.energy) {
            healthValue += 25.0f;
            healthValue = Mathf.Clamp(healthValue,0.0f,maxHealthValue);
            fakeHealthValue = healthValue;
            LevelRoot.Instance.BroadcastMessage("OnHealthChanged",healthValue / maxHealthValue,SendMessageOptions.DontRequireReceiver);
            LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth",SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Each hit restarts the drop timer. Repeated hits therefore keep the fake bar still until
    /// fakeHealthDropDelay has passed since the last one.
    /// </summary>
    private void OnNotifyHitHealthBar(float damage) {

        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        
        healthValue -= damage;        
        healthValue = Mathf.Clamp(healthValue,0.0f,maxHealthValue);

        // Negative damage heals. The fake value is synced at once because only decreases are
        // animated.
        if(damage<0) {
            fakeHealthValue = healthValue;
            LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth",SendMessageOptions.DontRequireReceiver);
        }

        fakeBarMoving = false;

        lastHealthChangeTime = currentTime;

        LevelRoot.Instance.BroadcastMessage("OnHealthChanged",healthValue / maxHealthValue,SendMessageOptions.DontRequireReceiver);

        if(healthValue >= maxHealthValue) {
            LevelRoot.Instance.BroadcastMessage("OnMaxHealth",SendMessageOptions.DontRequireReceiver);
        }

        if(healthValue <= 0) {
            LevelRoot.Instance.BroadcastMessage("OnEmptyHealth",SendMessageOptions.DontRequireReceiver);
            isKilled = true;
        }
    }

    /// <summary>
    /// The forced setters change only healthValue and broadcast nothing. Listeners and the fake
    /// value keep their old state until the next change.
    /// </summary>
    private void OnForceMaxHealth() {
        healthValue = maxHealthValue;
    }

    private void OnForceLowHealth() {
        healthValue = maxHealthValue * 0.1f;
    }

    private void OnForceMinHealth() {
        healthValue = 0.0f;
        isKilled = true;
    }

    void OnReset() {
        lastHealthChangeTime = -1.0f;
        healthValue = maxHealthValue;
        fakeHealthValue = maxHealthValue;
        fakeBarMoving = false;
    }

    void Start() {
        
        maxHealthValue = LevelRoot.Instance.GetComponent<LevelSettings>().playerMaxEnergy;
        healthValue = maxHealthValue;
        fakeHealthValue = maxHealthValue;

        interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
    }    

    void Update() {

        float currentTime = TimeManager.Instance.MasterSource.TotalTime;
        float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

        // The drop only runs after a recorded change (time above zero), once the delay has
        // elapsed, and while the fake value is still above the real one.
        if(lastHealthChangeTime > 0.0f && currentTime - lastHealthChangeTime > fakeHealthDropDelay && fakeHealthValue > healthValue) {
            fakeBarMoving = true;
            
            // Example: speed 10, factor 0.2, fake 80 and real 30 give 10 + 50*0.2 = 20 units per
            // second, slowing as the gap closes.
            float speed = fakeHealthDropSpeed + (fakeHealthValue-healthValue) * fakeHealthDropFactor;
            
            fakeHealthValue = Mathf.MoveTowards(fakeHealthValue,healthValue,speed * deltaTime);

            if(fakeHealthValue<=healthValue) {
                fakeHealthValue = healthValue;
                LevelRoot.Instance.BroadcastMessage("OnSyncFakeToHealth",SendMessageOptions.DontRequireReceiver);
                fakeBarMoving = false;
            }
        }

    }
}
