using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Profile
{
    /// <summary>
    /// Power-ups unlocked since the player last looked at them (for this session), and the one
    /// selected for runs, kept by its short name and found again in the power-up database; and the
    /// level of each power-up unlocked, by short name, which the database loads back.
    /// </summary>
    public class PowerUpProgress
    {
        [JsonIgnore]
        public List<PowerUpData> RecentlyUnlocked { get; private set; } = new List<PowerUpData>();

        [JsonInclude]
        public string SelectedPowerUpName { get; private set; }

        [JsonInclude]
        public Dictionary<string, int> Levels { get; private set; } = new Dictionary<string, int>();

        [JsonIgnore]
        public PowerUpData SelectedPowerUp
        {
            get
            {
                if (string.IsNullOrEmpty(SelectedPowerUpName))
                {
                    return null;
                }
                foreach (WeightedPowerUpData entry in PowerUpDatabase.Instance.PowerUps)
                {
                    if (entry.PowerUpData.ShortName == SelectedPowerUpName)
                    {
                        return entry.PowerUpData;
                    }
                }
                return null;
            }
            set { SelectedPowerUpName = value != null ? value.ShortName : null; }
        }

        public void RemoveRecentlyUnlocked(PowerUpData data)
        {
            RecentlyUnlocked.Remove(data);
        }
    }
}
