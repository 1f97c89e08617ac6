/*
 * Ad panel whose label and button text switch between pre-order and buy wording on each enable,
 * depending on a release flag. Its button sends an analytics event and opens an external link.
 */
using UnityEngine;
using UnityEngine.UI;

using MelriLor.Analytics;

public class UIKadingtonAd : MonoBehaviour
{
    public Text Label;
    public Text ButtonLabel;
    
    private UnityEngine.UI.Button m_button;

    [Header("Localise")]
    public string PreOrderKey;
    public string PreOrderButtonKey;

    public string BuyKey;
    public string BuyButtonKey;

    void OnEnable()
    {
        bool released = Profile.PlayerProfile.GameSettings.IsKadingtonReleased;

        // Remote config is consulted only while the profile flag is false; once the release is
        // seen, it is written to the profile so later enables skip the lookup.
        if (!released)
        {
            RemoteConfig.FRRemoteConfigSettings config = MelriLor.Core.Singleton<RemoteConfigManager>.Instance.Settings;
            released = config.IsKadingtonReleased;
        }

        if (released)
        {
            //buy
            Label.text = UILocalise.GetLocalizedString(BuyKey);
            ButtonLabel.text = UILocalise.GetLocalizedString(BuyButtonKey);
            Profile.PlayerProfile.GameSettings.IsKadingtonReleased = true;
        }
        else
        {
            //pre-order
            Label.text = UILocalise.GetLocalizedString(PreOrderKey);
            ButtonLabel.text = UILocalise.GetLocalizedString(PreOrderButtonKey);
        }

        // The listener is added on every enable and removed in OnDisable, so the button holds at
        // most one handler from this component.
        m_button = GetComponentInChildren<Button>();
        if (m_button != null)
        {
            m_button.onClick.AddListener(OnButtonClicked);
        }
    }

    void OnDisable()
    {
        if (m_button != null)
        {
            m_button.onClick.RemoveListener(OnButtonClicked);
        }
    }

    void OnButtonClicked()
    {
        AnalyticEvent analyticEvent = MelriLor.Analytics.Analytics.Event("KadingtonLinkPressed");
        if (analyticEvent != null)
        {
            analyticEvent.Send();
        }

        Application.OpenURL("http://link.example/fr/kadington");
    }
}
