using System.Collections.Generic;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// A message in the player's inbox: its data (see GameMessageConstants), the rewards it carries,
/// and whether it has been read. One from the server has the server's ID, and the server is told
/// when it is read, so it is not sent again.
/// </summary>
public class GameMessage
{
    public IDictionary<string, object> Data { get; private set; }
    public IList<GameReward> Rewards { get; private set; }
    public bool IsRead { get; private set; }
    public long ID { get; set; }

    public GameMessage(IDictionary<string, object> data, IList<GameReward> rewards)
    {
        Data = data ?? new Dictionary<string, object>();
        Rewards = rewards ?? new List<GameReward>();
    }

    public void FlagMessageAsRead()
    {
        IsRead = true;
        CoreObjectManager.ServiceManager.GetService<MessageService>().MarkAsRead(ID);
    }
}
