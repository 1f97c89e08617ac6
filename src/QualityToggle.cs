/*
 * Shows the current device quality level as localised text and steps to the next level when its
 * button is pressed. The label is refreshed in Awake, on every enable and after each press, each
 * time reading the level from the DeviceQualityManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

/// <summary>
/// Toggles Through DeviceQuality Settings, When QualityManager implemented.
/// </summary>
public class QualityToggle : MonoBehaviour
{
    #region Public Variables
    public Text QualityText;

    /// <summary>
    /// Localisation keys looked up through UILocalise for each level; they can be changed per
    /// instance in the inspector.
    /// </summary>
    [Header("Localisation")]
    public string High = "ID_SETTINGS_QUAL_HIGH";
    public string Medium = "ID_SETTINGS_QUAL_MID";
    public string Low = "ID_SETTINGS_QUAL_LOW";
    #endregion
        
    #region Unity Functions
    void Awake()
    {
        UpdateToCurrentDeviceQualitySetting();

        DisableByPlatform();
    }

    void OnEnable()
    {
        UpdateToCurrentDeviceQualitySetting();
    }
    #endregion

    #region Helper Methods
    private void DisableByPlatform()
    {
    }
    #endregion

    #region Callback Functions
    /// <summary>
    /// A setting other than Low, Medium or High leaves the label as it was; a null QualityText is
    /// ignored by SetText.
    /// </summary>
    private void UpdateToCurrentDeviceQualitySetting()
    {
        DeviceQualityManager.QualitySetting curQualitySetting = Singleton<DeviceQualityManager>.Instance.CurrentQualitySetting;
        if (curQualitySetting == DeviceQualityManager.QualitySetting.Low)
        {
            SetText(QualityText, UILocalise.GetLocalizedString(Low));
        }
        else if (curQualitySetting == DeviceQualityManager.QualitySetting.Medium)
        {
            SetText(QualityText, UILocalise.GetLocalizedString(Medium));
        }
        else if (curQualitySetting == DeviceQualityManager.QualitySetting.High)
        {
            SetText(QualityText, UILocalise.GetLocalizedString(High));
        }
    }

    private void SetText(Text textObject, string text)
    {
        if( textObject != null ) 
        {
            textObject.text = text;
        }
    }

    private void CycleThroughQualitySetting()
    {
        Singleton<DeviceQualityManager>.Instance.IncrementQuality();
    }

    /// <summary>
    /// Increments first so the refresh that follows shows the new level.
    /// </summary>
    public void OnButtonPress() 
    {
        CycleThroughQualitySetting();
        UpdateToCurrentDeviceQualitySetting();
    }
    #endregion


}
