using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// The player's inbox messages, and the amounts of the welcome gift. The unread messages are fetched
/// from the server after login and on service refreshes (at most once per
/// MinTimeBetweenSuccessfulInboxRefreshes, or MinTimeBetweenFailedInboxRefreshes after a failure), and
/// the inbox's native ad campaign is renewed every TimeBetweenNativeAds.
/// </summary>
public class InboxManager : Singleton<InboxManager>
{
    public int WelcomeRewardCoinsAmount = 500;
    public int WelcomeRewardShardsAmount = 10;

    private List<GameMessage> m_messages = new List<GameMessage>();
    private Timeout m_refreshTimeout = new Timeout(0);
    private Timeout m_nativeAdTimeout = new Timeout(0);
    private bool m_requestPending;

    /// <summary>The messages received, oldest first, read ones included.</summary>
    public List<GameMessage> Messages
    {
        get { return m_messages; }
    }

    // The remote settings, or the defaults when the scene holds none.
    private static RemoteConfig.FRRemoteConfigSettings Settings
    {
        get
        {
            RemoteConfigManager remoteConfig = FindObjectOfType<RemoteConfigManager>();
            return remoteConfig != null && remoteConfig.Settings != null ? remoteConfig.Settings : UnityEngine.ScriptableObject.CreateInstance<RemoteConfig.FRRemoteConfigSettings>();
        }
    }

    void OnEnable()
    {
        FRPCubedManager.PCubedLoggedInEvent += RefreshMessages;
        FRPCubedManager.PCubedRefreshServicesEvent += RefreshMessages;
    }

    void OnDisable()
    {
        FRPCubedManager.PCubedLoggedInEvent -= RefreshMessages;
        FRPCubedManager.PCubedRefreshServicesEvent -= RefreshMessages;
        NativeAdManager.EndCampaign(NativeAdLocation.Inbox);
    }

    void Update()
    {
        if (m_nativeAdTimeout.HasExpired())
        {
            m_nativeAdTimeout = new Timeout(Settings.TimeBetweenNativeAds);
            NativeAdManager.RequestCampaign(NativeAdLocation.Inbox);
        }
    }

    /// <summary>Forgets the messages; the next refresh fetches them again at once.</summary>
    public void ClearMessages()
    {
        m_messages.Clear();
        m_refreshTimeout = new Timeout(0);
    }

    public void RefreshMessages()
    {
        if (m_requestPending || !m_refreshTimeout.HasExpired())
        {
            return;
        }
        m_requestPending = true;
        CoreObjectManager.ServiceManager.GetService<MessageService>().RequestMessages(ReceivedMessages);
    }

    private void ReceivedMessages(RequestStatus status, List<Message> messages)
    {
        m_requestPending = false;
        bool success = status.PCubedError == PCubedErrorType.NoError;
        m_refreshTimeout = new Timeout(success ? Settings.MinTimeBetweenSuccessfulInboxRefreshes : Settings.MinTimeBetweenFailedInboxRefreshes);
        if (!success)
        {
            ErrorTypes.LogError(status.PCubedError);
            return;
        }
        foreach (Message message in messages)
        {
            if (!m_messages.Exists((m) => m.ID == message.ID))
            {
                var data = JSON.Deserialise(message.Data) as IDictionary<string, object>;
                m_messages.Add(new GameMessage(data, RewardHandler.ParseRawRewardData(message.Data)) { ID = message.ID });
            }
        }
    }
}
