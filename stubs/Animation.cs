// Stand-in for the Unity engine's legacy animation and particles: Animation, AnimationState, AnimationClip, WrapMode,
// ParticleSystem (no Unity here; see README). Clips carry no curves, only a name and a length: states keep time
// (normalizedTime grows by speed * deltaTime / length while playing) and particle systems play for their duration.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		// For the host: a clip of that name and length in seconds.
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public int layer;
		public float speed = 1f;
		public float time;
		// Once (and Default) stops at the end with normalizedTime kept at 1; Loop plays on, time growing past the
		// length as in Unity.
		public WrapMode wrapMode;
		internal bool playing;

		public float length { get { return clip.length; } }

		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

		public float normalizedTime
		{
			get { return time / length; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();

		// Instantiate: the copy gets its own states.
		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			base.CopyTo(copy, map);
			((Animation)copy).states = states.ConvertAll(s => s.Copy());
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.name == name)
					{
						return s;
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
				{
					if (s.playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = new AnimationState();
			s.name = newName;
			s.clip = clip;
			s.wrapMode = clip.wrapMode;
			states.Add(s);
		}

		// Plays the default clip.
		public bool Play()
		{
			foreach (AnimationState s in states)
			{
				if (clip != null && s.clip == clip)
				{
					return Play(s.name);
				}
			}
			return false;
		}

		// Stops the other states of its layer; a state already playing goes on, a finished one starts again.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState s in states)
			{
				if (s != state && s.layer == state.layer && s.playing)
				{
					s.playing = false;
					s.time = 0f;
				}
			}
			if (!state.playing && state.time >= state.length)
			{
				state.time = 0f;
			}
			state.playing = true;
			return true;
		}

		// No blending here: the fade is instant, as Play.
		public void CrossFade(string animation, float fadeLength = 0.3f)
		{
			Play(animation);
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public void Rewind(string name)
		{
			this[name].time = 0f;
		}

		// Stopping rewinds, as in Unity.
		public void Stop()
		{
			foreach (AnimationState s in states)
			{
				s.playing = false;
				s.time = 0f;
			}
		}

		// Applies the states' current pose: clips here have no curves, so there is nothing to apply.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}

		internal override void EngineFrame(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.playing)
				{
					continue;
				}
				s.time += s.speed * dt;
				if (s.wrapMode != WrapMode.Loop && s.time >= s.length)
				{
					s.time = s.length;
					s.playing = false;
				}
			}
		}
	}

	public class ParticleSystem : Component
	{
		// Unity's defaults; the host sets them as a scene would.
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		bool playing;
		float playedTime;

		public bool isPlaying { get { return playing && (loop || playedTime < duration); } }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.playing = true;
				p.playedTime = 0f;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.playing = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
		}

		internal override void EngineFrame(float dt)
		{
			if (playing)
			{
				playedTime += dt;
			}
		}
	}
}
