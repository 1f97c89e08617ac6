// Stand-in for the device's share sheet (the platform's native share plugin): nothing is shown; each
// share is recorded for the caller to read.
using System.Collections.Generic;

public static class SocialShareManager
{
	public struct Share
	{
		public string Text;
		public string TextWithHashtag;
		public string Url;
		public string ImagePath;
	}

	// The shares made, newest last (stand-in only).
	public static readonly List<Share> Shared = new List<Share>();

	public static void ShareMessage(string text, string textWithHashtag, string url, string imagePath)
	{
		Shared.Add(new Share { Text = text, TextWithHashtag = textWithHashtag, Url = url, ImagePath = imagePath });
	}
}
