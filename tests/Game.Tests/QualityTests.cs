using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

// Device quality and its settings toggle, TV detection.
public class QualityTests : GameTest
{
	[Fact]
	public void TheSettingsButtonCyclesTheQualityLevel()
	{
		var manager = Scene.Add<DeviceQualityManager>("DeviceQualityManager");
		var toggle = Scene.Add<QualityToggle>("QualityToggle");
		toggle.QualityText = Scene.Add<Text>("Label", toggle.transform);
		var button = Scene.Add<Button>("SettingsButton");
		button.onClick.AddListener(toggle.OnButtonPress);
		Scene.Load();
		Assert.Equal("Low", toggle.QualityText.text);
		Assert.Equal("Good", QualitySettings.names[QualitySettings.GetQualityLevel()]);

		string[] seen = new string[3];
		for (int i = 0; i < 3; i++)
		{
			SceneLoader.Press("OnButtonPress");
			seen[i] = toggle.QualityText.text + "/" + QualitySettings.names[QualitySettings.GetQualityLevel()];
		}

		Assert.Equal(new[] { "Medium/Beautiful", "High/Fantastic", "Low/Good" }, seen);
		Assert.Equal(DeviceQualityManager.QualitySetting.Low, manager.CurrentQualitySetting);
	}

	[Fact]
	public void TvDetectionReadsTheDevicesUiMode()
	{
		int mode = 4;
		global::Scene.Device(() => mode);

		Scene.Add<TVDetector>("TV");
		Scene.Load();
		Assert.True(TVDetector.IsTV);

		mode = 1;
		new GameObject("Phone").AddComponent<TVDetector>();
		Assert.False(TVDetector.IsTV);
	}

	[Fact]
	public void LowQualityOnIosSwapsTheStandardDepthOfFieldForTheCheapBlur()
	{
		var cam = Scene.Add("Camera", typeof(Camera), typeof(FRDepthOfField), typeof(DepthOfField));
		var other = Scene.Add("Other", typeof(Camera), typeof(DepthOfField));
		Scene.Load();

		new DeviceQualityiOS().QualitySettingsChanged();

		var dof = cam.GetComponent<FRDepthOfField>();
		Assert.Equal(FRDepthOfField.BlurType.GaussianBlur, dof.blurType);
		Assert.Equal(FRDepthOfField.BlurSampleCount.Low, dof.blurSampleCount);
		Assert.False(cam.GetComponent<DepthOfField>().enabled);
		Assert.True(other.GetComponent<DepthOfField>().enabled);
	}
}
