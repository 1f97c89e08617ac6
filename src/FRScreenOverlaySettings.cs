using System;
using UnityEngine;

/// <summary>
/// A texture laid over the whole screen with the given intensity and blend mode.
/// </summary>
[Serializable]
public class FRScreenOverlaySettings
{
	/// <summary>
	/// Each value is the pass index of the overlay shader that blends this way.
	/// </summary>
	public enum OverlayBlendMode
	{
		Additive = 0,
		ScreenBlend = 1,
		Multiply = 2,
		Overlay = 3,
		AlphaBlend = 4,
	}

	public float intensity = 0f;
	public Texture texture = null;
	public OverlayBlendMode blendMode = OverlayBlendMode.Overlay;

	public FRScreenOverlaySettings Copy()
	{
		return (FRScreenOverlaySettings)MemberwiseClone();
	}
}
