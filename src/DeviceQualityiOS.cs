/*
 * Reacts to quality changes on iOS by adjusting depth of field on the cameras from
 * Camera.allCameras that carry an FRDepthOfField component. Each of the three quality branches
 * runs the same SetupPostFX pass, which checks the current level itself.
 */
using UnityEngine;

public class DeviceQualityiOS : DeviceQuality
{
	public override void QualitySettingsChanged()
	{
		// A name matching none of the three constants does nothing.
		switch (CurrentQualitySetting.UnityQualitySetting)
		{
		case LowResQuality:
			SetupLowResSettings();
			break;
		case MediumResQuality:
			SetupMediumResSettings();
			break;
		case HighResQuality:
			SetupHighResSettings();
			break;
		}
	}
	
	private void SetupHighResSettings()
	{
		SetupPostFX();
	}
	
	private void SetupMediumResSettings()
	{
		SetupPostFX();
	}
	
	private void SetupLowResSettings()
	{
		SetupPostFX();
	}
	
	private void SetupPostFX()
	{
		foreach(Camera camera in Camera.allCameras)
		{
			FRDepthOfField flowDof = camera.GetComponent<FRDepthOfField>();
			if(flowDof)
			{
				UnityStandardAssets.ImageEffects.DepthOfField standardDof = camera.GetComponent<UnityStandardAssets.ImageEffects.DepthOfField>();
				// At low quality the standard DepthOfField is turned off and FRDepthOfField is
				// forced on with Gaussian blur and a low sample count.
				if(CurrentQualitySetting.UnityQualitySetting == LowResQuality)
				{
					if(standardDof)
						standardDof.enabled = false;
					
					flowDof.enabled = true;
					flowDof.blurType = FRDepthOfField.BlurType.GaussianBlur;
					flowDof.blurSampleCount = FRDepthOfField.BlurSampleCount.Low;
					Debug.Log("DoF quality set to low for this device");
				}
				else if(CurrentQualitySetting.UnityQualitySetting == MediumResQuality)
				{
				}
				continue;
			}
		}
	}
}
