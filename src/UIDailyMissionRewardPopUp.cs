/*
 * Presents the rewards from a daily mission or a loyalty day and hands them out when Collect is
 * pressed. Populate must run before the button or the analytics call, because both read the reward
 * list it stores. The type of the first reward picks the currency, perk or skin layout. A null
 * mission marks a loyalty reward, which replaces the title and sends an analytics event. Pressing
 * Collect passes the list to the HUD currency display, then either opens the duplicate skin popup
 * or closes this one, and drops the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using MelriLor.Analytics;
using MelriLor.Core;

public class UIDailyMissionRewardPopUp : UIPopup
{
    public Text Title;
    public UIRewardIcon[] Icons;
    public UISkinReward SkinRewardIcon;
    public Button CollectButton;

    [Header("Parents")]
    public GameObject PerkGroupParent;
    public GameObject CurrencyParent;
    public GameObject SkinParent;
    public GameObject CurrencyIcon;

    private List<GameReward> m_rewards;
    private int m_loyaltyDay;
    
    [Header("Localisation")]
    public string PerksWonKey   = "ID_DM_YOU_WON_PERKS";    
	public string CurrencyWonKey = "ID_DM_YOU_WON_REWARD";
    public string LoyaltyKey    = "ID_DM_LOYALTY_REWARD_DAY_FORMAT";

    protected override void Awake()
    {
        base.Awake();       
        HookUpButton();
        InitialiseButtonSFX();
    }

    void OnDisable()
    {
        if (CurrencyIcon != null)
        {
            // Keeps the currency icon at zero scale while closed; Populate also zeroes it each
            // time it runs.
            CurrencyIcon.transform.localScale = Vector3.zero;
        }
    }

    public void Populate(DailyMission mission, List<GameReward> rewardsEarned, bool collectImmediately=false)
    {
        m_rewards = rewardsEarned;
        // RewardIndex is zero-based, so index 2 is shown and reported as day 3.
        m_loyaltyDay = Singleton<DailyMissionManager>.Instance.RewardIndex + 1;

        // Throws on an empty list. The first reward alone decides the layout, and for currency and
        // skins it is the only reward shown.
        RewardType rewardType = rewardsEarned[0].Type;

        CostType costType = CostType.None;

        if (CurrencyIcon != null)
        {
            CurrencyIcon.transform.localScale = Vector3.zero;
        }

        switch (rewardType)
        {
            case RewardType.SoftCurrency:
            case RewardType.HardCurrency:            
            case RewardType.Tokens:
                {
                    if      (rewardType == RewardType.SoftCurrency) costType = CostType.Coin;
                    else if (rewardType == RewardType.HardCurrency) costType = CostType.Premium;
                    else if (rewardType == RewardType.Tokens) costType = CostType.Token;

                    Title.text = UILocalise.GetLocalizedString(CurrencyWonKey);
                    PerkGroupParent.SetActive(false);
                    CurrencyParent.SetActive(true);
                    SkinParent.SetActive(false);

                    CurrencyParent.GetComponent<CurrencyIconModel>().SetState(costType, rewardsEarned[0].DataInt);
                }
                break;

            case RewardType.Perk:
                Title.text = UILocalise.GetLocalizedString(PerksWonKey);

                PerkGroupParent.SetActive(true);
                CurrencyParent.SetActive(false);
                SkinParent.SetActive(false);

                // Icons is a fixed pool; with 2 rewards and 4 icons, icons 0 and 1 are filled and
                // icons 2 and 3 are hidden by the loop below.
                if (rewardsEarned.Count > Icons.Length)
                {
                    Debug.LogError("Incorrect number of rewards created: " + rewardsEarned.Count);
                }

                for (int i = 0; i < rewardsEarned.Count; i++)
                {
                    GameReward reward = rewardsEarned[i];

                    // DataString holds the perk's short name for the database lookup, and DataInt
                    // holds the quantity.
                    PerkData perk = PerkDatabase.Instance.GetPerkByShortName(reward.DataString);

                    Icons[i].gameObject.SetActive(true);
                    Icons[i].SetNewIcon(perk.Icon);
                    Icons[i].SetNewDescription(UILocalise.GetLocalizedString(perk.Name));
                    Icons[i].SetQuantity(reward.DataInt);
                }

                for (int i = rewardsEarned.Count; i < Icons.Length; i++)
                {
                    Icons[i].gameObject.SetActive(false);
                }
                break;

            case RewardType.ShipSkins:

                PerkGroupParent.SetActive(false);
                CurrencyParent.SetActive(false);
                SkinParent.SetActive(true);

                // The skin layout keeps whatever title was last set, and a reward that resolves to
                // no skin leaves the icon unpopulated.
                Skin skinReward = SkinRewardUtilities.GetSkinReward(rewardsEarned[0]);
                if (skinReward != null)
                    SkinRewardIcon.Populate(skinReward);

                break;

            default:
                break;
        }

        // Runs after the switch so the loyalty title overrides the layout's title.
        if (mission == null)
        {
            Title.text = UILocalise.GetLocalizedString(LoyaltyKey, m_loyaltyDay);
            FireAnalyticsEvent();
        }
    }

    private void HookUpButton()
    {
        if (CollectButton != null)
        {
            CollectButton.onClick.RemoveAllListeners();
            CollectButton.onClick.AddListener(OnCollectPressed);
        }
    }

    private void OnCollectPressed()
    {
        Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.MailCollect);
		
        UIController.Instance.HUD.GarageCurrencyDisplay.ActivateRewards(m_rewards);
        ExcludeFromStack = true;
        CurrencyParent.GetComponent<CurrencyIconModel>().SetState(CostType.None);

        DuplicateSkinPopup dupeSkinPopup = Singleton<PopupManager>.Instance.GetPopup<DuplicateSkinPopup>();

        // If the duplicate skin popup holds content, it is opened instead of closing this one;
        // otherwise the skin icon's resources are released before closing.
        if (dupeSkinPopup.IsPopulated)
        {
            Singleton<PopupManager>.Instance.OpenPopup<DuplicateSkinPopup>(false);
        }
        else
        {
            SkinRewardIcon.UnloadResources();
            Singleton<PopupManager>.Instance.ClosePopup();
        }
        
        // Cleared once the rewards are handed to the HUD, so Populate must supply a new list
        // before the next use.
        m_rewards = null;
    }

    public void FireAnalyticsEvent()
    {
        AnalyticEvent analyticEvent = MelriLor.Analytics.Analytics.Event("Daily Mission Loyalty Reward");

        // Analytics may return no event, and then nothing is sent.
        if (analyticEvent == null)
            return;

        analyticEvent.AddInt("Day", m_loyaltyDay);

        for (int i = 0; i < m_rewards.Count; i++)
        {
            if (m_rewards[i] == null)
                continue;

            // Keys are numbered from 1 by list position, so a skipped null at index 0 makes the
            // first keys Reward2, Reward2DataInt and, when present, Reward2DataString.
            string prefix = string.Format("Reward{0}", i + 1);
            analyticEvent.AddString(prefix, m_rewards[i].Type.ToString());
            analyticEvent.AddInt(prefix + "DataInt", m_rewards[i].DataInt);
            if(!string.IsNullOrEmpty(m_rewards[i].DataString))
                analyticEvent.AddString(prefix + "DataString", m_rewards[i].DataString);
        }

        analyticEvent.Send();
    }
}
