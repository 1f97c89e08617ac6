using System;
using System.Collections.Generic;

/// <summary>
/// The native ad campaigns running, one per location, each a native ad from the ad service; raises
/// CampaignReady when one arrives and CampaignExpired when one ends.
/// </summary>
public static class NativeAdManager
{
    public static event Action CampaignReady;
    public static event Action CampaignExpired;

    private static Dictionary<NativeAdLocation, string> s_campaigns = new Dictionary<NativeAdLocation, string>();

    public static void StartCampaign(NativeAdLocation location, string text)
    {
        s_campaigns[location] = text;
        if (CampaignReady != null)
        {
            CampaignReady();
        }
    }

    /// <summary>
    /// Asks the ad service for a native ad for the location; it runs there once ready.
    /// </summary>
    public static void RequestCampaign(NativeAdLocation location)
    {
        MelriLor.Advertising.Advertising.CacheNativeAd(location.ToString(), (ad) => StartCampaign(location, ad.Text));
    }

    public static void EndCampaign(NativeAdLocation location)
    {
        if (s_campaigns.Remove(location) && CampaignExpired != null)
        {
            CampaignExpired();
        }
    }

    /// <summary>
    /// The text of the campaign at the location, or null when none runs there.
    /// </summary>
    public static string GetCampaign(NativeAdLocation location)
    {
        string text;
        return s_campaigns.TryGetValue(location, out text) ? text : null;
    }
}
