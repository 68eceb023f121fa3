/*
 * Drives the main camera through a slideshow, an idle state and two "happy" end-of-level states,
 * using fields shared between each state's Enter, Exec and Exit methods. Each Enter method resets
 * the fields its Exec reads, such as stateEnterTime, the slideshow index or the player offset.
 * Each Exec method returns early while the master time source is paused. The happy states follow
 * the player at a drifting offset, fade out after two seconds and broadcast GoToOffgame after
 * four. A priority-based shake adds eased random noise on top of that offset.
 */
using DALTETEC.Math;
using UnityEngine;
using System.Collections.Generic;

using DALTETECUtils.TimeManagementUtils;

public class ZG_CameraStates : MonoBehaviour
{
	/// <summary>
	/// Settings for one camera shake: duration is in seconds of master total time, noise is the
	/// strength that noiseStrength moves toward, and a smoothTime of 0 or less makes the strength
	/// jump straight to noise.
	/// </summary>
	public class ShakeData {
		public float duration;
		public float noise;
		public float smoothTime;

		public ShakeData( float _duration, float _noise, float _smoothTime ) {
			this.duration = _duration;
			this.noise = _noise;
			this.smoothTime = _smoothTime;
		}
	}

	protected ZG_GameManager gameManager;
	protected ZG_Interface interfaces;
	protected Camera cameraRef;

	protected int[] slideShowCameras;
	protected int slideShowIdx;

	protected GameObject player;


	protected bool canStart;
	protected bool interfacePlayPressed;

	protected float startRotationX;
	protected float startRotationY;

	protected bool cameraLocked;


	protected bool noiseActive;
	/// <summary>
	/// A value of -1 marks that no timed state has been entered; the happy Exec timers only fire
	/// while this is above 0, so OnReset resetting it to -1 stops them.
	/// </summary>
	protected float stateEnterTime = -1.0f;
	protected float noiseFactor = 0.35f;
	/// <summary>
	/// Current shake direction, eased toward random unit vectors; the happy camera adds it to its
	/// position scaled by noiseStrength.
	/// </summary>
	protected Vector3 noise = DALTETECVector3.zero;
	protected List<Vector3> zoomNoiseMap;
	protected float zoomNoiseTime;
	protected int zoomNoiseIndex;

	protected bool actionTaken;
	protected bool fadeStarted;

	protected Transform prevTransform;
	protected Transform startTransform;
	protected Vector3 prevIdlePosition;
	protected Quaternion prevIdleRotation;

	protected Transform secondCameraTransform;
	protected Quaternion prevTargetRotation;

	protected float maxFov		= 47;
	protected float minFov		= 44.5f;

	protected float happyX		= 0;

	private Animation slideShowRefAnim;

	protected float slideShowEnterTime = -1.0f;

	protected Vector3 playerOffset;

	protected float noiseStrength;
	protected float noiseStrengthVel;
	protected float noiseTarget;

	protected bool shakeCameraActive;
	protected float shakeStartTime;

	protected ShakeData currentShakeData;


	public Vector3 happySourceOffset = Vector3.zero;
	public Vector3 happyTargetOffset = Vector3.zero;

	// notifications

	private void OnChangeNoiseFactor( float newNoiseFactor )
	{
		noiseFactor = newNoiseFactor;
	}

	/// <summary>
	/// Builds zoomNoiseMap as groups of three random XY offsets, each followed by the negation of
	/// that group's sum, so every run of four entries adds up to zero.
	/// </summary>
	private void StartCameraNoise()
	{
		noiseActive = true;
		noiseFactor = 0.35f;


		zoomNoiseMap.Clear();

		Vector3 sum = new Vector3( 0f, 0f, 0f );
		// For i from 0 to 29, a closing entry is inserted at i = 3, 6, …, 27 (9 times), plus one
		// after the loop: 30 + 9 + 1 = 40 entries, in ten groups of four.
		for ( int i = 0; i < 30; i++ )
		{
			if ( i > 0 && i % 3 == 0 )
			{
				zoomNoiseMap.Add( -sum );
				sum = new Vector3( 0f, 0f, 0f );
			}

			// Zeroing z and normalizing keeps the direction in the camera plane; the random scale
			// then gives a length between 0 and 1.
			Vector3 val = Random.onUnitSphere;
			val.z = 0f;
			val.Normalize();
			val = val * Random.Range( 0f, 100f ) * 0.01f;
			zoomNoiseMap.Add( val );

			sum += val;
		}

		zoomNoiseMap.Add( -sum );

		zoomNoiseTime = 0f;
		zoomNoiseIndex = 0;
	}

