using UnityEngine;

/// <summary>
/// State changes arrive as On* messages through SendMessage. The FSM itself sends OnIdle and
/// OnEndHit back to this component instead of setting State directly.
/// </summary>
[AddComponentMenu("Player/Animations")]
[RequireComponent(typeof(PlayerInputs))]
public class PlayerAnimations : MonoBehaviour
{
	public enum AnimState { Void = -1, Idle=0, Turn=1, Hit=2, Dead=3, LoopStart=4, LoopStartToIdle=5, Jump=6, };

	public Animation playerAnimation;

	protected bool isTimeout = false;
	protected bool isFinished = false;
	protected PlayerInputs inputs;
	protected AnimationsFSM fsm;
	protected PlayerKinematics kinematics;
	protected ZG_GameManager gameManager;

	//Return fsm state
	public AnimState FSMState { get{ return fsm.State; } }

	//Return true when the player has timeouted his challenge
	public bool IsTimeout { get{ return isTimeout; } }

	//Return true when the player has finished his challenge
	public bool IsFinished { get{ return isFinished; } }
	
	//Start the component and reset all values
	private void Start()
	{
		inputs = gameObject.GetComponent<PlayerInputs>();
		kinematics = gameObject.GetComponent<PlayerKinematics>();
		// Needs a GameObject tagged "GameManagers" in the scene when Start runs.
		// FindGameObjectWithTag returns null otherwise.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponentInChildren<ZG_GameManager>();
		fsm = new AnimationsFSM(this, playerAnimation, inputs);
		
		// Start clears only the timeout flag. isFinished is cleared only by OnReset.
		isTimeout = false;
	}
	
	//Update the component values
	private void Update()
	{
		fsm.Update();
	}

	//Return true is the plasyer is in idle state
	public bool IsIdle() { return fsm.State == AnimState.Idle; }
	
	//Set the animator state to a new value
	void OnTurn()
	{
		fsm.State = AnimState.Turn;
	}
	
	//Set the animator state to a new value
	void OnIdle()
	{
		fsm.State = AnimState.Idle;
	}

	//Start gameplay
	void OnStartGameplay()
	{
		fsm.State = AnimState.LoopStartToIdle;
	}

	//Set the animator state to a new value
	void OnHit()
	{	
		fsm.State = AnimState.Hit;
	}

	//Set the animator state to a new value
	void OnDead()
	{
		fsm.State = AnimState.Dead;
	}

	//Return to idle state after hit
	void OnEndHit()
	{
		fsm.State = AnimState.Idle;
	}

	void OnHappySad()
	{
	}

	//Set the animator state to jump
	void OnRespawn()
	{
		fsm.State = AnimState.Jump;
	}

	//Set the challenge to finished
	void OnFinished()
	{
		isFinished = true;
	}

	//Set the challenge to timeout
	void OnTimeout()
	{
		isTimeout = true;
	}
	
	//Reset the animation cycle
	void OnReset()
	{
		// Clears both challenge flags and goes back to the start loop, ready for a new launch.
		isTimeout = false;
		isFinished = false;
		fsm.State = AnimState.LoopStart;
	}

	//Reset the timeout flag
	void OnInitSession()
	{
		// Unlike OnReset, this leaves isFinished and the animation state unchanged.
		isTimeout = false;	
	}

	//Manages the animation state machine
	protected class AnimationsFSM : SBS.Core.FSM.Object<AnimationsFSM, AnimState>
	{
		//Constructor to set the animationcontroller and player input component
		public AnimationsFSM(PlayerAnimations _playerAnimComp, Animation _playerAnim, PlayerInputs _inputs)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;

			//Get inputsComponent
			inputs = _inputs;
			kinematics = inputs.gameObject.GetComponent<PlayerKinematics>();

			//Get sounds components
			playerSounds = inputs.gameObject.GetComponent<PlayerSounds>();
			offgameSoundsManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_OffgameSoundsManager>();
			soundsManager = GameObject.FindGameObjectWithTag("IngameSounds").GetComponent<ZG_SoundsManager>();

