using System;
using UnityEngine;

/// <summary>
/// Colour grading through a lookup texture; Blend 0 leaves the image as it is, 1 applies the LUT fully.
/// </summary>
[Serializable]
public class ChromaticaSettings
{
	public float Blend = 0f;
	public Texture LUT = null;
}
