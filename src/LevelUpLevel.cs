using System.Collections.Generic;

/// <summary>
/// One level of the levelling table: its number, the experience needed to reach it from the level
/// before, and the rewards it grants.
/// </summary>
public class LevelUpLevel
{
    public int Number { get; private set; }
    public int ExperienceRequired { get; private set; }
    public IList<GameReward> Rewards { get; private set; }

    public LevelUpLevel(int number, int experienceRequired, List<GameReward> rewards)
    {
        Number = number;
        ExperienceRequired = experienceRequired;
        Rewards = rewards;
    }
}
