/*
 * Plays the parent event's samples in order, each one repeated as many times as its Parameter,
 * with m_currentIndex counting plays. When the count reaches the total of all Parameters, Cycle
 * sends it back to 0; otherwise it stays at the total, where the clamp keeps playing the last
 * sample.
 */
using UnityEngine;


namespace Audio
{
	public class AudioEventSequentialPlaymode: AudioEventPlaymode
	{
		public AudioEvent Parent;

		[Tooltip("Cycle will loop back to the first sample once sequence completes, otherwise continue to repeat last sample of sequence")]
		public bool Cycle;
		
		private int m_currentIndex;
		
		public AudioEventSequentialPlaymode()
		{
		}
		
		public AudioEventSequentialPlaymode(AudioEvent parent)
		{
			Parent = parent;
		}

		public override void Play(AudioPlayingEvent audio)
		{
			// Weights become running totals of the Parameters, so the last entry is the length of
			// the whole sequence.
			int[] weights = new int[Parent.Samples.Count];
			for(int i = 0; i < weights.Length; i++)
			{
				weights[i] = Parent.Samples[i].Parameter;
				if(i > 0)
					weights[i] += weights[i - 1];
			}
			
			int index = 0;
			// Finds the first sample whose running total exceeds the count: with Parameters 2 and
			// 1 the totals are 2 and 3, so counts 0 and 1 play sample 0 and count 2 plays sample
			// 1.
			for(int i = 0; i <= m_currentIndex; i++)
			{
				while(index < weights.Length && i >= weights[index])
					index++;
			}

			index = Mathf.Clamp(index, 0, Parent.Samples.Count - 1);
			Parent.Samples[index].Play(audio);

			m_currentIndex++;
			if(m_currentIndex >= weights[weights.Length - 1])
				m_currentIndex = (Cycle ? 0 : weights[weights.Length - 1]);
		}

		public override void SetParameter(int param)
		{
			base.SetParameter(param);
			m_currentIndex = param;
		}

		public override void Restart()
		{
			m_currentIndex = 0;
		}
	}
}
