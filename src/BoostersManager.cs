/*
 * Shows a booster particle object for a short burst on each turn. OnTurn enables the booster
 * opposite the turn side, requests the rocket sound and stamps the time. Update hides both
 * boosters once boostDuration has passed.
 */
using UnityEngine;

public class BoostersManager : MonoBehaviour
{
    public ParticleSystem leftBooster;
    public ParticleSystem rightBooster;

    /// <summary>
    /// Negative means no burst is running, and Update only checks for the timeout while this is
    /// above zero.
    /// </summary>
    protected float boostStartTime = -1.0f;
    public float boostDuration = 0.1f;

    private void OnDead()
    {
    }

    private void OnTurn(bool turnLeft)
    {
        if(turnLeft == false)
        {
            leftBooster.gameObject.active = true;
            rightBooster.gameObject.active = false;
        }
        else
        {
            rightBooster.gameObject.active = true;
            leftBooster.gameObject.active = false;
        }

        this.gameObject.SendMessage("PlayRockets");

        boostStartTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    // Use this for initialization
    void Awake()
    {
        rightBooster.gameObject.active = false;
        leftBooster.gameObject.active = false;
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float currentTime = TimeManager.Instance.MasterSource.TotalTime;

        // Example: a turn at time 5.0 with duration 0.1 hides both boosters on the first frame
        // after 5.1.
        if(boostStartTime > 0.0f && currentTime > boostStartTime + boostDuration)
        {
            boostStartTime = -1.0f;

            rightBooster.gameObject.active = false;
            leftBooster.gameObject.active = false;
        }
    }
}
