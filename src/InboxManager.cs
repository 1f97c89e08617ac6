using System.Collections.Generic;
using MelriLor.Core;

/// <summary>
/// The player's inbox messages, and the amounts of the welcome gift.
/// </summary>
public class InboxManager : Singleton<InboxManager>
{
    public int WelcomeRewardCoinsAmount = 500;
    public int WelcomeRewardShardsAmount = 10;

    private List<GameMessage> m_messages = new List<GameMessage>();

    public void ClearMessages()
    {
        m_messages.Clear();
    }
}
