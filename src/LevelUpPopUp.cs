/*
 * Fills the level-up popup with the player's current level and one line for each reward of every
 * level gained, and plays sounds as it opens and when Continue closes it.
 */
using System.Collections.Generic;
using System.Text;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a run that levelled up: the level reached and the rewards of each level gained.
/// Continue goes back to the results.
/// </summary>
public class LevelUpPopUp : UIPopup
{
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Text m_rewardsText;

    public IList<LevelUpManager.LevelUpReward> Rewards { get; private set; }

    public void Initialise(IList<LevelUpManager.LevelUpReward> rewards)
    {
        Rewards = rewards;
        // The level is read from the profile when this runs, not worked out from the rewards.
        m_levelText.text = Profile.PlayerProfile.Experience.CurrentLevel.ToString();

        var text = new StringBuilder();
        // The levels' reward lists are flattened into one text, one line per reward; an empty list
        // leaves the text blank.
        foreach (LevelUpManager.LevelUpReward levelReward in rewards)
        {
            foreach (GameReward reward in levelReward.Rewards)
            {
                text.AppendLine(Describe(reward));
            }
        }
        m_rewardsText.text = text.ToString();
    }

    public override void OnBeginTransitionIn()
    {
        base.OnBeginTransitionIn();
        Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.LevelUp);
    }

    public void _OnButtonClick_Continue()
    {
        Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.LevelUpContinue);
        Singleton<PopupManager>.Instance.ClosePopup();
    }

    /// <summary>
    /// "Perk BeFaster", "HardCurrency 50", "PerkSlot".
    /// </summary>
    public static string Describe(GameReward reward)
    {
        // A string payload wins over the number; an empty DataString with DataInt 0 gives the type
        // alone.
        if (!string.IsNullOrEmpty(reward.DataString))
        {
            return reward.Type + " " + reward.DataString;
        }
        return reward.DataInt != 0 ? reward.Type + " " + reward.DataInt : reward.Type.ToString();
    }
}
