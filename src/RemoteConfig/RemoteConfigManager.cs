/*
 * Keeps the game's tunable settings in a ScriptableObject and overwrites them with values fetched
 * from a remote config service. Login and service-refresh events both ask for a refresh, which
 * goes ahead only when logged in, when the refresh timeout has expired and when no request is
 * pending. The reply restarts the timeout with the success or failure interval. On success, unless
 * a player setting says to ignore remote values, it copies each recognised key of the Settings
 * resource onto the settings object. A missing or unparsable key leaves the existing value in
 * place.
 */
using System.Globalization;
using UnityEngine;
using MelriLor.Core;
using MelriLor.PCubed;

namespace RemoteConfig
{
    /// <summary>
    /// Default values as edited on the asset. Time values are written as multiples of Minute = 60,
    /// so they count seconds: 12 * Minute = 720.
    /// </summary>
    public class FRRemoteConfigSettings : ScriptableObject
    {
        const float Minute = 60.0f;

        [Header("Kadington")]
        public bool IsKadingtonReleased;

        [Header("Advertising")]
        public float PlayTimeBeforeInterstitialAds          = 12.0f * Minute;
        public float MinPlayTimeBetweenInterstitialAds      = 6.0f * Minute;
        public int VideoAdRewardValue                       = 10;
        public float TimeBetweenNativeAds                   = 10.0f;

        [Header("Rate Game")]
        public float PlayTimeBeforeRateGameUpsell           = 15.0f * Minute;
        public float MinPlayTimeBetweenRateGameUpsells      = 80.0f * Minute;

		[Header("Facebook Upsell")]
		public float PlayTimeBeforeFacebookUpsell      		= 7.0f * Minute;
		public float MinPlayTimeBetweenFacebookUpsells      = 55.0f * Minute;

		[Header("OneTimeOffer Upsell")]
        public float PlayTimeBeforeOneTimeOfferUpsell       = 12.0f * Minute;
        public float MinPlayTimeBetweenOneTimeOfferUpsells  = 30.0f * Minute;

		[Header("PushNotification Upsell")]
		public float PlayTimeBeforePushUpsell      			= 9.0f * Minute;
		public float MinPlayTimeBetweenPushUpsells      	= 70.0f * Minute;

		[Header("Sale Upsell")]
		public float PlayTimeBeforeSaleUpsell      			= 9.0f * Minute;
		public float MinPlayTimeBetweenSaleUpsells      	= 70.0f * Minute;
		public float PlayTimeBeforeSaleGiftUpsell      		= 9.0f * Minute;
		public float MinPlayTimeBetweenSaleGiftUpsells      = 70.0f * Minute;

		[Header("Inbox Messages")]
        public float MinTimeBetweenSuccessfulInboxRefreshes = 2.0f * Minute;
        public float MinTimeBetweenFailedInboxRefreshes     = 10.0f;

        [Header("Leaderboard")]
        public float MinTimeBetweenLeaderboardRefreshes     = 20.0f;

        [Header("Remote Config")]
        public float MinTimeBetweenSuccessfulRemoteConfigs  = 5.0f * Minute;
        public float MinTimeBetweenFailedRemoteConfigs      = 10.0f;

        [Header("Cloud Saving")]
        public float MinTimeBetweenSuccessfulCloudSaves     = 5.0f * Minute;

        [Header("Kiip")]
        public int NumOfCompletedRunsForKiipReward          = 5;

        [Header("PowerUpUpsell")]
        public int RunsPerPowerUpUpsell                     = 3;
        public int PowerUpsellFrequency                     = 10;
        
        [Header("CurrencyConvert")]
        public int HardConversionQuantity                   = 5;
        public int SoftValueComparedToHard                  = 30;
        
        [Header("ReplayKitUpsell")]
        public int ReplayKitRunsBeforeFirstUpsell           = 2;
        public int ReplayKitRunsBeforeSecondUpsell          = 5;
        public int ReplayKitRunsBeforeThirdUpsell           = 10;

        public float PlayTimeBeforeAcceleratorUpsell       = 9.0f * Minute;
        public float MinPlayTimeBetweenAcceleratorUpsells  = 70.0f * Minute;


        public float PlayTimeBeforeIOSUpsell       			= 9.0f * Minute;
        public float MinPlayTimeBetweenIOSUpsells      		= 70.0f * Minute;
    }
}