			// Layers and speeds are set once, before any state plays. A speed above 1 shortens a
			// clip: Hit1 at 1.28 runs in about 1/1.28 ≈ 78% of its authored length.
			playerAnim["Idle"].layer = 0;
			
			playerAnim["Hit1"].layer = 0;
			playerAnim["Hit1"].speed = 1.28f;
			
			playerAnim["Hit2"].layer = 0;
			playerAnim["Hit2"].speed = 1.26f;
			
			playerAnim["HitLeft"].layer = 0;
			playerAnim["HitLeft"].speed = 1f;
			
			playerAnim["TurnLeft"].layer = 0;
			playerAnim["TurnLeft"].speed = 1.25f;
			
			playerAnim["TurnRight"].layer = 0;
			playerAnim["TurnRight"].speed = 1.25f;
			
			playerAnim["LoopStart"].layer = 0;
			playerAnim["LoopStart"].speed = 1.0f;
			
			playerAnim["LoopStartToStay"].layer = 0;
			playerAnim["LoopStartToStay"].speed = 1.2f;
			
			playerAnim["Dead"].layer = 0;
			playerAnim["Dead"].speed = 1.1f;
			
			//Register all FSM states
			AddState(AnimState.Void, (AnimationsFSM self, float time) => {}, (AnimationsFSM self, float time) => {}, (AnimationsFSM self, float time) => {});
			AddState(AnimState.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(AnimState.Turn, OnTurnEnter, OnTurnExec, OnTurnExit);
			AddState(AnimState.Hit, OnHitEnter, OnHitExec, OnHitExit);
			AddState(AnimState.Dead, OnDeadEnter, OnDeadExec, OnDeadExit);
			AddState(AnimState.LoopStart, OnLoopStartEnter, OnLoopStartExec, OnLoopStartExit);
			AddState(AnimState.LoopStartToIdle, OnLoopStartToIdleEnter, OnLoopStartToIdleExec, OnLoopStartToIdleExit);
			// A respawned ship has no jump clip of its own: it flies on as in idle.
			AddState(AnimState.Jump, OnIdleEnter, OnIdleExec, OnIdleExit);
			
			gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponentInChildren<ZG_GameManager>();
			cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<ZG_CameraManager>();
			// Starts the character in the start loop. This runs after every AddState call so the
			// LoopStart handlers exist.
			State = AnimState.LoopStart;
		}
		
		public Animation PlayerAnim{ get { return playerAnim; } }
		
		//Enter IDLE state
		protected void OnIdleEnter(AnimationsFSM self, float time)
		{
			playerAnim.CrossFade("Idle", 0.3f);
		}	
	
		//Exec IDLE state
		protected void OnIdleExec(AnimationsFSM self, float time)
		{
			
		}

		//Exit IDLE state
		protected void OnIdleExit(AnimationsFSM self, float time)
		{
			
		}

		//Enter Loop start state
		protected void OnLoopStartEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("LoopStart");
		}
		
		//Exec Loop start state
		protected void OnLoopStartExec(AnimationsFSM self, float time)
		{
		}

		//Exit Loop start state
		protected void OnLoopStartExit(AnimationsFSM self, float time)
		{
		}

