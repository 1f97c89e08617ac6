using UnityEngine;
using MelriLor.Core;

public static class QualitySettingsNameFinder
{
	public static int Find(this string[] names, string name)
	{
		for (int i = 0; i < names.Length; i++)
		{
			if(names[i] == name)
				return i;
		}

		return -1;
	}
}

public class DeviceQualityManager : Singleton<DeviceQualityManager>
{
	public enum QualitySetting
	{
		Low,
		Medium,
		High
	}
	
	public DeviceQuality DeviceQuality;
	public const float NoScaleFactor = 0f;

	public bool IsLowRes
	{
		get
		{
			return DeviceQuality.CurrentQualitySetting.UnityQualitySetting == DeviceQuality.LowResQuality;
		}
	}
	
	public DeviceQualityManager.QualitySetting CurrentQualitySetting
	{
		get {
			if(DeviceQuality.CurrentQualitySetting.UnityQualitySetting == DeviceQuality.HighResQuality)
			{
				return DeviceQualityManager.QualitySetting.High;
			}
			else if(DeviceQuality.CurrentQualitySetting.UnityQualitySetting == DeviceQuality.MediumResQuality)
			{
				return DeviceQualityManager.QualitySetting.Medium;
			}
			
			return DeviceQualityManager.QualitySetting.Low;
		}
	}
	
	void Awake()
	{
		Initialise();
	}
	
	public void Initialise()
	{
		if(DeviceQuality == null)
		{
#if UNITY_ANDROID && !UNITY_EDITOR || AMAZON && !UNITY_EDITOR
			DeviceQuality = new DeviceQualityAndroid();
#elif UNITY_IPHONE && !UNITY_EDITOR
			DeviceQuality = new DeviceQualityiOS();
#else
			DeviceQuality = new DeviceQualityStub ();
#endif
			DeviceQuality.SetupPlatform();
			DeviceQuality.QualitySettingsChanged();
		}
	}
	
	public void RefreshQualitySettings()
	{
		DeviceQuality.QualitySettingsChanged();
	}
	
	public void IncrementQuality()
	{
		DeviceQuality.IncrementQualityLevel();
	}
}