public class RemoteConfigManager : Singleton<RemoteConfigManager>
{
    /// <summary>
    /// Sent to the service as AppVersionForConfigs before every request.
    /// </summary>
    public const int RemoteConfigAppVersion = 0;
    /// <summary>
    /// Name of the remote resource that LoadValuesFromSettingsConfig reads.
    /// </summary>
    private const string SettingsRemoteConfigName = "Settings";

    [SerializeField]
    private RemoteConfig.FRRemoteConfigSettings m_defaultSettings = null;
    
    private Timeout m_refreshTimeout;
    private MelriLor.PCubed.Services.RemoteConfigService m_remoteConfigService;
    /// <summary>
    /// Non-null while a request is outstanding, which blocks overlapping requests; ReceivedConfigs
    /// clears it.
    /// </summary>
    private MelriLor.PCubed.AsyncPCubedOperation<bool> m_pcubedRequestOperation;


    /// <summary>
    /// Returns the same object the remote values are written into, so readers see whatever values
    /// were last applied.
    /// </summary>
    public RemoteConfig.FRRemoteConfigSettings Settings
    {
        get
        {
            return m_defaultSettings;
        }
    }

    

    void Start()
    {
        // A missing asset is only logged, and Start carries on.
        if (m_defaultSettings == null)
        {
            Log.Error("DefaultSettings is null, probably due to .meta files changing. Please relink the config and commit PersistentObjects.");
        }

        // Starts at 0, and ShouldRefreshConfigs depends on its HasExpired.
        m_refreshTimeout = new Timeout(0);
        m_remoteConfigService = MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<MelriLor.PCubed.Services.RemoteConfigService>();
 
        m_pcubedRequestOperation = null;

        // Both events route into LoadRemoteConfigs, whose own guard decides whether a request is
        // actually sent.
        FRPCubedManager.PCubedLoggedInEvent += LoadRemoteConfigs;
        FRPCubedManager.PCubedRefreshServicesEvent += LoadRemoteConfigs;
    }

    public bool ShouldRefreshConfigs()
    {
        return Singleton<FRPCubedManager>.Instance.LoggedIn && m_refreshTimeout.HasExpired();
    }

    public void LoadRemoteConfigs()
    {
        Log.Debug("RemoteConfigManager : LoadRemoteConfigs()");
        // Skips while logged out, while the last refresh interval is still running, or while a
        // request is in flight.
        if (!ShouldRefreshConfigs() || m_pcubedRequestOperation != null)
        {
            Log.Debug("RemoteConfigManager : LoadRemoteConfigs() early escape!");
            return;
        }

        m_remoteConfigService.AppVersionForConfigs = RemoteConfigAppVersion;
        // The service calls ReceivedConfigs with the outcome, and m_pcubedRequestOperation stays
        // set until then.
        m_pcubedRequestOperation = m_remoteConfigService.RequestLatestConfig(false, ReceivedConfigs);
    }

    void ReceivedConfigs(bool success)
    {
        // On both outcomes the time is saved and the pending operation cleared first, so a later
        // LoadRemoteConfigs can proceed once the new interval passes.
        m_refreshTimeout.SaveTime();
        m_pcubedRequestOperation = null;

        if (success)
        {
            // With the player setting on, the fetch still counts as a success for timing, but the
            // settings object keeps its current values.
            if (Profile.PlayerSettings.Instance.Config.IgnoreRemoteConfigSettings)
            {
                Log.Warning("RemoteConfigManager : Ignoring remote configs! Due to player setting IgnoreRemoteConfigSettings being true.");
            }
            else
            {
                LoadValuesFromSettingsConfig();
            }

            Log.Debug("RemoteConfigManager : Received Configs!");

            // logging purposes only
            foreach (var resource in m_remoteConfigService.Resources)
            {
                Log.Debug("Config Received: " + resource.Value.ToString());
            }

            // Read after the values are applied, so a remote MinTimeBetweenSuccessfulRemoteConfigs
            // already governs this wait. By default the wait is 5 * 60 = 300 after success,
            // against 10 after failure.
            m_refreshTimeout.SetTimeout(m_defaultSettings.MinTimeBetweenSuccessfulRemoteConfigs);
        }
        else
        {
            m_refreshTimeout.SetTimeout(m_defaultSettings.MinTimeBetweenFailedRemoteConfigs);
            Log.Warning("RemoteConfigService failed to download config successfully. Using default values!");
        }
    }

