using System;
using System.Globalization;
using System.Text.Json.Serialization;

namespace Profile
{
    /// <summary>
    /// Lifetime statistics of the player. GreatestDistance only changes through SetGreatestDistance.
    /// </summary>
    public class GameStatistics
    {
        public float TotalPlayTime { get; set; }
        public int GameCount { get; set; }
        [JsonInclude]
        public int GreatestDistance { get; private set; }
        public int PreviousDistance { get; set; }
        [JsonInclude]
        public int RunsSinceHighScore { get; private set; }
        [JsonInclude]
        public int DaysPlayed { get; private set; }
        [JsonInclude]
        public string LastDayPlayed { get; private set; }
        [JsonInclude]
        public int WeatherConditionsSeen { get; private set; }
        [JsonInclude]
        public long TotalDistance { get; private set; }
        [JsonInclude]
        public float TotalTimeInAir { get; private set; }
        [JsonInclude]
        public int TotalPowerupsCollected { get; private set; }
        [JsonInclude]
        public int TotalCoins { get; private set; }

        /// <summary>
        /// Counts each calendar day (local time) once.
        /// </summary>
        public void UpdateDaysPlayed()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (LastDayPlayed != today)
            {
                LastDayPlayed = today;
                DaysPlayed++;
            }
        }

        /// <summary>
        /// Keeps the greater of the stored and the given distance.
        /// </summary>
        public void SetGreatestDistance(int distance)
        {
            if (distance > GreatestDistance)
            {
                GreatestDistance = distance;
            }
        }

        /// <summary>
        /// A run without a high score adds one to RunsSinceHighScore; a high score resets it.
        /// </summary>
        public void HighScoreSet(bool set)
        {
            RunsSinceHighScore = set ? 0 : RunsSinceHighScore + 1;
        }

        public void SetWeatherConditionsSeen(int count)
        {
            WeatherConditionsSeen = count;
        }

        public void AddDistance(int distance)
        {
            TotalDistance += distance;
        }

        public void AddTimeInAir(float seconds)
        {
            TotalTimeInAir += seconds;
        }

        public void AddPowerupsCollected(int count)
        {
            TotalPowerupsCollected += count;
        }

        public void AddCoins(int coins)
        {
            TotalCoins += coins;
        }
    }
}
