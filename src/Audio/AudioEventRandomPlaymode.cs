/*
 * Plays one of the parent event's samples, drawn at random with each sample's Parameter as its
 * weight. With NoRepeats, a draw equal to the last index moves one step on and wraps: with 3
 * samples and last index 2, a draw of 2 becomes 0.
 */
using UnityEngine;


namespace Audio
{
	public class AudioEventRandomPlaymode: AudioEventPlaymode
	{
		public AudioEvent Parent;
		
		[Tooltip("No Repeats will not play the same sample consecutively.")]
		public bool NoRepeats;

		private int m_lastSample = -1;
		
		public AudioEventRandomPlaymode()
		{
		}
		
		public AudioEventRandomPlaymode(AudioEvent parent)
		{
			Parent = parent;
		}

		public override void Play(AudioPlayingEvent audio)
		{
			int[] weights = new int[Parent.Samples.Count];
			for(int i = 0; i < weights.Length; i++)
			{
				weights[i] = Parent.Samples[i].Parameter;
			}

			int index = RandomUtility.WeightedRandom(weights);
			if(NoRepeats && index == m_lastSample)
			{
				index = (index + 1) % Parent.Samples.Count;
			}
			m_lastSample = index;
			Parent.Samples[index].Play(audio);
		}

		public override void SetParameter(int param)
		{
			base.SetParameter(param);
			// The parameter is stored as the last index, so with NoRepeats the next draw is moved
			// off it.
			m_lastSample = param;
		}

		public override void Restart()
		{
			// -1 matches no index, so the next draw is never shifted.
			m_lastSample = -1;
		}
	}
}
