using System;
using UnityEngine;

/// <summary>
/// Fog of a lighting set; when enabled its colour is also used as the camera's clear colour.
/// </summary>
[Serializable]
public class FogSettings
{
	public bool Enable = false;
	public Color Colour = Color.grey;
}
