/*
 * Asset holding the clips of one sample; AudioPlayingEvent reads each clip's Delay, length and
 * Loop to set its end time, and multiplies each clip's Volume and Pitch into its source's
 * settings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Audio
{
	public class AudioSample: ScriptableObject
	{
		[System.Serializable]
		public class SampleClip
		{
			[Tooltip("The clip to play")]
			public AudioClip Clip;
			
			[Tooltip("Override AudioMixerGroup to use - by default it will use the appropriate master SFX or Music mixer")]
			public UnityEngine.Audio.AudioMixerGroup Mixer;
			
			[Tooltip("Which channel to use to play: <b>FreeOnly:</b> If there is a free channel use it, otherwise don't play. <b>StealOldest:</b> If there is a free channel use it, otherwise stop the clip that was played earliest and use that channel. <b>StealQuietest:</b> If there is a free channel use it, otherwise stop the clip that has the lowest overall volume (including fades etc.) and use that channel.")]
			public ChannelSelection ChannelSelection;
			
			[Tooltip("Loop clip.  This prevents events from looping, as the clip will never stop")]
			public bool Loop;
			
			/// <summary>
			/// Delay is added to the clip length when the event's end time is worked out, so a 2 s
			/// clip with a 0.5 s delay keeps the event going for at least 2.5 s.
			/// </summary>
			[Tooltip("Add a delay before playing")]
			public float Delay;
			
			[Tooltip("Volume: This is multiplied with any event specific volume")]
			[Range(0, 2)]
			public float Volume = 1.0f;
			[Tooltip("Pitch: This is multiplied with any event specific pitch")]
			[Range(0, 2)]
			public float Pitch = 1.0f;
		}
		
		public List<SampleClip> Clips = new List<SampleClip>();
	}
}
