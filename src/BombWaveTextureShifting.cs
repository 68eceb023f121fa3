/*
 * Scrolls the _MainTex offset of one material along U and another along V. Each frame moves the
 * offset by speed times master delta time, and each summed coordinate is passed through
 * SBSMath.Frac before being written back.
 */
using UnityEngine;
using SBS.Math;

public class BombWaveTextureShifting : MonoBehaviour
{
	public Material uShiftingMaterial;
	public Material vShiftingMaterial;
	public float uShiftingSpeed = 1;
	public float vShiftingSpeed = 1;

	void Update () {
		if (uShiftingMaterial != null)
		{
			// The U material gets a zero V step and the V material a zero U step. A null material
			// is skipped.
			ApplyTextureShifting(uShiftingMaterial, uShiftingSpeed, 0);
		}

		if (vShiftingMaterial != null)
		{
			ApplyTextureShifting(vShiftingMaterial, 0, vShiftingSpeed);
		}
	}

	void ApplyTextureShifting(Material material, float uSpeed, float vSpeed)
	{
		float u = uSpeed * TimeManager.Instance.MasterSource.DeltaTime;
		float v = vSpeed * TimeManager.Instance.MasterSource.DeltaTime;

		Vector2 uvFrac = new Vector2(u, v);
		
		uvFrac.x = SBSMath.Frac(material.GetTextureOffset("_MainTex").x + uvFrac.x);
		uvFrac.y = SBSMath.Frac(material.GetTextureOffset("_MainTex").y + uvFrac.y);
		
		material.SetTextureOffset("_MainTex", uvFrac);
	}
}
