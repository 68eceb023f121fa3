using UnityEngine;
#pragma warning disable 0108

[AddComponentMenu("Image Effects/Sepia Tone")]
[ExecuteInEditMode]
public class SepiaToneEffect : ImageEffectBase
{
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture source, RenderTexture destination) {
		// The material's shader does all the work; this only routes the frame through it.
		Graphics.Blit (source, destination, material);
	}
}
