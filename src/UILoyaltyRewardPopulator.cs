/*
 * Builds the loyalty day tiles once, from a template plus a final tile, and refreshes their states
 * from the daily mission manager's reward index. Refreshes happen on Start, on each later enable
 * and on day resets. A reset repopulates the rewards, so tiles hidden by the complete state show
 * their reward again. A reset that arrives while inactive is deferred to the next enable.
 */
using UnityEngine;
using System.Collections.Generic;

using MelriLor.Core;

public class UILoyaltyRewardPopulator : MonoBehaviour
{
    public UILoyaltyReward LoyaltyRewardTemplate;
    public UILoyaltyReward FinalReward;

    private UILoyaltyReward[] m_rewards = new UILoyaltyReward[DailyMissionManager.LoyaltyDays];
    private bool m_initialised = false;
    private bool m_qeuedHardRefresh = false;

    void Start()
    {
        // On the first enable OnEnable runs before Start, while m_initialised is still false, so
        // the first build and refresh happen here.
        if (!m_initialised)
        {
            CreateDailyRewards();
            RefreshUI(false);
            m_initialised = true;
        }
    }

    /// <summary>
    /// A day reset that arrived while inactive is handled on the next enable by repopulating the
    /// tiles; the queued flag is then cleared.
    /// </summary>
    void OnEnable()
    {
        if (m_initialised)
        {
            if (m_qeuedHardRefresh)
            {
                RefreshUI(true);
                m_qeuedHardRefresh = false;
            }
            else
            {
                RefreshUI(false);
            }
        }
    }

    /// <summary>
    /// This is a public so our daily reset manager can call it (DRM calls all public methods)
    /// </summary>
    public void OnDayReset()
    {
        if (m_initialised)
        {
            if (this.gameObject.activeInHierarchy)
            {
                RefreshUI(true);
            }
            else
            {
                m_qeuedHardRefresh = true;
            }
        }
    }

    private void CreateDailyRewards()
    {
        // The template itself is day 1 and FinalReward fills the last slot at index 6; indexes 1
        // to 5 are clones placed under the template's parent.
        m_rewards[0] = LoyaltyRewardTemplate;
        for(int i = 1; i < 6; ++i)
        {
            UILoyaltyReward reward = GameObject.Instantiate<UILoyaltyReward>(LoyaltyRewardTemplate);
            reward.transform.SetParent(LoyaltyRewardTemplate.transform.parent, false);
            m_rewards[i] = reward;
        }
        m_rewards[6] = FinalReward;
        PopulateElements();
    }

    private void PopulateElements()
    {
        List<DailyMissionRewardsManager.DailyMissionReward> rewards = Singleton<DailyMissionRewardsManager>.Instance.LoyaltyRewards;

        if (rewards == null)
        {
            MelriLor.Core.Log.Error("Rewards daily rewards, check DailyMissionRewardsManager.");
            return;
        }

        for (int i = 0; i < DailyMissionManager.LoyaltyDays; ++i)
        {
            // Moving each tile to the end in index order makes sibling order match day order and
            // puts FinalReward last.
            m_rewards[i].transform.SetAsLastSibling();
            m_rewards[i].SetDayIndex(i+1);
            m_rewards[i].SetReward(rewards[i].Reward, rewards[i].Quantity);
        }
    }

    private void RefreshUI(bool repopulateElements=false)
    {
        if (repopulateElements)
            PopulateElements();

        // RewardIndex indexes m_rewards, so it must lie within 0 to LoyaltyDays - 1. For example,
        // index 2 marks tiles 0 and 1 Complete, tile 2 Current and highlighted, and tiles 3 onward
        // Incomplete.
        int dayIndex = Singleton<DailyMissionManager>.Instance.RewardIndex;
        for (int i = 0; i < dayIndex; ++i)
        {
            m_rewards[i].SetState(UILoyaltyReward.State.Complete);
            m_rewards[i].SetAsCurrentDay(i == dayIndex);
        }

        // Once bonus missions are running, today's tile also counts as complete while keeping its
        // highlight.
        UILoyaltyReward.State state = Singleton<DailyMissionManager>.Instance.IsDoingBonusMissions == true ? UILoyaltyReward.State.Complete : UILoyaltyReward.State.Current;
        m_rewards[dayIndex].SetState(state);
        m_rewards[dayIndex].SetAsCurrentDay(true);

        //if we arent currently on reward 7
        if (dayIndex + 1 < DailyMissionManager.LoyaltyDays)
        {
            //set any remaining missions as not complete
            for (int i = dayIndex + 1; i < DailyMissionManager.LoyaltyDays; ++i)
            {
                m_rewards[i].SetState(UILoyaltyReward.State.Incomplete);
                m_rewards[i].SetAsCurrentDay(false);
            }
        }
    }
}
