using System;

namespace Audio
{
	/// <summary>
	/// A tree node as the library saves it: its children are indices into the library's node list.
	/// </summary>
	[Serializable]
	public class SerializedAudioTreeNode
	{
		public string Name;
		public AudioEvent Event;
		public AudioSample Sample;
		public int[] Children = new int[0];
	}
}
