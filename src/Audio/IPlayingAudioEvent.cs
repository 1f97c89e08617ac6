namespace Audio
{
	/// <summary>
	/// The handle callers keep of a playing event.
	/// </summary>
	public interface IPlayingAudioEvent
	{
		float Volume { get; set; }
		float Pitch { get; set; }
		void Stop(bool immediate);
		void Restart();
	}
}
