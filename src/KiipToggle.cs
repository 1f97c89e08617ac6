/*
 * Shows an on or off indicator for the player's KiipDisabled setting and offers buttons to flip,
 * clear or set it. Labels get their localised text once in Awake, and each change writes the
 * profile setting and then calls Refresh, which also runs on every enable so the indicator matches
 * settings changed elsewhere.
 */
using UnityEngine;
using Tapjoy;
using UnityEngine.UI;

public class KiipToggle : MonoBehaviour
{
    public GameObject KiipButtonParent;
    public GameObject KiipOn;
    public GameObject KiipOff;
    public Text[] OnText;
    public Text[] OffText;

	[Header("Localisation")]
	public string OnKey;
	public string OffKey;

    void Awake()
    {
        foreach (var onText in OnText)
        {
            onText.text = UILocalise.GetLocalizedString(OnKey);
        }

        foreach (var offText in OffText)
        {
            offText.text = UILocalise.GetLocalizedString(OffKey);
        }
    }
    void OnEnable()
    {            
        Refresh();
    }

    void Refresh()
    {
        // KiipOn is shown when the setting is false and KiipOff when it is true, and either one
        // may be left unassigned.
        bool isOff = Profile.PlayerProfile.GameSettings.KiipDisabled;

        if (KiipOn)
        {
            KiipOn.SetActive(!isOff);
        }

        if (KiipOff)
        {
            KiipOff.SetActive(isOff);
        }
    }

    public void Toggle()
    {
        Profile.PlayerProfile.GameSettings.KiipDisabled = !Profile.PlayerProfile.GameSettings.KiipDisabled;
        Refresh();
    }

    public void ToggleOn()
    {
        Profile.PlayerProfile.GameSettings.KiipDisabled = false;
        Refresh();
    }

    public void ToggleOff()
    {
        Profile.PlayerProfile.GameSettings.KiipDisabled = true;
        Refresh();
    }

}
