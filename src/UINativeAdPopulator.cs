using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the native ad campaign of a location, or hides the ad when none runs.
/// </summary>
public class UINativeAdPopulator : MonoBehaviour
{
    public GameObject AdParent;
    public Text AdText;

    public void Populate(NativeAdLocation location)
    {
        string campaign = NativeAdManager.GetCampaign(location);
        if (AdParent != null)
        {
            AdParent.SetActive(campaign != null);
        }
        if (AdText != null)
        {
            AdText.text = campaign ?? string.Empty;
        }
    }
}
