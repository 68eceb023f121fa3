// Stand-in for Unity's stock image-effect helpers (Standard Assets): ImageEffectBase and ImageEffects, written from
// their callers SepiaToneEffect, TwirlEffect and VortexEffect (no Unity here; see README).
using UnityEngine;

// An image effect on a camera: a shader, and a material made from it when first needed. Without a (supported) shader
// the effect turns itself off at Start.
public class ImageEffectBase : MonoBehaviour
{
	public Shader shader;
	private Material effectMaterial;

	protected void Start()
	{
		if (shader == null || !shader.isSupported)
		{
			enabled = false;
		}
	}

	protected Material material
	{
		get
		{
			if (effectMaterial == null)
			{
				effectMaterial = new Material(shader);
			}
			return effectMaterial;
		}
	}
}

public class ImageEffects
{
	// Hands the material the rotation by -angle degrees about z as "_RotationMatrix" and the centre and radius as
	// "_CenterRadius" (x, y = centre; z, w = radius), then renders source into destination through it.
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius)
	{
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, -angle), Vector3.one);
		material.SetMatrix("_RotationMatrix", rotationMatrix);
		material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
		Graphics.Blit(source, destination, material);
	}
}
