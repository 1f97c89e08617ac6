using System;
using System.Collections.Generic;
using UnityEngine;

namespace Audio
{
	/// <summary>
	/// An event of the library: its samples, the play mode that picks one per play, and how its
	/// playing instances behave (music or effect, fixed, fades, looping).
	/// </summary>
	public class AudioEvent : ScriptableObject
	{
		public enum PlayModeType
		{
			Simple,
			Random,
			Sequential
		}

		/// <summary>
		/// One sample of the event with its own volume and pitch; Parameter is its weight in the
		/// random mode and its number of plays in the sequential mode.
		/// </summary>
		[Serializable]
		public class EventSample
		{
			public AudioSample Sample;
			[Range(0, 2)]
			public float Volume = 1.0f;
			[Range(0, 2)]
			public float Pitch = 1.0f;
			public int Parameter = 1;

			/// <summary>
			/// Gives each clip of the sample a channel of the event's kind, takes back the channels the
			/// event still held from an earlier play, and plays the clips on them.
			/// </summary>
			public void Play(AudioPlayingEvent audio)
			{
				AudioManager manager = AudioManager.Instance;
				foreach(var held in audio.IsMusic ? manager.MusicChannels : manager.SFXChannels)
				{
					if(held.Event == audio)
					{
						held.Source.Stop();
						held.Event = null;
					}
				}

				audio.SetPlayingSample(this);
				foreach(var clip in Sample.Clips)
				{
					var channel = manager.FindFreeChannel(audio.IsMusic, clip.ChannelSelection);
					if(channel == null)
					{
						continue;
					}
					// A stolen channel's clip is cut off; its old event no longer owns it.
					channel.Source.Stop();
					channel.Event = audio;
					channel.PlayTime = 0;
					channel.Source.clip = clip.Clip;
					channel.Source.loop = clip.Loop;
					channel.Source.volume = audio.Volume * Volume * clip.Volume;
					channel.Source.pitch = audio.Pitch * Pitch * clip.Pitch;
					channel.Source.panStereo = audio.Pan;
					if(clip.Mixer != null)
					{
						channel.Source.outputAudioMixerGroup = clip.Mixer;
					}
					channel.Source.Play();
					audio.AddChannelClipPair(channel, clip);
				}
			}
		}

		public PlayModeType Mode;
		[Tooltip("Random mode: never the same sample twice in a row")]
		public bool NoRepeats;
		[Tooltip("Sequential mode: start again from the first sample after the last")]
		public bool Cycle;

		public bool IsMusic;
		[Tooltip("A fixed event's channels are never stolen while it plays")]
		public bool IsFixed;
		public bool Loop;

		public bool DoFadeIn;
		public AnimationCurve FadeIn = AnimationCurve.Linear(0, 0, 1, 1);
		public bool DoFadeOut;
		public AnimationCurve FadeOut = AnimationCurve.Linear(0, 1, 1, 0);

		public List<EventSample> Samples = new List<EventSample>();

		[NonSerialized]
		private AudioEventPlaymode m_playMode;

		/// <summary>
		/// Made from Mode on first use and shared by every playing instance of the event.
		/// </summary>
		public AudioEventPlaymode PlayMode
		{
			get
			{
				if(m_playMode == null)
				{
					switch(Mode)
					{
					case PlayModeType.Random:
						m_playMode = new AudioEventRandomPlaymode(this) { NoRepeats = NoRepeats };
						break;
					case PlayModeType.Sequential:
						m_playMode = new AudioEventSequentialPlaymode(this) { Cycle = Cycle };
						break;
					default:
						m_playMode = new AudioEventSimplePlaymode(this);
						break;
					}
				}
				return m_playMode;
			}
		}

		public AudioPlayingEvent Play()
		{
			AudioPlayingEvent playing = new AudioPlayingEvent(this);
			playing.Play();
			return playing;
		}
	}
}
