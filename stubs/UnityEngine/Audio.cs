// Stand-in for Unity's engine: audio clips, sources and mixers. No sound is made: a source keeps its
// settings and knows, from game time, whether its clip is still playing.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_samples;
		int m_frequency;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = lengthSamples;
			clip.m_frequency = frequency;
			return clip;
		}

		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
	}

	public sealed class AudioSource : Behaviour
	{
		// Play state is not copied by Instantiate. The clip position is m_position at m_anchorTime; while
		// playing it moves on at pitch times game time.
		[NonSerialized] bool m_playing;
		[NonSerialized] bool m_paused;
		[NonSerialized] float m_position;
		[NonSerialized] float m_anchorTime;
		float m_pitch = 1f;

		public AudioClip clip { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float panStereo { get; set; }
		public bool loop { get; set; }
		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float pitch
		{
			get { return m_pitch; }
			set { Anchor(Elapsed()); m_pitch = value; }
		}

		// Playing from Play() until Stop() or Pause(), or until a non-looping clip has run its length.
		public bool isPlaying
		{
			get { return m_playing && !m_paused && clip != null && (loop || Elapsed() < clip.length); }
		}

		public float time
		{
			get
			{
				if (clip == null || clip.length <= 0f)
				{
					return 0f;
				}
				float t = Elapsed();
				return loop ? t % clip.length : Math.Min(t, clip.length);
			}
			set { Anchor(value); }
		}

		// Without a clip Unity plays nothing.
		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			m_playing = true;
			m_paused = false;
			Anchor(0f);
		}

		public void Stop()
		{
			m_playing = false;
			m_paused = false;
			Anchor(0f);
		}

		public void Pause()
		{
			if (!m_playing || m_paused)
			{
				return;
			}
			Anchor(Elapsed());
			m_paused = true;
		}

		public void UnPause()
		{
			if (!m_paused)
			{
				return;
			}
			m_paused = false;
			Anchor(m_position);
		}

		float Elapsed()
		{
			if (!m_playing || m_paused)
			{
				return m_position;
			}
			return m_position + (Time.time - m_anchorTime) * m_pitch;
		}

		void Anchor(float position)
		{
			m_position = position;
			m_anchorTime = Time.time;
		}
	}
}

namespace UnityEngine.Audio
{
	// Exposed parameters are made when first set; the stand-in accepts any name.
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

		// Stand-in only: Unity loads mixers as assets.
		public AudioMixer() { }

		public bool SetFloat(string name, float value)
		{
			m_floats[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return m_floats.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
		// Stand-in only: Unity loads groups with their mixer asset.
		public AudioMixerGroup(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public AudioMixer audioMixer { get; private set; }
	}
}
