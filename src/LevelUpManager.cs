/*
 * Holds the player's level table and applies experience to it. LoadLevelInfoFromFile reads the
 * Data/LevelingData text resource into m_levels, one row per level with the level number, the
 * experience needed to reach it, and reward codes in the remaining columns. The lookup methods
 * index that list by level minus one, so rows are expected to run 1, 2, 3 and so on. AddExperience
 * spends experience level by level against the player profile, ResetToLevel re-grants kept rewards
 * up to a level, and the static ExperienceMultiplier scales experience earned from distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor;
using MelriLor.Core;

public class LevelUpManager : Singleton<LevelUpManager>
{   
    /// <summary>
    /// Pairs a level number with its rewards; built by the GetRewardsFromLevel overload that
    /// collects into a list.
    /// </summary>
    public struct LevelUpReward
    {
        public int Level;
        public IList<GameReward> Rewards;

        public LevelUpReward(int level, IList<GameReward> rewards)
        {
            Level = level;
            Rewards = rewards;
        }
    }

    /// <summary>
    /// Count of loaded rows, which equals the top level number only while rows are numbered from 1
    /// without gaps.
    /// </summary>
    public int MaxPossibleLevel
    {
        get { return Levels.Count; }
    }

    public bool PlayerAtMaxLevel
    {
        get { return (Profile.PlayerProfile.Experience.CurrentLevel == MaxPossibleLevel); }
    }
    
    public List<LevelUpLevel> Levels
    {
        get { return m_levels; }
    }


    public static float ExperienceMultiplier { get; set; }

    /// <summary>
    /// distance / 100 is integer division done before the multiply: 250 with a multiplier of 1.5
    /// gives 2 * 1.5 = 3, and any distance under 100 gives 0.
    /// </summary>
    public static int ConvertDistanceToExperience(int distance)
    {
        return Mathf.CeilToInt((distance / 100) * ExperienceMultiplier);
    }


    // Members
    private List<LevelUpLevel> m_levels = new List<LevelUpLevel>();

    private const int InvalidData = -1;


    public void Awake()
    {
        LoadLevelInfoFromFile();
        ExperienceMultiplier = 1.0f;
    }

    public void ResetMultipliers()
    {
        ExperienceMultiplier = 1.0f;
    }

    public void LoadLevelInfoFromFile()
    {
        // A fresh list, so calling this again replaces the table instead of appending to it.
        m_levels = new List<LevelUpLevel>();

        TextAsset data = Resources.Load("Data/LevelingData") as TextAsset;
        var tsv = new Data.TSVFileReader(data.text, true);

        for (int row = 0; row < tsv.NumRows; row++)
        {
            // Check for valid data
            int levelNumber = (int) tsv.GetInt(row, 0);
            int expReq = (int) tsv.GetInt(row, 1);
            var rewards = new List<GameReward>();

            for (int col = 2; col < tsv.NumColumns; col++)
            {
                string rewardRawString = tsv.GetString(row, col);
                
                GameReward reward = GenerateGameRewardFromRawData(rewardRawString);
                if(reward != null)
                {
                    rewards.Add(reward);
                }
            }

				// A row whose level number is 0 is dropped with a warning, after its reward codes
				// have already been parsed.
				if (levelNumber != 0)
				{
					LevelUpLevel level = new LevelUpLevel(levelNumber, expReq, rewards);
					m_levels.Add(level);
				}
				else
				{
					Log.Warning("Cannot read LevelingData, skipping level, invalid data found! level:" + levelNumber + ", expReq:" + expReq);
				}
        }

        // A failed check only logs an error; the loaded levels stay in use.
        if (!ValidateLevelUpData())
        {
            Log.Error("LevelingData did not pass validation! Check information is sequential and correct.");
        }
    }

    /// <summary>
    /// Codes are a type letter, one separator character and a payload, e.g. "P:BeFaster" gives type
    /// P and payload BeFaster. P and U look the payload up in their databases and give null with a
    /// warning if nothing is found, C parses an amount that stays 0 if the payload is not a number,
    /// S needs no payload, and any other letter gives null. An empty string or one starting with
    /// '0' means no reward.
    /// </summary>
    public static GameReward GenerateGameRewardFromRawData(string rawData)
    {
        // Input data example: "P:BeFaster"
        if (string.IsNullOrEmpty(rawData) || rawData[0] == '0')
            return null;

        GameReward reward = null;

        // Split the strings
        char type = rawData[0];
        rawData = rawData.Remove(0, 2);
                        
        // decode raw data in game reward
        if (type == 'P')
        {
            PerkData data = PerkDatabase.Instance.GetPerkByEnum(PerkTypes.Convert(rawData));
            if (data != null)
            {
                // All new perks should start out as level zero!
                int currentLevel = 0;
                reward = new GameReward(RewardType.Perk, data.ShortName, currentLevel);
            }
            else
            {
                Log.Warning("Could not find Perk Data! name:" + rawData);
            }
        }
        else if (type == 'U')
        {
            PowerUpData data = PowerUpDatabase.Instance.GetPowerUpByEnum(PowerUpTypes.Convert(rawData));
            if (data != null)
            {
                int amount = 0;
                reward = new GameReward(RewardType.PowerUp, data.ShortName, amount);
            }
            else
            {
                Log.Warning("Could not find PowerUp Data! name:" + rawData);
            }
        }
        else if (type == 'C')
        {
            int amount = 0;
            int.TryParse(rawData, out amount);
            reward = new GameReward(RewardType.HardCurrency, amount);
        }
        else if (type == 'S')
        {
            reward = new GameReward(RewardType.PerkSlot);
        }
        else
        {
            Log.Warning("LevelUpManager trying to generate reward from unknown data! code:" + type);
        }

        return reward;
    }

    /// <summary>
    /// Only a jump of more than one between neighbouring rows fails, so 1, 2, 4 fails while
    /// repeated or descending numbers pass; an empty or one-row table passes.
    /// </summary>
    public bool ValidateLevelUpData()
    {
		bool result = true;
        LevelUpLevel currLevel = null;

        foreach (var level in m_levels)
        {
            if(currLevel == null)
            {
                currLevel = level;
                continue;
            }

            // Confirm the new level is only ONE above
            if (level.Number - currLevel.Number > 1)
            {
                result = false;
                break;
            }

            // Update current level
            currLevel = level;
        }
		return result;
    }

    /// <summary>
    /// Experience is stored as progress toward the next level, not as a lifetime total: each level
    /// gained subtracts that level's requirement. Example: at level 2 with 50 experience, adding
    /// 200 where levels 3 and 4 need 100 and 120 leaves 250, then 150, then 30, so the player rises
    /// two levels and keeps 30 if level 5 needs more than 30.
    /// </summary>
    public void AddExperience(int newExperience)
    {
		// Always add on the new experience
        int newTotalExp = Profile.PlayerProfile.Experience.Experience + newExperience;
        // Check to see if we need to move up to the next level (taking into account the player might skip multiple levels!
		// based on the amount of experience given!)
		int nextLevel = Profile.PlayerProfile.Experience.CurrentLevel + 1;

		int levelIncrease = 0;
		// Past the last level GetExperienceRequiredForLevel returns 0, so the loop is entered
		// there and the else branch ends it with experience set to 0; a player already at the top
		// level keeps no experience.
		while (newTotalExp >= GetExperienceRequiredForLevel(nextLevel))
		{
            if (IsValidLevel(nextLevel))
            {
                // Yes subtract it from our new total experience
                newTotalExp -= GetExperienceRequiredForLevel(nextLevel);

                // Sanity check the new total
                if (newTotalExp < 0)
                {
                    newTotalExp = 0;
                    Log.Warning("We miss calculated something! experience should NOT go below zero!");
                }
            }
            else
            {
                // Stop processing the data, we reached the max level possible!
                newTotalExp = 0;
                break;
            }

            levelIncrease++;
            nextLevel++;
		}

        // Check to make sure we didn't somehow magically increase our level past the max!
        if(Profile.PlayerProfile.Experience.CurrentLevel + levelIncrease > MaxPossibleLevel)
        {
            Log.Warning("We miss calculated something! The player should NOT be able to increase its level above the Max Possible!");
            levelIncrease = MaxPossibleLevel - Profile.PlayerProfile.Experience.CurrentLevel;
        }

        // Add a kiip moment
        if(levelIncrease > 0)
            AdvertisingManager.Instance.SaveKiipMoment("leveled_up", 0d);

        // Save all our changes
		Profile.PlayerProfile.Experience.IncreaseLevel(levelIncrease);
        // IncreaseLevel runs even when levelIncrease is 0, and the remaining experience is written
        // after the level change.
        Profile.PlayerProfile.Experience.Experience = newTotalExp;
    }

    public int GetExperienceRequiredForLevel(int level)
    {
        if (!IsValidLevel(level))
        {
            Log.Warning("Cannot get info using invalid level key! key:" + level);
            return 0;
        }

        // Index level - 1 assumes the row for level N sits at position N - 1 in m_levels.
        return m_levels[level - 1].ExperienceRequired;
    }

    public IList<GameReward> GetRewardsFromLevel(int level)
    {
        if (!IsValidLevel(level))
        {
            Log.Warning("Cannot get rewards using invalid level key! key:" + level);
            return null;
        }

        return m_levels[level - 1].Rewards;
    }

    /// <summary>
    /// Appends an entry to rewards only when that list is given and the level has at least one
    /// reward; the level's rewards are returned either way, and null for an invalid level.
    /// </summary>
    public IList<GameReward> GetRewardsFromLevel(int level, ref IList<LevelUpReward> rewards)
    {
        if (!IsValidLevel(level))
        {
            Log.Warning("Cannot get rewards using invalid level key! key:" + level);
            return null;
        }

        IList<GameReward> levelRewards = m_levels[level - 1].Rewards;
		if (rewards != null && (levelRewards != null) && (levelRewards.Count > 0))
        {
			rewards.Add(new LevelUpReward(level, levelRewards));
        }
        
        return levelRewards;
    }

    public bool IsValidLevel(int level)
    {
        // Valid levels run from 1 to MaxPossibleLevel inclusive, so 0 and negatives are rejected.
        return (level <= 0 || level > MaxPossibleLevel) ? false : true;
    }

    public void ResetToLevel(int newLevel, int newExperience = 0, bool isLoading = false)
    {

        // Check to make sure the data is valid
        if (!IsValidLevel(newLevel) || (newExperience < 0))
        {
            string msg = string.Format("[level:{0}, exp:{1}]", newLevel, newExperience);
            Log.Warning("Trying to reset the player's level or experience to an invalid values! " + msg);
            return;
        }

        // Create a list of all the rewards the player should have from this point
        List<GameReward> accumulatedRewards = new List<GameReward>();
        // Stops at the first row numbered above newLevel, which relies on rows being in ascending
        // order.
        foreach (var level in m_levels)
        {
            // Break out if the level is too high
            if (level.Number > newLevel)
                break;

            // Gather all the rewards in one spot
            foreach (var reward in level.Rewards)
            {
                // Ignore hard-currency and tokens, those we don't need to re-grant to the player
                if (reward.Type != RewardType.Invalid
                 && reward.Type != RewardType.HardCurrency 
                 && reward.Type != RewardType.Tokens)
                {
                    accumulatedRewards.Add(reward);
                }
            }
        }


        // Reactivate all the rewards
        RewardHandler.Instance.ActivateRewards(accumulatedRewards, true, true, isLoading, false, "levelup");
        UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards (accumulatedRewards);

    }

    /// <summary>
    /// Re-reads the resource instead of using m_levels, so rows with level 0 are included and a
    /// level is listed once for each S code in its row; P and U codes are still looked up and may
    /// log warnings.
    /// </summary>
    public List<int> GetPerkSlotUnlockLevels()
    {
        List<int> levelsWithPerkSlots = new List<int>();

        TextAsset data = Resources.Load("Data/LevelingData") as TextAsset;
        var tsv = new Data.TSVFileReader(data.text, true);

        for (int row = 0; row < tsv.NumRows; row++)
        {
            // Check for valid data
            int levelNumber = (int)tsv.GetInt(row, 0);

            for (int col = 2; col < tsv.NumColumns; col++)
            {
                string rewardRawString = tsv.GetString(row, col);

                GameReward reward = GenerateGameRewardFromRawData(rewardRawString);
                if (reward != null && reward.Type == RewardType.PerkSlot)
                {
                    levelsWithPerkSlots.Add(levelNumber);
                }
            }
        }

        return levelsWithPerkSlots;
    }

}
