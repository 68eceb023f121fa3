using UnityEngine;

/// <summary>
/// Per-level settings, beside LevelRoot on the level's "Root".
/// </summary>
public class LevelSettings : MonoBehaviour
{
	public float playerMaxEnergy = 100.0f;
}
