using System.Collections.Generic;
using MelriLor.Core;
using Profile;

/// <summary>
/// Keeps the store's offer messages in step with what the player has bought: an offer is advertised
/// only while it has not been purchased.
/// </summary>
public class StoreMessaging : Singleton<StoreMessaging>
{
    private List<string> m_offers = new List<string>();

    public void ProcessStoreMessages()
    {
        m_offers.Clear();
        if (!PlayerProfile.GameSettings.HasPurchasedFirstTimeOffer)
        {
            m_offers.Add("first_time_offer");
        }
        if (!PlayerProfile.GameSettings.HasPurchasedDoubler)
        {
            m_offers.Add("doubler");
        }
    }
}
