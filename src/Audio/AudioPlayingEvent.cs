/*
 * Tracks one playing instance of an AudioEvent: its elapsed time, end time, fade volume and the
 * channels its clips occupy. SetPlayingSample registers it with the AudioManager, whose Update
 * calls Update here each frame while it plays. Update advances PlayTime, evaluates the fade
 * curves, and stops or replays the event once PlayTime passes EndTime. Volume, pitch and pan reach
 * the AudioSources it still owns through UpdateChannels, which multiplies them with sample and
 * clip values.
 */
using UnityEngine;
using MelriLor.Core;

using System.Collections.Generic;

namespace Audio
{
	public class AudioPlayingEvent: IPlayingAudioEvent
	{
		public float PlayTime { get; private set; }
		public float EndTime { get; private set; }
		public bool IsPlaying { get; private set; }
		
		public AudioEvent Event { get; private set; }
		
		public bool IsMusic { get { return Event.IsMusic; } }
		public bool IsFixed { get { return Event.IsFixed; } }
		
		private float m_fadeInLength;
		private float m_fadeOutLength;
		
		/// <summary>
		/// The sample last chosen by the playmode; Play(true) replays it instead of asking the
		/// playmode again.
		/// </summary>
		private AudioEvent.EventSample m_sample;
		
		private float m_fVolume = 1;
		public float Volume
		{
			get
			{
				return m_fVolume;
			} 
			set
			{
				m_fVolume = value;
				m_volIsDirty = true;
				UpdateChannels();
			}
		}
		
		private float m_fPitch = 1;
		public float Pitch
		{
			get
			{
				return m_fPitch;
			} 
			set
			{
				m_fPitch = Mathf.Clamp(value, 0, 2);
				m_pitchIsDirty = true;
				UpdateChannels();
			}
		}
		
		private float m_fFadeVol = 1;
		
		private float m_fPan;
		
		public float Pan
		{
			get
			{
				return m_fPan;
			}
			set
			{
				m_fPan = Mathf.Clamp(value, -1, 1);
				m_panIsDirty = true;
				UpdateChannels();
			}
		}
		
		public AudioPlayingEvent(AudioEvent audioEvent)
		{
			Event = audioEvent;
			
			if(Event.DoFadeIn)
			{
				m_fFadeVol = Event.FadeIn.Evaluate(0);
				// Each fade length is the time of its curve's last key, so a FadeIn curve ending
				// at 1.5 fades over 1.5 seconds.
				m_fadeInLength = Event.FadeIn.keys[Event.FadeIn.length - 1].time;
			}
			if(Event.DoFadeOut)
			{
				m_fadeOutLength = Event.FadeOut.keys[Event.FadeOut.length - 1].time;
			}
		}
		
		public void SetPlayingSample(AudioEvent.EventSample sample)
		{
			// EndTime is the latest Delay plus clip length among the clips, e.g. clips of (0 s, 2
			// s) and (1 s, 3 s) give 4; a looping clip sets -1, which Update never treats as an
			// end. A null sample unregisters the event instead.
			EndTime = 0;
			m_sample = sample;
			if(m_sample != null)
			{
				foreach(var clip in sample.Sample.Clips)
				{
					if(clip.Loop)
					{
						EndTime = -1;
						break;
					}
					EndTime = Mathf.Max(EndTime, clip.Delay + clip.Clip.length);
				}
				IsPlaying = true;
				AudioManager.Instance.AddPlayingEvent(this);
			}
			else
			{
				IsPlaying = false;
				AudioManager.Instance.RemovePlayingEvent(this);
			}
		}
		
		private struct ChannelClipPair
		{
			public AudioManager.AudioChannel Channel;
			public AudioSample.SampleClip Clip;
		}
		/// <summary>
		/// Channel.Event is compared with this before each use because FindFreeChannel can hand a
		/// listed channel to another event.
		/// </summary>
		private List<ChannelClipPair> m_playingClips = new List<ChannelClipPair>();
		
		public void AddChannelClipPair(AudioManager.AudioChannel channel, AudioSample.SampleClip clip)
		{
			ChannelClipPair pair = new ChannelClipPair();
			pair.Channel = channel;
			pair.Clip = clip;
			m_playingClips.Add(pair);
		}
		
		public void Play(bool continuePrevious = false)
		{
			// With continuePrevious a running event is left alone and an idle one replays its
			// stored sample; without it the playmode picks a new sample.
			if(continuePrevious && IsPlaying)
			{
				return;
			}
			
			PlayTime = 0;
			IsPlaying = true;
			m_playingClips.Clear();
			
			if(continuePrevious && m_sample != null)
			{
				m_sample.Play(this);
			}
			else
			{
				Event.PlayMode.Play(this);
			}
		}
		
