/*
 * Drives the camera's FiniteStateMachine, whose integer states are the CamStates values, in
 * response to game events such as finishing, slideshows, slide triggers, grabs and respawn fades.
 * Awake gets components from the same GameObject and from the tagged Player. The game manager is
 * looked up only in OnLevelStarted, so handlers that read GameOverType need that call first. Timed
 * changes go through InterpolateToState, which enters the interpolate state with a target state
 * and a duration.
 */
using UnityEngine;

public class ZG_CameraManager : MonoBehaviour
{
    public enum CamStates
    {
        follow = 0,
        trick = 1,
        happy = 2,
        slideshow = 3,
        slide = 4,
        superRun = 5,
        dead = 6,
        interpolate = 7,
        respawn = 8,
        newHappy = 9
    }

    public CamStates CamState
    {
        get { return (CamStates)camFsm.State; }
    }

    protected FiniteStateMachine camFsm;
    protected ZG_CameraStates cameraStates;
    protected ZG_GameManager gameManager;
    protected PlayerKinematics kinematics;
    protected InterpolateState interpolateState;
    protected PlayerSounds playerSounds;
    protected PlayerInputs playerInputs;

    protected bool isFinished = false;
    protected bool isOnGround = false;

    void Awake()
    {
        camFsm = this.gameObject.GetComponent<FiniteStateMachine>();
        interpolateState = this.gameObject.GetComponent<InterpolateState>();
        cameraStates = this.gameObject.GetComponent<ZG_CameraStates>();
        kinematics = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerKinematics>();
        playerInputs = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerInputs>();
        playerSounds = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerSounds>();
    }

    void Start()
    {
    }

	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
	}

    void Update()
    {
	}

    void OnSlideShow()
    {
        camFsm.State = (int)CamStates.slideshow;
    }

    /// <summary>
    /// Switches to the happy camera only when isOnGround is set, clearing both flags; otherwise it
    /// only marks the run finished.
    /// </summary>
    void OnTimeout()
    {
        isFinished = true;
        if (isOnGround)
        {
            isOnGround = false;
            isFinished = false;
            camFsm.State = (int)CamStates.happy;
        }
    }

    void OnFinished()
    {
        isFinished = true;
        camFsm.State = (int)CamStates.newHappy;
    }

    void OnStartSlideShow()
    {
        cameraStates.SendMessage("StartSlideShow");
    }

    void OnSlideTrigger()
    {
        if (gameManager.GameOverType == ZG_GameManager.GameOverTypes.DieVictory)
        {
            InterpolateToState(CamStates.slide, 0.5f);
        }
    }

    void OnSlideTriggerFast()
    {
        if (gameManager.GameOverType == ZG_GameManager.GameOverTypes.DieVictory)
        {
            InterpolateToState(CamStates.slide, 0.2f);
        }
    }

    void OnFollowCamera()
    {
        camFsm.State = (int)CamStates.follow;
    }

    void OnGrabDuringSlide()
    {
        this.gameObject.SendMessage("OnResetPivot");
        InterpolateToState(CamStates.follow, 0.2f);
    }

    void OnPlayerOnGround()
    {
    }

    void OnStartCamera()
    {
        // Assigns only when the state differs, so a camera already in its start state is left
        // alone.
        if (camFsm.State != camFsm.startState)
        {
            camFsm.State = camFsm.startState;
        }
    }

    void OnBonusHit(Bonus.BonusTypes bonusType)
    {
    }

    /// <summary>
    /// Moves to the respawn view only after a DieVictory game over. The OnRespawn broadcast and the
    /// 0.5 second fade-in on the interface happen in every case.
    /// </summary>
    void onFadeOutCompleted()
    {
        if (gameManager.GameOverType == ZG_GameManager.GameOverTypes.DieVictory)
        {
            InterpolateToState(CamStates.respawn, 0.3f);
        }
        LevelRoot.Instance.BroadcastMessage("OnRespawn");
        GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0.5f, null));
    }

    /// <summary>
    /// If an interpolation is under way, its target state is entered at once before the new one
    /// starts. Example: midway to slide, a call for follow over 0.2 sets slide, then stores follow
    /// and 0.2 and enters interpolate again.
    /// </summary>
    protected void InterpolateToState(CamStates camState, float interpolateInTime)
    {
        if (camFsm.State == (int)CamStates.interpolate)
        {
            camFsm.State = interpolateState.NextStateId;
        }
        interpolateState.NextStateId = (int)camState;
        interpolateState.InterpolateInTime = interpolateInTime;
        camFsm.State = (int)CamStates.interpolate;
    }

	public void StartInterpolation ( CamStates camState, float interTime )
	{
	}
}
