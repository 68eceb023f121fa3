using UnityEngine;

/// <summary>
/// On each level's "Root". Initialize, called when the level starts, puts the kept managers'
/// holder under the root, so the root's BroadcastMessage reaches the interface and the managers as
/// well as the level's objects.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	protected static LevelRoot instance = null;
	public static LevelRoot Instance { get { return instance; } }

	void Awake()
	{
		instance = this;
	}

	public void Initialize()
	{
		GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = transform;
	}
}