		public void Restart()
		{
			PlayTime = 0;
			Event.PlayMode.Restart();
		}
		
		public void Stop(bool immediate = false)
		{
			// A fading stop only pulls EndTime in, so Update runs the FadeOut curve and stops the
			// clips once it passes; an event with EndTime -1 gets PlayTime plus the fade length.
			if(!immediate && Event.DoFadeOut)
			{
				if(EndTime > 0)
				{
					EndTime = Mathf.Min(EndTime, PlayTime + m_fadeOutLength);
				}
				else
				{
					EndTime = PlayTime + m_fadeOutLength;
				}
			}
			else
			{
				IsPlaying = false;
				
				foreach(var pair in m_playingClips)
				{
					if(pair.Channel.Event == this)
					{
						pair.Channel.Source.Stop();
						pair.Channel.Event = null;
					}
				}
				m_playingClips.Clear();
				
				AudioManager.Instance.RemovePlayingEvent(this);
			}
		}
		
		public void Pause(bool immediate = false)
		{
			// Without immediate and with a fade-out set, Pause only moves EndTime the same way
			// Stop does; the immediate path pauses owned sources and clears IsPlaying, so Update
			// stops advancing PlayTime.
			if(!immediate && Event.DoFadeOut)
			{
				if(EndTime > 0)
				{
					EndTime = Mathf.Min(EndTime, PlayTime + m_fadeOutLength);
				}
				else
				{
					EndTime = PlayTime + m_fadeOutLength;
				}
			}
			else
			{
				IsPlaying = false;
				
				foreach(var pair in m_playingClips)
				{
					if(pair.Channel.Event == this)
					{
						pair.Channel.Source.Pause();
					}
				}
			}
		}

		/// <summary>
		/// The flags start true so the first UpdateChannels writes volume, pitch and pan to every
		/// owned source.
		/// </summary>
		bool m_volIsDirty = true;
		bool m_pitchIsDirty = true;
		bool m_panIsDirty = true;

		public void Update()
		{
			if(!IsPlaying)
			{
				return;
			}
			
			PlayTime += Time.deltaTime;
			if(Event.DoFadeIn && PlayTime < m_fadeInLength)
			{
				m_fFadeVol = Event.FadeIn.Evaluate(PlayTime);
				m_volIsDirty = true;
			}
			else if(Event.DoFadeOut && EndTime > 0 && PlayTime > EndTime - m_fadeOutLength)
			{
				// The curve is read from 0 at the fade start up to the fade length at EndTime:
				// with EndTime 10 and fade length 2, PlayTime 9 reads the curve at 1.
				m_fFadeVol = Event.FadeOut.Evaluate(PlayTime + m_fadeOutLength - EndTime);
				m_volIsDirty = true;
			}
			else if(m_fFadeVol != 1)
			{
				m_fFadeVol = 1;
				m_volIsDirty = true;
			}
			
			// EndTime of 0 or -1 never triggers the end; a looping AudioEvent calls Play again,
			// which lets its playmode choose the next sample.
			if(PlayTime > EndTime && EndTime > 0)
			{
				foreach(var pair in m_playingClips)
				{
					if(pair.Channel.Event == this)
					{
						pair.Channel.Source.Stop();
						pair.Channel.Event = null;
					}
				}
				m_playingClips.Clear();
				
				if(Event.Loop)
				{
					Play();
				}
				else
				{
					IsPlaying = false;
					AudioManager.Instance.RemovePlayingEvent(this);
					return;
				}
			}
			
			UpdateChannels();
		}
		
		private void UpdateChannels()
		{
			for(int i = 0; i < m_playingClips.Count; i++)
			{
				ChannelClipPair pair = m_playingClips[i];
				if(pair.Channel.Event != this)
				{
					// A channel taken by another event is skipped; the later clips are still updated.
					continue;
				}
				
				pair.Channel.PlayTime = PlayTime;
				
				if(m_volIsDirty)
				{
					// Final volume is the product of event volume, fade, sample and clip volume:
					// 0.8 × 0.5 × 1 × 1.2 gives 0.48.
					pair.Channel.Source.volume = m_fVolume * m_fFadeVol * m_sample.Volume * pair.Clip.Volume;
				}
				if(m_pitchIsDirty)
				{
					pair.Channel.Source.pitch = m_fPitch * m_sample.Pitch * pair.Clip.Pitch;
				}
				if(m_panIsDirty)
				{
					pair.Channel.Source.panStereo = m_fPan;
				}
			}

			m_volIsDirty = false;
			m_pitchIsDirty = false;
			m_panIsDirty = false;
		}
	}
}
