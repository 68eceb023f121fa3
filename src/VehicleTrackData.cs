using UnityEngine;

/// <summary>
/// Where an object is along the level's track. The track runs along +Z from the level's "Start"
/// object, so the track position is the distance on Z from it.
/// </summary>
public class VehicleTrackData : MonoBehaviour
{
	protected Transform trackStart = null;

	public float TrackPosition
	{
		get
		{
			// The start is looked up on first use when OnPostInit has not run yet.
			if (null == trackStart)
				OnPostInit();

			return transform.position.z - trackStart.position.z;
		}
	}

	/// <summary>
	/// Finds the track's start, the object named "Start" in the level.
	/// </summary>
	void OnPostInit()
	{
		trackStart = GameObject.Find("Start").transform;
	}
}