		//Enter Loop to start state
		protected void OnLoopStartToIdleEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("LoopStartToStay");
			actionTaken = false;
		}
		
		//Exec Loop to start state
		protected void OnLoopStartToIdleExec(AnimationsFSM self, float time)
		{
            // Fires once, at 70% of LoopStartToStay. actionTaken keeps the acceleration message
            // and rocket sound from repeating on every later frame while normalizedTime stays
            // above 0.7. OnLoopStartToIdleEnter clears it again.
            if (playerAnim["LoopStartToStay"].normalizedTime >= 0.7f && !actionTaken)
			{
				actionTaken = true;
				playerAnimComp.gameObject.SendMessage("OnAccelerationStarted");
				playerSounds.SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.RocketStart);
            }
			
            // At 85% the state hands over to Idle. The 0.7 check runs first, so even a frame that
            // jumps straight past 0.85 still starts acceleration before leaving.
            if (playerAnim["LoopStartToStay"].normalizedTime >= 0.85f)
			{
				playerAnimComp.SendMessage("OnIdle");
			}
		}
		
		//Exit Loop to start state
		protected void OnLoopStartToIdleExit(AnimationsFSM self, float time)
		{
		}
		
		//Enter turn state
		protected void OnTurnEnter(AnimationsFSM self, float time)
		{	
			if (kinematics.TurnLeft)
			{
				currentAnimName = "TurnLeft";	
			}
			else
			{
				currentAnimName = "TurnRight";	
			}
			
			
			// The same turn clip is already running, so it is marked as queued rather than cut
			// off. OnTurnExec replays it once the current play reaches its end.
			if(playerAnim.IsPlaying(currentAnimName))
			{
				//Play the animation when it will ends
				queued = true;
			}
			else
			{
				//Play the animation now
				queued = false;
				playerAnim.CrossFade(currentAnimName, 0.2f);
			}
		}
		
		//Exec turn state
		protected void OnTurnExec(AnimationsFSM self, float time)
		{
			if(playerAnim[currentAnimName].normalizedTime >= 1.0f)
			{
				if(queued)
				{
					queued = false;
					// Rewind restarts the queued clip from zero. Otherwise normalizedTime would
					// still be at 1 or more, and the next frame would return to idle at once.
					playerAnim.Rewind(currentAnimName);
					playerAnim.CrossFade(currentAnimName, 0.2f);
				}
				else
				{
					playerAnimComp.gameObject.SendMessage("OnIdle");
				}
			}
		}
		
		//Exit turn state
		protected void OnTurnExit(AnimationsFSM self, float time)
		{
		}
		
		//Enter Hit state
		protected void OnHitEnter(AnimationsFSM self, float time)
		{
			stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
			actionTaken = false;

			//Choose the anim to play
			switch (kinematics.LastCollisionType)
			{
			case PlayerKinematics.CollisionTypes.obstacleFront:
				currentAnimName = "Hit2";
				break;
				
			case PlayerKinematics.CollisionTypes.obstacleLeft:
				currentAnimName = "HitLeft";
				break;
				
			case PlayerKinematics.CollisionTypes.obstacleRight:
				currentAnimName = "HitRight";
				break;
				
			case PlayerKinematics.CollisionTypes.shot:
				// Any shot direction other than center or left plays HitRight.
				if(kinematics.ShotDirection == PlayerKinematics.ShotDirections.center)
				{
					currentAnimName = "Hit1";
				}
				else if (kinematics.ShotDirection == PlayerKinematics.ShotDirections.left)
				{
					currentAnimName = "HitLeft";
				}
				else
				{
					currentAnimName = "HitRight";
				}
				break;
			}
			
			//Play the animation
			playerAnim.Rewind(currentAnimName);
			playerAnim.Play(currentAnimName);
		}
		
		//Exec Hit state
		protected void OnHitExec(AnimationsFSM self, float time)
		{
			//If the animation is finished, set back to idle
			if (playerAnim[currentAnimName].normalizedTime >= 0.9f)
			{
				playerAnimComp.gameObject.SendMessage("OnEndHit");
			}
		}
		
		//Exit Hit state
		protected void OnHitExit(AnimationsFSM self, float time)
		{

		}

		//Enter Dead state
		protected void OnDeadEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("Dead");
		}
		
		//Exec Dead state
		protected void OnDeadExec(AnimationsFSM self, float time)
		{
		}
		
		//Exit Dead state
		protected void OnDeadExit(AnimationsFSM self, float time)
		{
		}

		protected ZG_CameraManager cameraManager;
		protected PlayerAnimations playerAnimComp;
		protected Animation playerAnim;
		protected PlayerSounds playerSounds;
		protected ZG_OffgameSoundsManager offgameSoundsManager;
		protected ZG_SoundsManager soundsManager;
		protected float stateEnterTime = 0;
		protected bool actionTaken;

		protected ZG_GameManager gameManager;
		protected PlayerInputs inputs;
		protected PlayerKinematics kinematics;

		protected bool queued;
		protected string currentAnimName;
	}
}
