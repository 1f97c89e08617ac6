using System;
using UnityEngine;

/// <summary>
/// One of the day's lighting sets. Scene settings: fog, ambient light, the sun's height in the sky
/// and an optional object that rides with the camera (weather, dust). Run and hangar settings: the
/// colour, strength and direction of the scene's lights, and the fog colour as the run camera's
/// clear colour. A colour lookup (LUT) for the cameras' post overlays.
/// </summary>
public class LightingPreset : ScriptableObject
{
	[Serializable]
	public class LightSettings
	{
		public Color Colour = Color.white;
		public float Intensity = 1f;
		public Vector3 Rotation = new Vector3(50f, -30f, 0f);
	}

	[Header("Scene")]
	public FogSettings Fog = new FogSettings();
	public float FogDensity = 0.01f;
	public Color AmbientLight = Color.grey;
	public float SunZenith = 45f;
	public GameObject SceneObject = null;

	[Header("Run")]
	public LightSettings RunLight = new LightSettings();

	[Header("Hangar")]
	public LightSettings HangarLight = new LightSettings();

	[Header("Colour Lookup")]
	public Texture LUT = null;
	public float LUTBlend = 1f;

	private GameObject m_sceneObjectInstance = null;

	public void ApplySceneSettings()
	{
		RenderSettings.fog = Fog.Enable;
		RenderSettings.fogColor = Fog.Colour;
		RenderSettings.fogDensity = FogDensity;
		RenderSettings.ambientLight = AmbientLight;

		TOD_Sky sky = FindObjectOfType<TOD_Sky>();
		if (sky)
		{
			sky.SunZenith = SunZenith;
		}

		// One instance at a time, made under the main camera so it follows the view.
		if (SceneObject && !m_sceneObjectInstance)
		{
			Camera cam = Camera.main;
			m_sceneObjectInstance = Instantiate(SceneObject, cam ? cam.transform : null);
		}
	}

	public void ApplyRunSettings(bool isHangar)
	{
		LightSettings settings = isHangar ? HangarLight : RunLight;
		foreach (Light light in FindObjectsOfType<Light>())
		{
			light.color = settings.Colour;
			light.intensity = settings.Intensity;
			light.transform.rotation = Quaternion.Euler(settings.Rotation);
		}

		foreach (RunCamera runCamera in FindObjectsOfType<RunCamera>())
		{
			runCamera.ApplyClearColour(Fog);
		}
	}

	public void ApplyLUTSettingsOnCamera(Camera cam)
	{
		FRPostEffectsOverlays overlays = cam.GetComponent<FRPostEffectsOverlays>();
		if (overlays)
		{
			overlays.m_chromatica.LUT = LUT;
			overlays.m_chromatica.Blend = LUT ? LUTBlend : 0f;
		}
	}

	public void MoveSceneObjectToDeathCamera(Camera cam)
	{
		if (m_sceneObjectInstance)
		{
			m_sceneObjectInstance.transform.SetParent(cam.transform, false);
		}
	}

	/// <summary>
	/// Removes the camera object and lets the LUT go, for when another preset takes over.
	/// </summary>
	public void UnloadResources()
	{
		if (m_sceneObjectInstance)
		{
			Destroy(m_sceneObjectInstance);
			m_sceneObjectInstance = null;
		}
		if (LUT)
		{
			Resources.UnloadAsset(LUT);
		}
	}
}
