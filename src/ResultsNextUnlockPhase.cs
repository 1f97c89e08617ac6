/*
 * Either Initialise fills in the level number and one line per reward from LevelUpPopUp.Describe,
 * or InitialiseMaxLevel blanks both texts and shows the max-level info; Play then only activates
 * the object.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what the next level unlocks, or that the player is at the top level.
/// </summary>
public class ResultsNextUnlockPhase : MonoBehaviour
{
    [SerializeField]
    private Text m_levelText;
    [SerializeField]
    private Text m_rewardsText;
    [SerializeField]
    private GameObject m_maxLevelInfo;

    public int NextLevel { get; private set; }
    public IList<GameReward> Rewards { get; private set; }

    public void Initialise(IList<GameReward> rewards, int level)
    {
        NextLevel = level;
        Rewards = rewards;
        m_levelText.text = level.ToString();
        var text = new StringBuilder();
        // An empty rewards list leaves the rewards text empty; a null list throws here.
        foreach (GameReward reward in rewards)
        {
            text.AppendLine(LevelUpPopUp.Describe(reward));
        }
        m_rewardsText.text = text.ToString();
        m_maxLevelInfo.SetActive(false);
    }

    public void InitialiseMaxLevel()
    {
        // NextLevel 0 and null Rewards mark the top-level case for code reading these properties.
        NextLevel = 0;
        Rewards = null;
        m_levelText.text = string.Empty;
        m_rewardsText.text = string.Empty;
        m_maxLevelInfo.SetActive(true);
    }

    public void Play()
    {
        gameObject.SetActive(true);
    }
}