    void LoadValuesFromSettingsConfig()
    {
        // Nothing changes when the Settings resource is absent or there is no settings object.
        var resource = m_remoteConfigService.GetResource(SettingsRemoteConfigName);
        if (resource == null || m_defaultSettings == null)
        {
            return;
        }

        // Each field passes its current value as the fallback, so it changes only when its key is
        // present and parses.
        m_defaultSettings.PlayTimeBeforeInterstitialAds = GetFloat(resource, "PlayTimeBeforeInterstitialAds", m_defaultSettings.PlayTimeBeforeInterstitialAds);
        // Several remote keys differ from the field names: MinTimeBetweenInterstitialAds here, and
        // PlayTimeBetweenRateGameUpsells, KiipRewardCompletedXRuns and KadingtonReleased below.
        // Renaming a field must leave these key strings as they are.
        m_defaultSettings.MinPlayTimeBetweenInterstitialAds = GetFloat(resource, "MinTimeBetweenInterstitialAds", m_defaultSettings.MinPlayTimeBetweenInterstitialAds);
        m_defaultSettings.VideoAdRewardValue = GetInt(resource, "VideoAdRewardValue", m_defaultSettings.VideoAdRewardValue);
        m_defaultSettings.TimeBetweenNativeAds = GetFloat(resource, "TimeBetweenNativeAds", m_defaultSettings.TimeBetweenNativeAds);

        m_defaultSettings.PlayTimeBeforeRateGameUpsell = GetFloat(resource, "PlayTimeBeforeRateGameUpsell", m_defaultSettings.PlayTimeBeforeRateGameUpsell);
        m_defaultSettings.MinPlayTimeBetweenRateGameUpsells = GetFloat(resource, "PlayTimeBetweenRateGameUpsells", m_defaultSettings.MinPlayTimeBetweenRateGameUpsells);

		m_defaultSettings.PlayTimeBeforeFacebookUpsell = GetFloat(resource, "PlayTimeBeforeFacebookUpsell", m_defaultSettings.PlayTimeBeforeFacebookUpsell);
		m_defaultSettings.MinPlayTimeBetweenFacebookUpsells = GetFloat(resource, "MinPlayTimeBetweenFacebookUpsells", m_defaultSettings.MinPlayTimeBetweenFacebookUpsells);

		m_defaultSettings.PlayTimeBeforePushUpsell = GetFloat(resource, "PlayTimeBeforePushUpsell", m_defaultSettings.PlayTimeBeforePushUpsell);
		m_defaultSettings.MinPlayTimeBetweenPushUpsells = GetFloat(resource, "MinPlayTimeBetweenPushUpsells", m_defaultSettings.MinPlayTimeBetweenPushUpsells);

        m_defaultSettings.PlayTimeBeforeOneTimeOfferUpsell = GetFloat(resource, "PlayTimeBeforeOneTimeOfferUpsell", m_defaultSettings.PlayTimeBeforeOneTimeOfferUpsell);
        m_defaultSettings.MinPlayTimeBetweenOneTimeOfferUpsells = GetFloat(resource, "MinPlayTimeBetweenOneTimeOfferUpsells", m_defaultSettings.MinPlayTimeBetweenOneTimeOfferUpsells);

        m_defaultSettings.MinTimeBetweenSuccessfulInboxRefreshes = GetFloat(resource, "MinTimeBetweenSuccessfulInboxRefreshes", m_defaultSettings.MinTimeBetweenSuccessfulInboxRefreshes);
        m_defaultSettings.MinTimeBetweenFailedInboxRefreshes = GetFloat(resource, "MinTimeBetweenFailedInboxRefreshes", m_defaultSettings.MinTimeBetweenFailedInboxRefreshes);

        m_defaultSettings.MinTimeBetweenLeaderboardRefreshes = GetFloat(resource, "MinTimeBetweenLeaderboardRefreshes", m_defaultSettings.MinTimeBetweenLeaderboardRefreshes);

        m_defaultSettings.MinTimeBetweenSuccessfulRemoteConfigs = GetFloat(resource, "MinTimeBetweenSuccessfulRemoteConfigs", m_defaultSettings.MinTimeBetweenSuccessfulRemoteConfigs);
        m_defaultSettings.MinTimeBetweenFailedRemoteConfigs = GetFloat(resource, "MinTimeBetweenFailedRemoteConfigs", m_defaultSettings.MinTimeBetweenFailedRemoteConfigs);

        m_defaultSettings.MinTimeBetweenSuccessfulCloudSaves = GetFloat(resource, "MinTimeBetweenSuccessfulCloudSaves", m_defaultSettings.MinTimeBetweenSuccessfulCloudSaves);

        m_defaultSettings.NumOfCompletedRunsForKiipReward = GetInt(resource, "KiipRewardCompletedXRuns", m_defaultSettings.NumOfCompletedRunsForKiipReward);

        m_defaultSettings.IsKadingtonReleased = GetBool(resource, "KadingtonReleased", m_defaultSettings.IsKadingtonReleased);
        
        m_defaultSettings.PowerUpsellFrequency = GetInt(resource, "PowerUpsellFrequency", m_defaultSettings.PowerUpsellFrequency);
        m_defaultSettings.RunsPerPowerUpUpsell = GetInt(resource, "RunsPerPowerUpUpsell", m_defaultSettings.RunsPerPowerUpUpsell);
        
        m_defaultSettings.SoftValueComparedToHard = GetInt(resource, "SoftValueComparedToHard", m_defaultSettings.SoftValueComparedToHard);
        m_defaultSettings.HardConversionQuantity = GetInt(resource, "HardConversionQuantity", m_defaultSettings.HardConversionQuantity);

        m_defaultSettings.ReplayKitRunsBeforeFirstUpsell = GetInt(resource, "ReplayKitRunsBeforeFirstUpsell", m_defaultSettings.ReplayKitRunsBeforeFirstUpsell);
        m_defaultSettings.ReplayKitRunsBeforeSecondUpsell = GetInt(resource, "ReplayKitRunsBeforeSecondUpsell", m_defaultSettings.ReplayKitRunsBeforeSecondUpsell);
        m_defaultSettings.ReplayKitRunsBeforeThirdUpsell = GetInt(resource, "ReplayKitRunsBeforeThirdUpsell", m_defaultSettings.ReplayKitRunsBeforeThirdUpsell);

		m_defaultSettings.PlayTimeBeforeAcceleratorUpsell = GetFloat(resource, "PlayTimeBeforeAcceleratorUpsell", m_defaultSettings.PlayTimeBeforeAcceleratorUpsell);
		m_defaultSettings.MinPlayTimeBetweenAcceleratorUpsells = GetFloat(resource, "MinPlayTimeBetweenAcceleratorUpsells", m_defaultSettings.MinPlayTimeBetweenAcceleratorUpsells);
        
		m_defaultSettings.PlayTimeBeforeIOSUpsell = GetFloat(resource, "PlayTimeBeforeIOSUpsell", m_defaultSettings.PlayTimeBeforeIOSUpsell);
        m_defaultSettings.MinPlayTimeBetweenIOSUpsells = GetFloat(resource, "MinPlayTimeBetweenIOSUpsells", m_defaultSettings.MinPlayTimeBetweenIOSUpsells);
    }

