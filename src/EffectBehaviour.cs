using UnityEngine;

/// <summary>
/// Added by EffectsManager to each pooled effect. Spawn and SpawnInPoint place the effect and play
/// its particle systems; once none of them plays any more the effect goes back to the pool.
/// </summary>
public class EffectBehaviour : MonoBehaviour
{
	public class EffectSpawnParameters
	{
		public Transform spawnTransform;
		public Vector3 offset;
		public bool parentToTransform;

		public EffectSpawnParameters(Transform _spawnTransform, Vector3 _offset, bool _parentToTransform)
		{
			spawnTransform = _spawnTransform;
			offset = _offset;
			parentToTransform = _parentToTransform;
		}
	}

	public EffectsManager.EffectType effectType;

	protected ParticleSystem[] particles;
	protected bool isPlaying = false;

	void Awake()
	{
		particles = gameObject.GetComponentsInChildren<ParticleSystem>();

		// A pooled effect waits silent until it is spawned.
		foreach (ParticleSystem particle in particles)
		{
			particle.Stop();
		}
	}

	private void Spawn(EffectSpawnParameters sp)
	{
		if (sp.parentToTransform)
		{
			transform.parent = sp.spawnTransform;
		}
		transform.position = sp.spawnTransform.position + sp.offset;

		PlayParticles();
	}

	private void SpawnInPoint(Vector3 point)
	{
		transform.position = point;

		PlayParticles();
	}

	protected void PlayParticles()
	{
		foreach (ParticleSystem particle in particles)
		{
			particle.Play();
		}
		isPlaying = true;
	}

	void Update()
	{
		if (!isPlaying)
			return;

		foreach (ParticleSystem particle in particles)
		{
			if (particle.isPlaying)
				return;
		}

		isPlaying = false;
		EffectsManager.Instance.EffectFinshed(gameObject);
	}
}
