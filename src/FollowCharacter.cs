using UnityEngine;

/// <summary>
/// The camera's follow state. The camera keeps behind and above the player at offset and looks at
/// a point lookAtOffset from it. The point it follows (the pivot) keeps the player's z exactly and
/// trails its sideways and vertical moves by pivotSmoothTime; OnResetPivot snaps it back onto the
/// player, so the camera is back at its follow offset. Shakes (StartShakeCamera) move the camera
/// while in this state and die out after their duration.
/// </summary>
public class FollowCharacter : MonoBehaviour
{
	/// <summary>
	/// The same shake parameters as ZG_CameraStates.ShakeData; without a smooth time the shake
	/// jumps straight to its strength.
	/// </summary>
	public class ShakeData : ZG_CameraStates.ShakeData
	{
		public ShakeData(float _duration, float _noise) : base(_duration, _noise, 0.0f)
		{
		}

		public ShakeData(float _duration, float _noise, float _smoothTime) : base(_duration, _noise, _smoothTime)
		{
		}
	}

	public Vector3 offset = new Vector3(0.0f, 2.0f, -8.0f);
	public Vector3 lookAtOffset = new Vector3(0.0f, 1.0f, 10.0f);
	public float pivotSmoothTime = 0.25f;

	protected GameObject player;

	protected Vector3 pivot;
	protected float pivotVelocityX;
	protected float pivotVelocityY;

	protected bool shakeCameraActive;
	protected float shakeStartTime;
	protected ShakeData currentShakeData;
	protected float noiseStrength;
	protected float noiseStrengthVel;
	protected Vector3 noise = Vector3.zero;

	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player");
	}

	// The pose the follow state holds with the pivot on the player.
	public void GetFollowPose(out Vector3 position, out Quaternion rotation)
	{
		Vector3 target = player.transform.position;
		position = target + offset;
		rotation = Quaternion.LookRotation(target + lookAtOffset - position);
	}

	public void OnFollowCameraEnter(float time)
	{
		OnResetPivot();
	}

	public void OnFollowCameraExec(float time)
	{
		if (TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}

		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		Vector3 target = player.transform.position;

		pivot.x = Mathf.SmoothDamp(pivot.x, target.x, ref pivotVelocityX, pivotSmoothTime, Mathf.Infinity, deltaTime);
		pivot.y = Mathf.SmoothDamp(pivot.y, target.y, ref pivotVelocityY, pivotSmoothTime, Mathf.Infinity, deltaTime);
		pivot.z = target.z;

		if (shakeCameraActive)
		{
			ShakeCamera(deltaTime);
		}

		Vector3 position = pivot + offset;
		transform.rotation = Quaternion.LookRotation(pivot + lookAtOffset - position);
		transform.position = position + noise * noiseStrength;
	}

	public void OnResetPivot()
	{
		pivot = player.transform.position;
		pivotVelocityX = 0.0f;
		pivotVelocityY = 0.0f;
	}

	public void StartShakeCamera(ShakeData sData)
	{
		// A weaker shake does not cut a stronger one that is still running.
		if (shakeCameraActive && sData.noise < currentShakeData.noise)
		{
			return;
		}

		currentShakeData = sData;
		shakeStartTime = TimeManager.Instance.MasterSource.TotalTime;
		shakeCameraActive = true;
	}

	protected void ShakeCamera(float deltaTime)
	{
		float elapsed = TimeManager.Instance.MasterSource.TotalTime - shakeStartTime;

		if (elapsed >= currentShakeData.duration)
		{
			StopShakeCamera();
			return;
		}

		if (currentShakeData.smoothTime > 0)
		{
			noiseStrength = Mathf.SmoothDamp(noiseStrength, currentShakeData.noise, ref noiseStrengthVel, currentShakeData.smoothTime, 300, deltaTime);
		}
		else
		{
			noiseStrength = currentShakeData.noise;
		}

		// The noise direction wanders towards a new random direction each frame.
		noise += (Random.onUnitSphere - noise) * Mathf.Clamp01(deltaTime * 8.0f);
	}

	protected void StopShakeCamera()
	{
		shakeCameraActive = false;
		noiseStrength = 0;
		noiseStrengthVel = 0;
		noise = Vector3.zero;
	}
}
