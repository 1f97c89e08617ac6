/*
 * Every change goes through Spend or Increase, which move Current and then pass the same amount to
 * Record, where the ChangeType alone picks which total grows. Only Current and the three totals
 * are serialized.
 */
using System.Text.Json.Serialization;

namespace Profile
{
    /// <summary>
    /// One currency balance with lifetime totals by kind of change. An increase made with
    /// deferDisplay is held back from the HUD (Undisplayed) until the HUD animates it in.
    /// </summary>
    public class ProfileCurrency
    {
        public enum ChangeType
        {
            Awarded,
            Spent,
            Converted
        }

        [JsonInclude]
        public int Current { get; private set; }
        [JsonInclude]
        public int TotalAwarded { get; private set; }
        [JsonInclude]
        public int TotalSpent { get; private set; }
        [JsonInclude]
        public int TotalConverted { get; private set; }

        /// <summary>
        /// Not saved, so it is 0 after a load; nothing in this class lowers it.
        /// </summary>
        [JsonIgnore]
        public int Undisplayed { get; set; }

        public bool CanAfford(int cost)
        {
            return Current >= cost;
        }

        public void Spend(int amount, ChangeType changeType)
        {
            // No balance check here: spending 30 from 20 leaves Current at -10; CanAfford is a
            // separate check.
            Current -= amount;
            Record(amount, changeType);
        }

        public void Increase(int amount, ChangeType changeType, bool deferDisplay = false)
        {
            Current += amount;
            if (deferDisplay)
            {
                Undisplayed += amount;
            }
            Record(amount, changeType);
        }

        private void Record(int amount, ChangeType changeType)
        {
            // The total follows the type, not the direction: Increase(50, Converted) adds 50 to
            // both Current and TotalConverted.
            switch (changeType)
            {
                case ChangeType.Awarded:
                    TotalAwarded += amount;
                    break;
                case ChangeType.Spent:
                    TotalSpent += amount;
                    break;
                case ChangeType.Converted:
                    TotalConverted += amount;
                    break;
            }
        }
    }
}