    /// <summary>
    /// Looks up the key and parses it with the invariant culture, so "7.5" reads as 7.5 on any
    /// device locale and "7.5e2" as 750, while "1,000" fails. A null resource, a missing key or an
    /// unparsable string returns defaultValue.
    /// </summary>
    private float GetFloat(MelriLor.PCubed.Services.RemoteConfigResource resource, string key, float defaultValue)
    {
        if (resource == null)
        {
            return defaultValue;
        }

        string valueAsString;
        float valueAsFloat;
        if (resource.ResourceData.TryGetValue(key, out valueAsString) && float.TryParse(valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out valueAsFloat))
        {
            return valueAsFloat;
        }

        return defaultValue;
    }

    /// <summary>
    /// int.TryParse uses the current culture and integer style, so "12.5" fails and the default is
    /// kept.
    /// </summary>
    private int GetInt(MelriLor.PCubed.Services.RemoteConfigResource resource, string key, int defaultValue)
    {
        if (resource == null)
        {
            return defaultValue;
        }

        string valueAsString;
        int valueAsInt;
        if (resource.ResourceData.TryGetValue(key, out valueAsString) && int.TryParse(valueAsString, out valueAsInt))
        {
            return valueAsInt;
        }

        return defaultValue;
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case, while "1" or "yes" fails and
    /// returns defaultValue.
    /// </summary>
    private bool GetBool(MelriLor.PCubed.Services.RemoteConfigResource resource, string key, bool defaultValue)
    {
        if (resource == null)
        {
            return defaultValue;
        }

        string valueAsString;
        bool valueAsBool;
        if (resource.ResourceData.TryGetValue(key, out valueAsString) && bool.TryParse(valueAsString, out valueAsBool))
        {
            return valueAsBool;
        }

        return defaultValue;
    }

    /// <summary>
    /// Writes one name/value pair to the debug log.
    /// </summary>
    private void LogSetting(string name, string value)
    {
        Log.Debug("RemoteConfig - Setting: " + name + ", Value: " + value);
    }
}
