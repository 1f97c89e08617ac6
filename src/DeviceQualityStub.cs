using UnityEngine;

/// <summary>
/// Used in the editor and on other platforms; keeps the base default and hooks.
/// </summary>
public class DeviceQualityStub : DeviceQuality
{
}
