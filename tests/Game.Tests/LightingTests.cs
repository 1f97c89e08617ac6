/*
 * Checks lighting presets in two ways. Day wakes a LightingSelector on an inactive object and
 * records which preset it raises, so the test can follow which presets have been seen across days.
 * The second test applies the Dusk preset to a scene with a sun, sky, scattering and cameras, then
 * checks fog, lights, the camera's lookup table, a child moved onto the death camera, and the
 * shader values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Profile;
using UnityEngine;
using Xunit;

// The day's lighting preset, applied to the scene.
public class LightingTests : GameTest
{
	/// <summary>
	/// Loaded once for the class, in the order Dawn, Noon, Dusk.
	/// </summary>
	static readonly List<LightingPreset> Presets = new List<LightingPreset>
	{
		Resources.Load<LightingPreset>("Lighting/Dawn"),
		Resources.Load<LightingPreset>("Lighting/Noon"),
		Resources.Load<LightingPreset>("Lighting/Dusk")
	};

	// A selector woken on a later day (the saved day is not today) or the same day.
	static LightingPreset Day(bool newDay)
	{
		if (newDay)
		{
			PlayerPrefs.SetInt("Date", 0);
		}
		var go = new GameObject("Lighting");
		// The object is inactive while the selector is added, so the selector does not wake until
		// its preset list is set.
		go.SetActive(false);
		var selector = go.AddComponent<LightingSelector>();
		SceneLoader.Set(selector, "m_lightingSets", Presets);
		go.SetActive(true);
		LightingPreset chosen = null;
		// Subscribes after the selector wakes, then asks for the run lighting to capture the
		// preset it raises.
		selector.LightingChanged += preset => chosen = preset;
		selector.SetRunLighting();
		return chosen;
	}

	[Fact]
	public void EachDayTakesAPresetNotSeenUntilAllHaveBeenSeen()
	{
		var first = Day(true);
		Assert.Same(Presets[0], first);
		Assert.Same(first, Day(false));

		var days = new[] { first, Day(true), Day(true) };
		Assert.Equal(3, days.Distinct().Count());
		// After the third distinct day the statistic reads 2. After a fourth day it reads 3, and
		// one preset's flag in PlayerPrefs is 1.
		Assert.Equal(2, PlayerProfile.GameStatistics.WeatherConditionsSeen);

		Assert.Contains(Day(true), Presets);
		Assert.Equal(3, PlayerProfile.GameStatistics.WeatherConditionsSeen);
		Assert.Equal(1, Presets.Count(p => PlayerPrefs.GetInt(p.name) == 1));
	}

	[Fact]
	public void APresetSetsFogLightsSkyAndTheCamerasLookup()
	{
		var sun = Scene.Add<Light>("Sun");
		var sky = Scene.Add<TOD_Sky>("Sky");
		Scene.Add<FRScattering>("Scattering");
		var cam = Scene.Add("Main Camera", typeof(Camera), typeof(FRPostEffectsOverlays));
		cam.tag = "MainCamera";
		var death = Scene.Add<Camera>("DeathCamera");
		Scene.Load();
		var dusk = Presets[2];

		dusk.ApplySceneSettings();
		dusk.ApplyRunSettings(true);
		dusk.ApplyLUTSettingsOnCamera(cam.GetComponent<Camera>());

		Assert.True(RenderSettings.fog);
		Assert.Equal(dusk.Fog.Colour, RenderSettings.fogColor);
		Assert.Equal(dusk.AmbientLight, RenderSettings.ambientLight);
		Assert.Equal(88f, sky.SunZenith);
		Assert.Equal(dusk.HangarLight.Intensity, sun.intensity);
		Assert.Equal(dusk.LUT, cam.GetComponent<FRPostEffectsOverlays>().m_chromatica.LUT);
		Assert.Equal(1f, cam.GetComponent<FRPostEffectsOverlays>().m_chromatica.Blend);
		// The camera's first child after the preset is applied. It is moved to the death camera
		// below, then unloaded.
		Transform dust = cam.transform.GetChild(0);

		dusk.ApplyRunSettings(false);
		dusk.MoveSceneObjectToDeathCamera(death);
		Assert.Equal(dusk.RunLight.Colour, sun.color);
		Assert.Same(death.transform, dust.parent);

		dusk.UnloadResources();
		Presets[1].ApplyLUTSettingsOnCamera(cam.GetComponent<Camera>());
		// Destroy takes effect at the end of the frame, so a step runs before the check. A
		// destroyed Unity object then tests as false.
		Run(0.02f);
		Assert.False(dust);
		Assert.Equal(0f, cam.GetComponent<FRPostEffectsOverlays>().m_chromatica.Blend);
		// The scattering's Rayleigh terms: the dash coefficient is 3/(16π) of the full one.
		Assert.Equal(Shader.GetGlobalVector("FRBetaRay").x * 3f / (16f * Mathf.PI), Shader.GetGlobalVector("FRBetaDashRay").x, 12);
	}
}
