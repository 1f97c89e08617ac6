/*
 * Playmode that always plays the parent event's first sample; it keeps no state, so SetParameter
 * only defers to the base and Restart does nothing.
 */
using UnityEngine;


namespace Audio
{
	public class AudioEventSimplePlaymode: AudioEventPlaymode
	{
		public AudioEvent Parent;
		
		public AudioEventSimplePlaymode()
		{
		}
		
		public AudioEventSimplePlaymode(AudioEvent parent)
		{
			Parent = parent;
		}

		public override void Play(AudioPlayingEvent audio)
		{
			Parent.Samples[0].Play(audio);
		}

		public override void SetParameter(int param)
		{
			base.SetParameter(param);
		}

		public override void Restart()
		{
		}
	}
}
