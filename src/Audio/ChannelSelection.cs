namespace Audio
{
	/// <summary>
	/// What a clip does when no channel is free: give up, or take the channel of the oldest or the
	/// quietest clip.
	/// </summary>
	public enum ChannelSelection
	{
		FreeOnly,
		StealOldest,
		StealQuietest
	}
}
