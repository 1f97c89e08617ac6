// The world's look and the device: the quality manager with the settings toggle on the garage screen,
// the device for TV detection (a phone), the day's lighting presets, the sky with its scattering, and the
// death camera the retry fade and the lighting's camera object use.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public partial class Scene
{
	LightingSelector m_lighting;
	TOD_Sky m_sky;

	partial void AddWorld()
	{
		// Before the toggle, whose Awake reads the manager's setting.
		m_loader.Add<DeviceQualityManager>("DeviceQualityManager");
		var settings = m_loader.Add<QualityToggle>("Settings", UI.GarageScreen.transform);
		settings.QualityText = m_loader.Add<Text>("QualityText", settings.transform);
		SceneLoader.Wire(m_loader.Add<Button>("SettingsButton", settings.transform).onClick, settings.OnButtonPress);

		// A phone, whose UI mode is normal (1), not television (4).
		Device(() => 1);

		m_lighting = m_loader.Add<LightingSelector>("LightingSelector");
		SceneLoader.Set(m_lighting, "m_lightingSets", new List<LightingPreset>
		{
			Resources.Load<LightingPreset>("Lighting/Dawn"),
			Resources.Load<LightingPreset>("Lighting/Noon"),
			Resources.Load<LightingPreset>("Lighting/Dusk")
		});
		m_loader.Add<Light>("Sun");
		m_sky = m_loader.Add<TOD_Sky>("Sky");
		m_loader.Add<FRScattering>("Scattering").m_TOD_Sky = m_sky;
		m_loader.Add("DeathCamera", typeof(Camera), typeof(FRPostEffectsOverlays));
	}

	// The device's Java side, which the TV detector (with the persistent objects) asks when the scene wakes:
	// its UI mode as the function gives it (television is 4).
	public static void Device(System.Func<int> uiMode)
	{
		var uiModeService = new AndroidJavaObject("java.lang.String", "uimode");
		AndroidJavaObject.RegisterStatic("com.unity3d.player.UnityPlayer", "currentActivity", new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity"));
		AndroidJavaObject.RegisterStatic("android.content.Context", "UI_MODE_SERVICE", uiModeService);
		AndroidJavaObject.RegisterStatic("android.content.res.Configuration", "UI_MODE_TYPE_TELEVISION", 4);
		AndroidJavaObject.RegisterMethod("com.unity3d.player.UnityPlayerActivity", "getSystemService",
			args => args[0] == uiModeService ? new AndroidJavaObject("android.app.UiModeManager") : null);
		AndroidJavaObject.RegisterMethod("android.app.UiModeManager", "getCurrentModeType", args => uiMode());
	}

	// Unity does nothing more for these objects once the scene is loaded.
	partial void AfterLoad()
	{
	}

	partial void Report(List<string> lines)
	{
		var preset = (LightingPreset)SceneLoader.Get(m_lighting, "m_chosenLighting");
		lines.Add(string.Format(CultureInfo.InvariantCulture, "quality {0} ({1})  lighting {2}  sun zenith {3:0}",
			DeviceQualityManager.Instance.CurrentQualitySetting, QualitySettings.names[QualitySettings.GetQualityLevel()],
			preset != null ? preset.name : "-", m_sky.SunZenith));
		lines.Add(PerksAndPowerUps());
	}
}
