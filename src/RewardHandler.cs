/*
 * Claims leaderboard rewards from a remote reward service and grants rewards to the player.
 * ClaimLeaderboardRewards shows a loading popup and starts at most one claim at a time.
 * OnLTERewardClaimed parses each returned item with ParseRawRewardData, records partition, rank,
 * score and tier from the message that offered the reward, grants everything through
 * ActivateRewards and opens the reward popup. ActivateRewards dispatches each reward by type to
 * the currency, perk, power-up and ship code, then saves locally and to the cloud unless its flags
 * say not to. The last rewards and any perk pack contents stay in fields so the popup can show
 * them later.
 */
using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using Profile;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardHandler : Singleton<RewardHandler>
{
    private IList<GameReward> m_lastGameRewards;
    private int m_lastPartition;
    private int m_lastRank;
    private int m_lastScore;
    private int m_lastTier;
    /// <summary>
    /// Cleared at the start of each claim result and replaced by every PerkPack or PerkPackLarge
    /// granted, so it holds only the last pack's contents.
    /// </summary>
    private IList<GameReward> m_lastPerkPackRewards;
    /// <summary>
    /// Kept from the claim request until its callback, which reads its data and marks it read.
    /// </summary>
    private GameMessage m_currentRewardMessage;
    /// <summary>
    /// Non-null while a claim is pending, which blocks any second claim.
    /// </summary>
    private AsyncPCubedOperation<RewardService.RewardClaimedData> pcubedOperation;

    public RewardHandler()
    {
        
    }

    private void Awake()
    {
        // Both lists start empty so the popup never receives null before a first claim.
        m_lastGameRewards = new List<GameReward>();
        m_lastPerkPackRewards = new List<GameReward>();
        pcubedOperation = null;
    }

    #region LeaderTheElite

    public void ClaimLeaderboardRewards(string rewardsGUID, GameMessage gameMessage)
    {
        if (this.pcubedOperation == null)
        {
            Singleton<PopupManager>.Instance.OpenPopup<LoadingPopup>(true);
            m_currentRewardMessage = gameMessage;
            // The service answers through OnLTERewardClaimed, which clears this field again.
            this.pcubedOperation = CoreObjectManager.ServiceManager.GetService<RewardService>().ClaimReward(rewardsGUID, this.OnLTERewardClaimed);
        }
        else
        {
            Log.Warning("Currently waiting on a PCubedOperation. Unable to claim reward.");
        }
    }

    private void OnLTERewardClaimed(RequestStatus status, Reward reward)
    {
        // Cleared before any error return, so a failed claim still allows a new one.
        this.pcubedOperation = null;
        if (status.PCubedError != PCubedErrorType.NoError)
        {
            Singleton<PopupManager>.Instance.ShowError(status.PCubedError, null);
            return;
        }

        List<GameReward> gameRewards = new List<GameReward>();
        foreach (Reward.Item rewardItem in reward.Items)
        {
            // A single unparseable item aborts the whole claim before anything is granted, since
            // granting happens only after the loop.
            IList<GameReward> tempRewards = ParseRawRewardData(rewardItem.Data);
            if (tempRewards == null)
            {
                Singleton<PopupManager>.Instance.ShowError(PCubedErrorType.InvalidRewardData, null);
                return;
            }
            gameRewards.AddRange(tempRewards);
        }

        m_lastGameRewards = gameRewards;
        m_lastPerkPackRewards = null;

        // A missing or non-numeric key leaves the value at 0 and logs a warning.
        RecordDataFromMsg(m_currentRewardMessage.Data, GameMessageConstants.Partition, out m_lastPartition);
        RecordDataFromMsg(m_currentRewardMessage.Data, GameMessageConstants.RewardRank, out m_lastRank);
        RecordDataFromMsg(m_currentRewardMessage.Data, GameMessageConstants.RewardScore, out m_lastScore);
        RecordDataFromMsg(m_currentRewardMessage.Data, GameMessageConstants.RewardTier, out m_lastTier);
        PlayerProfile.Experience.AddLeaderboardResult(this.m_lastPartition, this.m_lastRank, this.m_lastTier);

        // Set before ActivateRewards raises the currencies.
        UIController.Instance.HUD.GarageCurrencyDisplay.DelayUpdateUntilAnimationStarts = true;
        // Saves both locally and to the cloud, checks for duplicate skins and tags the grant with
        // the source tournament.
        ActivateRewards(gameRewards, false, false, false, true, "tournament");

        if (this.m_currentRewardMessage != null)
        {
            this.m_currentRewardMessage.FlagMessageAsRead();
            this.m_currentRewardMessage = null;
        }

        ShowLTERewardReceivedPopup();
    }

    private void RecordDataFromMsg(IDictionary<string, object> data, string key, out int value)
    {
        // Zero is also passed as the fallback to the lookup.
        value = 0;
        if (!Helpers.TryGetNumericValue<int>(data, key, value, out value))
        {
            Log.Warning("Could not record data from Reward Message! key:" + key);
        }
    }

    public void ShowLTERewardReceivedPopup()
    {
        // The popup is filled only when it already exists; it is opened either way.
        UILeaderboardRewardPopup popup = Singleton<PopupManager>.Instance.GetPopup<UILeaderboardRewardPopup>();
        if (popup != null)
        {
            popup.UpdateInfo(m_lastRank, m_lastScore, m_lastTier, m_lastGameRewards, m_lastPerkPackRewards);
        }
        Singleton<PopupManager>.Instance.OpenPopup<UILeaderboardRewardPopup>(true);
    }

    #endregion

    #region Generic

    /// <summary>
    /// unlockOnly grants perks and power-ups at amount 0 and skips the local save; ignoreCloudSave
    /// skips the cloud save; isLoading is passed through to power-up and skin grants.
    /// </summary>
    public void ActivateRewards(IList<GameReward> rewards, bool unlockOnly = false, bool ignoreCloudSave = false, 
                                bool isLoading = false, bool checkDuplicateSkins = false, string source = "")
    {
        // A null list returns early and saves nothing.
        if (rewards == null)
        {
            Log.Warning("Cannot activate a NULL list of rewards!");
            return;
        }

        foreach (GameReward reward in rewards)
        {
            if (reward.Type == RewardType.Tokens)
            {
                PlayerProfile.Tokens.Increase(reward.DataInt, ProfileCurrency.ChangeType.Awarded, true);
            }
            else if (reward.Type == RewardType.SoftCurrency)
            {
                PlayerProfile.SoftCurrency.Increase(reward.DataInt, ProfileCurrency.ChangeType.Awarded, true);
            }
            else if (reward.Type == RewardType.HardCurrency)
            {
                PlayerProfile.HardCurrency.Increase(reward.DataInt, ProfileCurrency.ChangeType.Awarded, true);
            }
            else if (reward.Type == RewardType.Perk)
            {
                // unlockOnly passes 0 in place of the reward's amount, so the perk is granted at
                // amount 0.
                Singleton<PerkManager>.Instance.AwardPerk(reward.DataString, !unlockOnly ? reward.DataInt : 0);
            }
            else if (reward.Type == RewardType.PerkPack)
            {
                // DataInt is passed to CreatePerkPack with false here and true for PerkPackLarge;
                // each perk in the pack is granted the same way as a single perk.
                this.m_lastPerkPackRewards = Singleton<DailyMissionRewardsManager>.Instance.CreatePerkPack(reward.DataInt, false);
                foreach (GameReward r in this.m_lastPerkPackRewards)
                {
                    Singleton<PerkManager>.Instance.AwardPerk(r.DataString, !unlockOnly ? r.DataInt : 0);
                }
            }
            else if (reward.Type == RewardType.PerkPackLarge)
            {
                this.m_lastPerkPackRewards = Singleton<DailyMissionRewardsManager>.Instance.CreatePerkPack(reward.DataInt, true);
                foreach (GameReward r in this.m_lastPerkPackRewards)
                {
                    Singleton<PerkManager>.Instance.AwardPerk(r.DataString, !unlockOnly ? r.DataInt : 0);
                }
            }
            else if (reward.Type == RewardType.PerkSlot)
            {
                Singleton<PerkManager>.Instance.AwardPerkSlot(reward.DataInt);
            }
            else if (reward.Type == RewardType.PowerUp)
            {
                Singleton<PowerUpManager>.Instance.AwardPowerUp(reward.DataString, !unlockOnly ? reward.DataInt : 0, isLoading);
            }
            else if (reward.Type == RewardType.Ships)
            {
                // Ships are always granted with 0, whatever DataInt holds.
                Singleton<ShipManager>.Instance.AwardShips(reward.DataString, 0);
            }
            else if (reward.Type == RewardType.ShipSkins)
            {
                if (checkDuplicateSkins)
                {
                    // A skin already unlocked only fills the duplicate popup here, which is not
                    // opened in this method; the skin is still granted below.
                    Skin skin = SkinRewardUtilities.GetSkinReward(reward.DataString);
                    if (skin != null
                        && skin.Unlocked)
                    {
                        DuplicateSkinPopup popup = Singleton<PopupManager>.Instance.GetPopup<DuplicateSkinPopup>();
                        popup.Populate(skin);
                    }
                }

                Singleton<ShipManager>.Instance.AwardSkins(reward.DataString, 0, source, isLoading);
            }
            else if (reward.Type == RewardType.ShipModules)
            {
                // Ignore deprecated
            }
            else
            {
                Log.Warning("Unable to award unknown reward type! type: " + reward.Type.ToString());
            }
        }

        // Save the game
        if (!unlockOnly)
        {
            // The cloud save below does not depend on unlockOnly.
            PlayerProfile.Save();
        }
        if (!ignoreCloudSave)
        {
            Singleton<CloudSaveManager>.Instance.Save(false);
        }
    }

    /// <summary>
    /// Returns null when the JSON is not an object, when no reward is found or on any exception.
    /// Each key is checked on its own, so one payload can yield several rewards, e.g. soft currency
    /// 100 with tokens 0 yields one SoftCurrency reward of 100.
    /// </summary>
    public static IList<GameReward> ParseRawRewardData(string rewardString)
    {
        IDictionary<string, object> payload = JSON.Deserialise(rewardString) as IDictionary<string, object>;
        if (payload == null)
        {
            return null;
        }

        IList<GameReward> gameRewards = new List<GameReward>();

        try
        {
            int tempAmount = 0;
            // Currency amounts of zero or less are skipped.
            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsSoftCurrency, tempAmount, out tempAmount))
            {
                if (tempAmount > 0)
                {
                    gameRewards.Add(new GameReward(RewardType.SoftCurrency, tempAmount));
                }
            }

            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsHardCurrency, tempAmount, out tempAmount))
            {
                if (tempAmount > 0)
                {
                    gameRewards.Add(new GameReward(RewardType.HardCurrency, tempAmount));
                }
            }

            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsTokens, tempAmount, out tempAmount))
            {
                if (tempAmount > 0)
                {
                    gameRewards.Add(new GameReward(RewardType.Tokens, tempAmount));
                }
            }

            string tempData = string.Empty;
            // The perk type key is read both as a string name and as a numeric id, each with its
            // own amount lookup; a missing amount logs a warning but still adds the perk.
            if (Helpers.TryGetTypedValue<string>(payload, GameMessageConstants.RewardsPerkType, tempData, out tempData) && !string.IsNullOrEmpty(tempData))
            {
                int tempLevel = 0;
                if (!Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPerkAmount, tempLevel, out tempLevel))
                {
                    Log.Warning("Could not find perk amount! ref:Type_1");
                }

                gameRewards.Add(new GameReward(RewardType.Perk, tempData, tempLevel));
            }

            int temptType = 0;
            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPerkType, temptType, out temptType) && temptType >= 0)
            {
                int tempLevel = 0;
                if (!Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPerkAmount, tempLevel, out tempLevel))
                {
                    Log.Warning("Could not find perk amount! ref:Type_2");
                }

                gameRewards.Add(new GameReward(RewardType.Perk, PerkTypes.Convert(temptType).ToString(), tempLevel));
            }

            int tempPack = 0;
            // Pack id 0 is accepted, while a perk slot needs a number above 0.
            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPerkPack, tempPack, out tempPack) && tempPack >= 0)
            {
                gameRewards.Add(new GameReward(RewardType.PerkPack, tempPack));
            }

            int tempPerkSlot = 0;
            if (Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPerkSlotNumber, tempPerkSlot, out tempPerkSlot) && tempPerkSlot > 0)
            {
                gameRewards.Add(new GameReward(RewardType.PerkSlot, tempPerkSlot));
            }

            string tempPowerUp = string.Empty;
            int tempPowerUpLevel = 0;
            // A power-up needs both a non-empty name and a level above 0.
            if (Helpers.TryGetTypedValue<string>(payload, GameMessageConstants.RewardsPowerUpType, tempPowerUp, out tempPowerUp) && !string.IsNullOrEmpty(tempPowerUp)
                && Helpers.TryGetNumericValue<int>(payload, GameMessageConstants.RewardsPowerUpLevel, tempPowerUpLevel, out tempPowerUpLevel) && tempPowerUpLevel > 0)
            {
                gameRewards.Add(new GameReward(RewardType.PowerUp, tempPowerUp, tempPowerUpLevel));
            }

            string tempShipType = string.Empty;
            if (Helpers.TryGetTypedValue<string>(payload, GameMessageConstants.RewardsShips, tempShipType, out tempShipType) && !string.IsNullOrEmpty(tempShipType))
            {
                gameRewards.Add(new GameReward(RewardType.Ships, tempShipType));
            }

            string tempShipSkin = string.Empty;
            if (Helpers.TryGetTypedValue<string>(payload, GameMessageConstants.RewardsShipSkins, tempShipSkin, out tempShipSkin) && !string.IsNullOrEmpty(tempShipSkin))
            {
                gameRewards.Add(new GameReward(RewardType.ShipSkins, tempShipSkin));
            }

            string tempShipModules = string.Empty;
            if (Helpers.TryGetTypedValue<string>(payload, GameMessageConstants.RewardsShipModules, tempShipModules, out tempShipModules) && !string.IsNullOrEmpty(tempShipModules))
            {
                // Module rewards are still parsed here, though ActivateRewards grants nothing for
                // them.
                gameRewards.Add(new GameReward(RewardType.ShipModules, tempShipModules));
            }

            // An empty result returns null, which OnLTERewardClaimed treats as invalid data.
            if (gameRewards.Count == 0)
            {
                return null;
            }
        }
        catch (Exception e)
        {
            Log.Error("Exception caught while parsing reward data! exception: " + e.Message);
            return null;
        }

        return gameRewards;
    }

    #endregion
}
