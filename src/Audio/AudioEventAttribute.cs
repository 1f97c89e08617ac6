using System;

namespace Audio
{
	/// <summary>
	/// Marks a string field as an event path of the library, for the inspector to offer effect
	/// events, music events or both.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class AudioEventAttribute : Attribute
	{
		public readonly bool ShowSFX;
		public readonly bool ShowMusic;

		public AudioEventAttribute(bool showSFX, bool showMusic)
		{
			ShowSFX = showSFX;
			ShowMusic = showMusic;
		}
	}
}
