using System.Collections.Generic;

/// <summary>
/// A message in the player's inbox: its data (see GameMessageConstants), the rewards it carries,
/// and whether it has been read.
/// </summary>
public class GameMessage
{
    public IDictionary<string, object> Data { get; private set; }
    public IList<GameReward> Rewards { get; private set; }
    public bool IsRead { get; private set; }

    public GameMessage(IDictionary<string, object> data, IList<GameReward> rewards)
    {
        Data = data ?? new Dictionary<string, object>();
        Rewards = rewards ?? new List<GameReward>();
    }

    public void FlagMessageAsRead()
    {
        IsRead = true;
    }
}
