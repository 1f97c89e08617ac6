using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

/// <summary>
/// The rewards of daily missions: a mission's own reward, the seven-day loyalty rewards (Resources
/// "Data/LoyaltyRewards") and perk packs. Collecting a complete mission grants its reward through
/// the RewardHandler and shows it in the reward popup; the collect that finishes the day's
/// missions also grants the day's loyalty reward, and the popup then shows that one.
/// </summary>
public class DailyMissionRewardsManager : Singleton<DailyMissionRewardsManager>
{
	public const string LoyaltyRewardsPath = "Data/LoyaltyRewards";
	public const int PerkPackSize = 3;

	[Serializable]
	public class DailyMissionReward
	{
		public RewardType Reward;
		public int Quantity;
	}

	private List<DailyMissionReward> m_loyaltyRewards;

	public List<DailyMissionReward> LoyaltyRewards
	{
		get
		{
			if (m_loyaltyRewards == null)
			{
				LoadLoyaltyRewards();
			}
			return m_loyaltyRewards;
		}
	}

	/// <summary>A mission's reward; for a perk pack the amount is the pack index.</summary>
	public GameReward GetGameReward(DailyMission mission)
	{
		return new GameReward(mission.Reward, mission.RewardAmount);
	}

	/// <summary>Grants a complete, uncollected mission's reward; other missions are left alone.</summary>
	public void CollectReward(DailyMission mission)
	{
		if (mission == null || !mission.IsComplete || mission.IsCollected)
		{
			return;
		}

		DailyMissionManager manager = Singleton<DailyMissionManager>.Instance;
		List<GameReward> rewards = Grant(GetGameReward(mission));

		if (manager.MarkCollected(mission))
		{
			DailyMissionReward loyalty = LoyaltyRewards[manager.RewardIndex];
			mission = null;
			rewards = Grant(new GameReward(loyalty.Reward, loyalty.Quantity));
		}

		PopupManager popups = Singleton<PopupManager>.Instance;
		UIDailyMissionRewardPopUp popup = popups.GetPopup<UIDailyMissionRewardPopUp>();
		if (popup != null)
		{
			popup.Populate(mission, rewards);
			popups.OpenPopup<UIDailyMissionRewardPopUp>();
		}
	}

	/// <summary>
	/// Perk rewards for a pack: PerkPackSize different perks picked at random (every perk for a
	/// large pack), each with packIndex uses (at least one).
	/// </summary>
	public IList<GameReward> CreatePerkPack(int packIndex, bool large)
	{
		var perks = new List<PerkData>(PerkDatabase.Instance.Perks);
		int count = large ? perks.Count : Mathf.Min(PerkPackSize, perks.Count);
		int amount = Mathf.Max(1, packIndex);

		var rewards = new List<GameReward>();
		for (int i = 0; i < count; i++)
		{
			int pick = UnityEngine.Random.Range(0, perks.Count);
			rewards.Add(new GameReward(RewardType.Perk, perks[pick].ShortName, amount));
			perks.RemoveAt(pick);
		}
		return rewards;
	}

	/// <summary>Grants the reward, a perk pack as the perks in it; returns what was granted.</summary>
	private List<GameReward> Grant(GameReward reward)
	{
		var rewards = new List<GameReward>();
		if (reward.Type == RewardType.PerkPack || reward.Type == RewardType.PerkPackLarge)
		{
			rewards.AddRange(CreatePerkPack(reward.DataInt, reward.Type == RewardType.PerkPackLarge));
		}
		else
		{
			rewards.Add(reward);
		}
		Singleton<RewardHandler>.Instance.ActivateRewards(rewards, false, false, false, true, "dailymission");
		return rewards;
	}

	private void LoadLoyaltyRewards()
	{
		m_loyaltyRewards = new List<DailyMissionReward>();
		TextAsset data = Resources.Load<TextAsset>(LoyaltyRewardsPath);
		var tsv = new Data.TSVFileReader(data.text, true);
		for (int row = 0; row < tsv.NumRows; row++)
		{
			var reward = new DailyMissionReward();
			reward.Reward = (RewardType)Enum.Parse(typeof(RewardType), tsv.GetString(row, 1));
			reward.Quantity = tsv.GetInt(row, 2);
			m_loyaltyRewards.Add(reward);
		}
	}
}
