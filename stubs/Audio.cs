// Stand-in for the Unity engine's sound: AudioClip, AudioSource (no Unity here; see README). Nothing is heard: a source
// plays for its clip's length in scaled time (for ever when looping), and Play/Stop write "[sound] ..." to Engine.Log.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float clipLength;

		// For the host: a clip stands for a sound file of that name and length in seconds.
		public AudioClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		float sourceVolume = 1f;
		bool playing;
		float playedTime;
		AudioClip playedClip;

		public float volume
		{
			get { return sourceVolume; }
			set { sourceVolume = Mathf.Clamp01(value); }
		}

		public bool isPlaying
		{
			get { return playing && (loop || playedTime < playedClip.length); }
		}

		internal override void EngineAwake()
		{
			if (playOnAwake && clip != null)
			{
				Play();
			}
		}

		internal override void EngineFrame(float dt)
		{
			if (playing)
			{
				playedTime += dt;
			}
		}

		// Plays the clip from its start; with no clip nothing plays.
		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			playing = true;
			playedTime = 0f;
			playedClip = clip;
			Engine.Log.WriteLine("[sound] " + clip.name);
		}

		public void Stop()
		{
			if (isPlaying)
			{
				Engine.Log.WriteLine("[sound] stop " + playedClip.name);
			}
			playing = false;
		}
	}
}