	private void StopCameraNoise()
	{
		noiseActive = false;
	}

	private void OnReset()
	{
		animation.Stop();

		stateEnterTime = -1.0f;
		prevTransform = startTransform;

		Screen.showCursor = true;
	}

	private void SetSecondCameraTransform( Transform newTransform )
	{
		secondCameraTransform = newTransform;
	}

	private void OnInterfacePlayPressed()
	{
		interfacePlayPressed = true;
	}

	private void LockCamera()
	{
		cameraLocked = true;
	}

	private void UnlockCamera()
	{
		cameraLocked = false;
	}

	// supporting functions
	private float MyCube( float num )
	{
		return num * num * num;
	}

	/// <summary>
	/// Cubic Bezier between a and d with b and c as control points: t = 0 gives a, t = 1 gives d,
	/// and t = 0.5 gives (a + 3b + 3c + d) / 8.
	/// </summary>
	private Vector3 CubicInt( Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t )
	{
		float t2 = 1.0f - t;
		return a * MyCube(t2) + b * 3.0f * t2 * t2 * t + c * 3.0f * t * t * t2 + d * MyCube( t );
	}

	/// <summary>
	/// Releases the slideshow that OnSlideshowCameraEnter froze: restores speed 1 on every clip and
	/// sets canStart, which lets OnSlideshowCameraExec begin copying and advancing clips.
	/// </summary>
	private void StartSlideShow()
	{
		canStart = true;

		for (int i = 0; i <= slideShowCameras.Length - 1; i++)
		{
			slideShowRefAnim["camera_show_" + (i + 1)].speed = 1.0f;
		}

		slideShowRefAnim.Play("camera_show_" + slideShowCameras[slideShowIdx]);
	}

	public void OnSlideshowCameraEnter( float time )
	{
		slideShowIdx = 0;

		// The integer overload excludes the upper bound, so only cases 0, 1 and 2 occur, each an
		// ordering of clips 1 to 4.
		switch ( Random.Range(0, 3) )
		{
			case 0:
				slideShowCameras = new int[] { 1, 2, 3, 4 };
				break;
			case 1:
				slideShowCameras = new int[] { 2, 1, 4, 3 };
				break;
			case 2:
				slideShowCameras = new int[] { 3, 4, 2, 1 };
				break;
		}

		// Speed 0 plus Sample poses the reference object at the first frame of the chosen clip and
		// holds it there until StartSlideShow.
		for (int i = 0; i <= slideShowCameras.Length - 1; i++)
		{
			slideShowRefAnim["camera_show_" + (i + 1)].speed = 0.0f;
		}

		slideShowRefAnim.Play("camera_show_" + slideShowCameras[slideShowIdx]);
		slideShowRefAnim.Sample();

		stateEnterTime = time;
	}

	public void OnSlideshowCameraExec( float time )
	{
	if ( TimeManager.Instance.MasterSource.IsPaused )
		{
			return;
		}



		// canStart is only set by StartSlideShow, so until then the camera keeps its current pose.
		if (!canStart || TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}

		transform.position = slideShowRefAnim.transform.position;
		// Position is copied in world space but rotation in local space; the two only match if the
		// reference object has no rotated parent.
		transform.rotation = slideShowRefAnim.transform.localRotation;

		// Checking for 0.995 instead of 1 switches clips just before the end, so the camera does
		// not hold the last frame; the index wraps back to 0 after the last clip.
		if ( slideShowRefAnim["camera_show_" + slideShowCameras[slideShowIdx]].normalizedTime >= 0.995f )
		{
			slideShowIdx++;

			if ( slideShowIdx >= slideShowCameras.Length)
			{
				slideShowIdx = 0;
			}

			slideShowRefAnim.Play("camera_show_" + slideShowCameras[slideShowIdx]);
		}

		// interfacePlayPressed is cleared here only on the tutorial branch; otherwise it stays set
		// until OnSlideshowCameraExit.
		if ( Input.GetKeyDown( "space" ) || interfacePlayPressed )
		{
			if (interfaces.TutorialVisible)
			{
				interfacePlayPressed = false;
				interfaces.SendMessage("BtPlayTutorialPressed");
			}
			else
			{
				gameManager.SendMessage( "StartGameplay" );
				LevelRoot.Instance.BroadcastMessage( "OnFollowCamera" );

				interfaces.SendMessage( "RemovePopup" );
				interfaces.SendMessage( "SetTfClickToStartVisibility", false);
			}
		}
	}

