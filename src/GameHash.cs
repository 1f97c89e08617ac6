/// <summary>
/// Gives the level's random sequence for a map seed and a section: setting either restarts the
/// sequence from a hash of both, so the same seed and section always give the same draws.
/// </summary>
public class GameHash
{
	private int m_seed;
	private int m_section;
	private GameRandom m_random = new GameRandom( 0 );

	public GameHash()
	{
		Restart();
	}

	public void SetSeed( int seed )
	{
		m_seed = seed;
		Restart();
	}

	public void SetSection( int section )
	{
		m_section = section;
		Restart();
	}

	public GameRandom GetRandom()
	{
		return m_random;
	}

	private void Restart()
	{
		m_random.SetState( Hash( (uint)m_seed, (uint)m_section ) );
	}

	// Mixes the two values (murmur3 finaliser) so neighbouring seeds or sections give unrelated
	// sequences.
	private static uint Hash( uint seed, uint section )
	{
		uint h = seed * 0x85EBCA6Bu ^ ( section + 0x9E3779B9u ) * 0xC2B2AE35u;
		h ^= h >> 16;
		h *= 0x85EBCA6Bu;
		h ^= h >> 13;
		h *= 0xC2B2AE35u;
		h ^= h >> 16;
		return h;
	}
}
