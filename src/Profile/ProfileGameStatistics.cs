namespace Profile
{
    /// <summary>
    /// The type of PlayerProfile.GameStatistics: ResultsScreen names it ProfileGameStatistics,
    /// LightingSelector GameStatistics; both names serve the same object.
    /// </summary>
    public class ProfileGameStatistics : GameStatistics
    {
    }
}
