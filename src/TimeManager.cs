using UnityEngine;
using DALTETECUtils.TimeManagementUtils;

/// <summary>
/// Holds the master time source that game scripts read instead of Time.deltaTime, so pausing it
/// stops them. The source advances in this Update, so game scripts see this frame's values when
/// this component updates before them.
/// </summary>
public class TimeManager : MonoBehaviour
{
	protected static TimeManager instance = null;
	public static TimeManager Instance { get { return instance; } }

	protected TimeSource masterSource = new TimeSource();
	public TimeSource MasterSource { get { return masterSource; } }

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		masterSource.Update(Time.deltaTime);
	}
}
