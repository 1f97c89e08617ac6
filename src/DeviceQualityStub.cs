using UnityEngine;

/// <summary>
/// Used in the editor and on other platforms; keeps the base default and its no-op hooks.
/// </summary>
public class DeviceQualityStub : DeviceQuality
{
}