	public void OnSlideshowCameraExit( float time )
	{
		interfacePlayPressed = false;
	}

	public void OnIdleCameraEnter( float time )
	{
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	public void OnIdleCameraExec( float time )
	{
	if ( TimeManager.Instance.MasterSource.IsPaused )
		{
			return;
		}
	}

	public void OnIdleCameraExit( float time )
	{

	}

	/// <summary>
	/// The time passed in is stored as stateEnterTime, while OnHappyCameraExec measures elapsed
	/// time against the master source's TotalTime, so both must use the same clock.
	/// </summary>
	public void OnHappyCameraEnter( float time )
	{
		actionTaken = false;
		fadeStarted = false;

		stateEnterTime = time;

		transform.position += new Vector3(0, 0, 1);

		// The offset is taken after the 1-unit z push, so the camera keeps that pushed position
		// relative to the player.
		playerOffset = transform.position - player.transform.position;

		ShakeData sData = new ShakeData( 5.0f, 0.6f, 2.0f );
		StartHappyShakeCamera( sData );

		GameObject.FindGameObjectWithTag("Player").SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.RocketStart);
	}

	
	public void OnHappyCameraExec( float time )
	{
	if ( TimeManager.Instance.MasterSource.IsPaused )
		{
			return;
		}



		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = Time.deltaTime;

		float endTime = 4;
		float fadeTime = 2;

		// update camera position
		transform.position = player.transform.position + playerOffset + noise * noiseStrength;

		// The height offset drops by 0.1 per second while above 0.5, and the z offset rises by 0.9
		// per second while below -0.5, so each stops close to its limit. For example, a y offset
		// of 1.5 takes about 10 seconds to reach 0.5.
		if ( playerOffset.y > 0.5f )
		{
			playerOffset.y -= deltaTime * 0.1f;
		}

		if ( playerOffset.z < -0.5f )
		{
			playerOffset.z += deltaTime * 0.9f;
		}

		// start fade
		if ( ( totalTime - stateEnterTime ) > fadeTime && !fadeStarted && stateEnterTime > 0 )
		{
			// Runs once at two seconds, guarded by fadeStarted, starting a 0.8-second fade-out;
			// GoToOffgame follows at four seconds, guarded by actionTaken.
			GameObject.FindGameObjectWithTag("Player").SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.RocketStart);
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.8f, null));

			fadeStarted = true;
		}

		// action timer
		if ( ( totalTime - stateEnterTime ) > endTime && !actionTaken && stateEnterTime > 0 )
		{
			actionTaken = true;

			LevelRoot.Instance.BroadcastMessage( "GoToOffgame" );
		}

		// The shake only advances while this state runs; ShakeCamera ends it after the 5 seconds
		// set on enter.
		if ( shakeCameraActive )
			ShakeCamera( deltaTime );
	}

	public void OnHappyCameraExit( float time )
	{

	}

	// new happy camera functions

	public void OnNewHappyCameraEnter( float time )
	{
		actionTaken = false;
		fadeStarted = false;

		stateEnterTime = time;

		transform.position += new Vector3(0, 0, 1);

		playerOffset = transform.position - player.transform.position;

		ShakeData sData = new ShakeData( 5.0f, 0.6f, 2.0f );
		StartHappyShakeCamera( sData );

		GameObject.FindGameObjectWithTag("Player").SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.RocketStart);
	}

	/// <summary>
	/// Runs the same offset drift and timers as OnHappyCameraExec, but does not set the camera
	/// position or call ShakeCamera.
	/// </summary>
	public void OnNewHappyCameraExec( float time )
	{
	if ( TimeManager.Instance.MasterSource.IsPaused )
		{
			return;
		}



		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = Time.deltaTime;

		float endTime = 4;
		float fadeTime = 2;

		if ( playerOffset.y > 0.5f )
		{
			playerOffset.y -= deltaTime * 0.1f;
		}

		if ( playerOffset.z < -0.5f )
		{
			playerOffset.z += deltaTime * 0.9f;
		}

		// start fade
		if ( ( totalTime - stateEnterTime ) > fadeTime && !fadeStarted && stateEnterTime > 0 )
		{
			GameObject.FindGameObjectWithTag("Player").SendMessage("PlayPlayerSound", PlayerSounds.PlayerSoundType.RocketStart);
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeOut, 0.8f, null));

			fadeStarted = true;
		}

		// action timer
		if ( ( totalTime - stateEnterTime ) > endTime && !actionTaken && stateEnterTime > 0 )
		{
			actionTaken = true;

			LevelRoot.Instance.BroadcastMessage( "GoToOffgame" );
		}
	}

	public void OnNewHappyCameraExit( float time )
	{

	}

	// others happy functions

	private void StartHappyShakeCamera( ShakeData sData )
	{
		// if an higher priority shake is active stop the new one
		if ( shakeCameraActive && sData.noise < currentShakeData.noise )
			return;

		// A new shake with noise equal to the active one's noise replaces it and restarts its
		// timer.
		currentShakeData = sData;

		shakeStartTime = TimeManager.Instance.MasterSource.TotalTime;
		shakeCameraActive = true;
	}

	private void ShakeCamera( float deltaTime )
	{
		// update noise strength
		if ( TimeManager.Instance.MasterSource.TotalTime - shakeStartTime <= currentShakeData.duration )
		{
			if ( currentShakeData.smoothTime > 0 )
			{
				// SmoothDamp moves strength toward the target, with a maximum speed of 300 per
				// second, using noiseStrengthVel as its velocity state; for the happy shake it
				// approaches 0.6 over roughly 2 seconds.
				noiseStrength = Mathf.SmoothDamp( noiseStrength, currentShakeData.noise, ref noiseStrengthVel, currentShakeData.smoothTime, 300, deltaTime );
			}
			else
			{
				noiseStrength = currentShakeData.noise;
			}

			if( noiseStrength > 0 )
			{
				Vector3 nVal = Random.onUnitSphere;
				// Moves noise a fraction deltaTime × 8 of the way toward a random unit vector each
				// frame, for example about 0.13 at 60 fps, which gives a smoothed jitter.
				noise += ( nVal - noise ) * ( deltaTime * 8.0f );
			}
			else
			{
				noise = DALTETECVector3.zero;
			}
		}

		// stop the shake once its duration is over
		if ( TimeManager.Instance.MasterSource.TotalTime - shakeStartTime >= currentShakeData.duration )
		{
			// At exactly the duration, this frame both updates the noise and stops the shake.
			StopShakeCamera();
		}
	}

	private void StopShakeCamera()
	{
		// Resetting to zero data means any later shake passes the priority check, since its noise
		// cannot be below 0 unless negative.
		currentShakeData = new ShakeData( 0, 0, 0 );
		noiseStrength = 0;
		noise = DALTETECVector3.zero;
		shakeCameraActive = false;
	}

	private void Awake()
	{
		cameraRef = gameObject.GetComponent<Camera>();

		// Throws if no object tagged SlideshowRef exists, or if that object has no Animation
		// component, when the slideshow methods use it.
		slideShowRefAnim = GameObject.FindGameObjectWithTag("SlideshowRef").GetComponent<Animation>();

		startRotationX = transform.localEulerAngles.x;
		startRotationY = transform.localEulerAngles.y;

		zoomNoiseMap = new List<Vector3>();

		prevIdlePosition = transform.position;
		prevIdleRotation = transform.rotation;
	}

	private void Start()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_Interface>();

		player = GameObject.FindGameObjectWithTag("Player");
	}

	/// <summary>
	/// gameManager is assigned only here, so OnSlideshowCameraExec needs this message before Play
	/// is pressed outside the tutorial.
	/// </summary>
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
	}
}
