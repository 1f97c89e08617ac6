using System.Collections.Generic;
using MelriLor.Core;

/// <summary>
/// Reads the skin a skin reward gives (its data is a ship JSON naming one skin, as
/// ShipManager.CreateSkinRewardJSON writes it).
/// </summary>
public static class SkinRewardUtilities
{
    public static Skin GetSkinReward(string rewardData)
    {
        List<Skin> skins = Singleton<ShipManager>.Instance.GetSkinsFromReward(rewardData, 0);
        return (skins != null && skins.Count > 0) ? skins[0] : null;
    }

    public static Skin GetSkinReward(GameReward reward)
    {
        return reward != null ? GetSkinReward(reward.DataString) : null;
    }
}
