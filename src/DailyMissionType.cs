/// <summary>
/// What a daily mission counts. "Total" missions add up over the day's runs; "SingleRun" missions
/// and ReachZone need the amount within one run.
/// </summary>
public enum DailyMissionType
{
	DistanceTotal,
	DistanceInSingleRun,
	DistanceInAirTotal,
	DistanceFromTricks,
	CoinsTotal,
	CoinsInSingleRun,
	ReachZone,
	Jumps,
	PerfectZones,
	PursuerEvades,
	PowerUpsCollected,
	BoostInAir,
	PlayTime
}
