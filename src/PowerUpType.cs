/// <summary>
/// The power-ups picked up in a run. The values are bit numbers in RunStatTracker.PowerUpsUsed.
/// </summary>
public enum PowerUpType
{
	Magnet,
	CoinCache,
	SignalScrambler,
	MaxGear
}
