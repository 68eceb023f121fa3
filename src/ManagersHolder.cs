using UnityEngine;

/// <summary>
/// On the parent of "Interface" and "GameManagers": kept across level loads. While a level runs it
/// sits under the level's root (LevelRoot.Initialize); before a new level loads it goes back to the
/// top of the scene, so the old level's destruction does not take it along.
/// </summary>
public class ManagersHolder : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void OnLoadNewLevel()
	{
		transform.parent = null;
	}
}
