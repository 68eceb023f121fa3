/*
 * Plays particle systems and audio clips on request, through public methods that take a name, an
 * index or a comma-separated index pair. Each sound is played by assigning a clip to one of the
 * configured sources and handing that source to SoundsManager.Instance.PlaySource. Awake prepares
 * the sources so that they stay silent until asked.
 */
using System;
using UnityEngine;
using DALTETEC.Core;
#pragma warning disable 0108

[ExecuteInEditMode]
public class AnimEvents : MonoBehaviour
{
	public ParticleSystem[] emitters;
	public AudioSource[] audioSources;
	public AudioSource singleSource;

	public AudioClip[] audioClips;
	public AudioClip singleClip;

	// Use this for initialization
	void Awake ()
	{

		// Forces full volume and one-shot playback, so a source only sounds when one of the play
		// methods starts it.
		if (audioSources != null) {
			foreach (AudioSource s in audioSources) {
				s.volume = 1.0f;
				s.playOnAwake = false;
				s.loop = false;
			}
		}
		
		if (singleSource != null) {
			singleSource.volume = 1.0f;
			singleSource.loop = false;
			singleSource.playOnAwake = false;
		}
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	public void PlayEmitter (string name)
	{
		foreach (ParticleSystem emitter in emitters) {
			// Matches on the GameObject name, so every emitter sharing that name plays.
			if (emitter.name == name) {
				emitter.Play ();
			}
		}
	}

	public void PlayRandomClip ()
	{

		if (audioSources != null) {
			foreach (AudioSource source in audioSources) {
				if (!source.isPlaying) {
					// The integer Range excludes its upper bound, giving an index from 0 to
					// Length-1; if every source is busy, nothing plays.
					source.clip = audioClips [UnityEngine.Random.Range (0, audioClips.Length)];
					SoundsManager.Instance.PlaySource (source);
					return;
				}
			}
		}
				
	}

	public void PlaySingleClip ()
	{
		if (singleSource != null) {
			singleSource.clip = singleClip;
			SoundsManager.Instance.PlaySource (singleSource);
		}
	}

	public void PlaySound (int clipIndex)
	{
		foreach (AudioSource source in audioSources) {
			source.clip = audioClips [clipIndex];
			
			SoundsManager.Instance.PlaySource (source);
		}
	}

	public void PlaySourceSound (string SourceClip)
	{
		// For "2,5", source 2 gets clip 5; a part that fails to parse becomes 0.
		string[] split = SourceClip.Split ((",").ToCharArray (), System.StringSplitOptions.RemoveEmptyEntries);
		int[] data = new int[split.Length];
	
		for (int i = 0; i < data.Length; i++) {
			int.TryParse (split [i], out data [i]);
		}

		audioSources [data [0]].clip = audioClips [data [1]];

		SoundsManager.Instance.PlaySource (audioSources [data [0]]);
	}

	void OnReset ()
	{
		foreach (ParticleSystem emitter in emitters) {
			emitter.Stop ();
		}
	}
}
