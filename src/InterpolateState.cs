using UnityEngine;

/// <summary>
/// The camera's interpolate state. On entering it takes the camera's pose and InterpolateInTime;
/// over that time it blends the camera to the follow pose (FollowCharacter), then sets the camera's
/// machine to NextStateId. A time of 0 or less hands over on the first exec.
/// </summary>
public class InterpolateState : MonoBehaviour
{
	public int NextStateId;
	public float InterpolateInTime;

	protected FiniteStateMachine camFsm;
	protected FollowCharacter followCharacter;

	protected Vector3 startPosition;
	protected Quaternion startRotation;
	protected float enterTime;
	protected float duration;

	void Awake()
	{
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
		followCharacter = gameObject.GetComponent<FollowCharacter>();
	}

	public void OnInterpolateCameraEnter(float time)
	{
		startPosition = transform.position;
		startRotation = transform.rotation;
		enterTime = time;
		duration = InterpolateInTime;
	}

	public void OnInterpolateCameraExec(float time)
	{
		if (TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}

		float t = 1.0f;
		if (duration > 0)
		{
			t = Mathf.Clamp01((time - enterTime) / duration);
		}

		Vector3 targetPosition;
		Quaternion targetRotation;
		followCharacter.GetFollowPose(out targetPosition, out targetRotation);

		transform.position = startPosition + (targetPosition - startPosition) * t;
		transform.rotation = Quaternion.Slerp(startRotation, targetRotation, t);

		if (t >= 1.0f)
		{
			camFsm.State = NextStateId;
		}
	}
}
