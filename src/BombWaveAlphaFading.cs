/*
 * Fades the _TintColor alpha of every listed material linearly, as 1 − lifeTime / fadeOutTime, on
 * TimeManager's master delta time. With a fadeOutTime of 1.5 s, alpha is 0.5 at 0.75 s, and it
 * keeps falling below zero afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

public class BombWaveAlphaFading : MonoBehaviour
{
	public List<Material> materialsToFade = new List<Material>();

	protected float fadeOutTime;
	protected float lifeTime;

	protected float alphaCoeff = 1;

	public float FadeOutTime {
		set {
			fadeOutTime = value;
			alphaCoeff = 1.0f / fadeOutTime;
		}
	}
	
	void Update () {
		lifeTime += TimeManager.Instance.MasterSource.DeltaTime;

		float alpha = 1 - alphaCoeff*lifeTime;

		for (int i=0; i<materialsToFade.Count; ++i)
		{
			Color matColor =  materialsToFade[i].GetColor("_TintColor");
			matColor.a = alpha;
			materialsToFade[i].SetColor("_TintColor", matColor);
		}
	}
}
