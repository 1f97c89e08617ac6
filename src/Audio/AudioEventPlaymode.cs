using System;

namespace Audio
{
	/// <summary>
	/// Picks which sample of its event a play uses; the parameter steers the pick in modes that use
	/// it and is kept here for GetParameter.
	/// </summary>
	[Serializable]
	public abstract class AudioEventPlaymode
	{
		private int m_parameter;

		public abstract void Play(AudioPlayingEvent audio);

		public virtual void SetParameter(int param)
		{
			m_parameter = param;
		}

		public int GetParameter()
		{
			return m_parameter;
		}

		public abstract void Restart();
	}
}
