/*
 * Holds the current quality choice, made of two scale factors and the name of a Unity quality
 * level, and applies that level through QualitySettings. IncrementQualityLevel moves the named
 * level one step, then calls SetupPlatform to apply it and QualitySettingsChanged so a subclass
 * can react. The base hook does nothing.
 */
using UnityEngine;

/// <summary>
/// Base for per-platform quality choices; starts at the low-quality default until a subclass
/// or IncrementQualityLevel changes the current setting.
/// </summary>
public abstract class DeviceQuality
{
	public const string LowResQuality = "Good";
	public const string MediumResQuality = "Beautiful";
	public const string HighResQuality = "Fantastic";
	
	public DeviceQuality.PlatformQualitySetting CurrentQualitySetting
	{
		get;
		protected set;
	}

	public class PlatformQualitySetting
	{
		/// <summary>
		/// Both scales at NoScaleFactor with the low-res name; every new DeviceQuality starts here.
		/// </summary>
		public static readonly PlatformQualitySetting Default = new PlatformQualitySetting(DeviceQualityManager.NoScaleFactor, DeviceQualityManager.NoScaleFactor, DeviceQuality.LowResQuality);
		
		public float GameScaleFactor
		{
			get;
			private set;
		}
		
		public float UIScaleFactor
		{
			get;
			private set;
		}
		
		//Name as defined in QualitySettings
		public string UnityQualitySetting
		{
			get;
			private set;
		}
		
		public PlatformQualitySetting(float gameScale, float uiScale, string qual)
		{
			GameScaleFactor = gameScale;
			UIScaleFactor = uiScale;
			UnityQualitySetting = qual;
		}
	}
	
	public DeviceQuality()
	{
		CurrentQualitySetting = PlatformQualitySetting.Default;
	}
	
	public virtual void QualitySettingsChanged() {}
	/// <summary>
	/// Example: "Good" becomes "Beautiful", "Fantastic" becomes "Good", and any other name also
	/// becomes "Good".
	/// </summary>
	public virtual void IncrementQualityLevel()
	{
		// Low, medium, high, then back to low; the scale factors stay.
		string next = CurrentQualitySetting.UnityQualitySetting == LowResQuality ? MediumResQuality : CurrentQualitySetting.UnityQualitySetting == MediumResQuality ? HighResQuality : LowResQuality;
		CurrentQualitySetting = new PlatformQualitySetting(CurrentQualitySetting.GameScaleFactor, CurrentQualitySetting.UIScaleFactor, next);
		SetupPlatform();
		QualitySettingsChanged();
	}
	
	public void SetupPlatform()
	{
		// On the Windows player the Unity quality level is left as it is.
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			return;
		}
		
		// Find does a linear search and returns -1 when the name is not one of the project's
		// quality levels, in which case the level stays unchanged and nothing is logged.
		int qualIdx = QualitySettings.names.Find(CurrentQualitySetting.UnityQualitySetting);
		if(qualIdx >= 0)
		{
			QualitySettings.SetQualityLevel(qualIdx);
			Debug.Log("Quality setting set to " + CurrentQualitySetting.UnityQualitySetting);
		}
	}
	
	public void SetupGame()
	{
		if(CurrentQualitySetting.GameScaleFactor > DeviceQualityManager.NoScaleFactor)
		{
	
		}
	}
	
	public void SetupMainMenu()
	{
		if(CurrentQualitySetting.UIScaleFactor > DeviceQualityManager.NoScaleFactor)
		{
	
		}
	}
}
