/*
 * Drives one daily mission row in two layouts, an in-progress panel and a completed panel, which
 * share a description, progress and reward icon. A populator calls Initialise first, then
 * SetDescription and SetProgress, then one of the three Set...State methods. That order matters
 * because SetProgress and the reward lookup read the mission stored by Initialise. Only the
 * Complete state wires the collect button, and pressing it hands the mission to the daily mission
 * manager's rewards for collection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class UIDailyMission : MonoBehaviour
{
    /// <summary>
    /// Mirrors which layout was last applied; None is only held between Initialise and the next
    /// Set...State call.
    /// </summary>
    public enum State
    {
        None,
        InProgress,
        Complete,
        Collected,
    }

    public GameObject InProgressParentObject;
    public GameObject CompletedParentObject;

    [Header("In-Progress Objects")]
    public Text Description;
    public Text Progress;
    public Slider Slider;
    public UIDailyMissionRewardIcon RewardIcon;

    [Header("Completed Objects")]
    public Text CompletedDescription;
    public Text CompletedProgress;
    public Slider CompletedSlider;
    public UIDailyMissionRewardIcon CompletedRewardIcon;
    public GameObject CompletedLightning;
    public GameObject CompletedTick;
    public Button CollectButton;

    public State MissionState;

    DailyMission m_mission;
    bool m_isAnimating;

    public void Initialise(DailyMission mission)
    {
        // Stored before the icon updates below, because GetReward looks up the reward by this
        // mission.
        m_mission = mission;
        MissionState = State.None;

        UpdateRewardIcon(RewardIcon, GetReward());
        UpdateRewardIcon(CompletedRewardIcon, GetReward());
    }

    public void SetDescription(string description)
    {
        Description.text = description;
        CompletedDescription.text = description;
    }

    /// <summary>
    /// ratio drives both sliders, while progressX and progressY are the current and target counts,
    /// printed as "current / target" in both layouts.
    /// </summary>
    public void SetProgress(float ratio, int progressX, int progressY)
    {
        Slider.value = ratio;
        CompletedSlider.value = ratio;

        // The three distance mission types format both numbers as distances with units; every
        // other type formats them as currency, e.g. progress 3 of 10 becomes FormatCurrency(3) + "
        // / " + FormatCurrency(10).
        if (m_mission.MissionType == DailyMissionType.DistanceInAirTotal ||
            m_mission.MissionType == DailyMissionType.DistanceInSingleRun   ||
            m_mission.MissionType == DailyMissionType.DistanceFromTricks )
        {
            Progress.text = Utilities.FormatDistanceWithMeasurement(progressX) + " / " + Utilities.FormatDistanceWithMeasurement(progressY);
            CompletedProgress.text = Progress.text;
        }
        else
        {
            Progress.text = Utilities.FormatCurrency(progressX) + " / " + Utilities.FormatCurrency(progressY);
            CompletedProgress.text = Progress.text;
        }
    }

    public void SetCompleteState()
    {
        InProgressParentObject.SetActive(false);
        CompletedParentObject.SetActive(true);
        // The Completed trigger plays the transition into the completed layout, unlike
        // SetCollectedState, which jumps straight to the final animator state.
        GetComponent<Animator>().SetTrigger("Completed");
        

        CompletedTick.gameObject.SetActive(false);
        CompletedLightning.gameObject.SetActive(true);
        CollectButton.gameObject.SetActive(true);

        MissionState = State.Complete;

        HookUpButton();
    }

    public void SetInProgressState()
    {
        InProgressParentObject.SetActive(true);
        CompletedParentObject.SetActive(false);

        CompletedTick.gameObject.SetActive(false);
        CompletedLightning.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(false);

        MissionState = State.InProgress;
    }

    public void SetCollectedState()
    {
        InProgressParentObject.SetActive(false);
        CompletedParentObject.SetActive(true);
        // Plays the completed animator state directly, so an already collected row shows its final
        // look without replaying the completion transition.
        GetComponent<Animator>().Play("MissionEntry_completed");

        CompletedTick.gameObject.SetActive(true);
        CompletedLightning.gameObject.SetActive(false);
        CollectButton.gameObject.SetActive(false);

        MissionState = State.Collected;
    }

    private void AnimateOut()
    {
    }

    private void HookUpButton()
    {
        // Populate can apply the Complete state to the same row again, so clearing first stops
        // CollectReward from being added on each refresh and firing several times per press.
        CollectButton.onClick.RemoveAllListeners();
        CollectButton.onClick.AddListener(CollectReward);
    }

    private void CollectReward()
    {
        Singleton<AudioManager>.Instance.PlayManagedSFX(Singleton<FRAudioLibrary>.Instance.CollectButtonPress);

        // Collection is delegated to the rewards manager by mission; this row's MissionState is
        // not changed here.
        Singleton<DailyMissionManager>.Instance.Rewards.CollectReward(m_mission);

        AnimateOut();
    }

    private GameReward GetReward()
    {
        return Singleton<DailyMissionManager>.Instance.Rewards.GetGameReward(m_mission);
    }

    /// <summary>
    /// Perk packs hide the currency icon. Any type not listed here only logs a warning and shows
    /// nothing.
    /// </summary>
    private void UpdateRewardIcon(UIDailyMissionRewardIcon rewardIcon, GameReward reward)
    {
        switch (reward.Type)
        {
            case RewardType.SoftCurrency:
                // DataInt carries the amount shown beside the currency icon; the same reward is
                // applied to both layouts' icons.
                rewardIcon.SetCurrencyIconState(RewardType.SoftCurrency, reward.DataInt);
                break;
            case RewardType.HardCurrency:
                rewardIcon.SetCurrencyIconState(RewardType.HardCurrency, reward.DataInt);
                break;
            case RewardType.Tokens:
                rewardIcon.SetCurrencyIconState(RewardType.Tokens, reward.DataInt);
                break;
            case RewardType.PerkPack:
                rewardIcon.SetPerksIconState(reward.DataInt);
                break;
            default:
                {
                    Debug.LogWarning("Unhandled reward type: " + reward.Type);
                    break;
                }
        }
    }

    public void OnMissionComplete()
    {
    }
}
