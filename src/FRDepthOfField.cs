using UnityEngine;

/// <summary>
/// The game's own depth of field camera effect, beside the standard one. The device quality picks
/// how it blurs: the blur type and how many samples the blur takes.
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("FR/Image Effects/Camera/FR Depth of Field")]
public class FRDepthOfField : FRPostEffectsBase
{
	public enum BlurType
	{
		DiscBlur,
		GaussianBlur
	}

	public enum BlurSampleCount
	{
		Low,
		Medium,
		High
	}

	public BlurType blurType = BlurType.DiscBlur;
	public BlurSampleCount blurSampleCount = BlurSampleCount.High;
}
