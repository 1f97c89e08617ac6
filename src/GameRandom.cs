using System.Collections.Generic;

/// <summary>
/// A seeded random sequence (xorshift), so the same state always gives the same draws.
/// </summary>
public class GameRandom
{
	private uint m_state;

	public GameRandom( uint state )
	{
		SetState( state );
	}

	public void SetState( uint state )
	{
		// Xorshift never leaves a zero state, so zero is replaced.
		m_state = state != 0 ? state : 0x9E3779B9u;
	}

	/// <summary>
	/// An int from min up to but not including max; min when the range is empty.
	/// </summary>
	public int Range( int min, int max )
	{
		if( max <= min ) return min;
		return min + (int)( Next() % (uint)( max - min ) );
	}

	/// <summary>
	/// A float from min to max, both included.
	/// </summary>
	public float Range( float min, float max )
	{
		float t = ( Next() & 0xFFFFFF ) / (float)0xFFFFFF;
		return min + ( max - min ) * t;
	}

	/// <summary>
	/// Picks an index with a chance proportional to its weight; -1 when no weight is positive.
	/// For example, weights 1, 3 and 2 give the second index for a draw in (1,4].
	/// </summary>
	public int WeightedIndex( IList<float> weights )
	{
		float total = 0f;
		foreach( float weight in weights )
		{
			total += weight > 0f ? weight : 0f;
		}
		if( total <= 0f ) return -1;
		float selector = Range( 0f, total );
		float sum = 0f;
		int last = -1;
		for( int index = 0; index < weights.Count; index++ )
		{
			if( weights[ index ] <= 0f ) continue;
			sum += weights[ index ];
			last = index;
			if( selector <= sum ) return index;
		}
		return last;
	}

	private uint Next()
	{
		uint x = m_state;
		x ^= x << 13;
		x ^= x >> 17;
		x ^= x << 5;
		m_state = x;
		return x;
	}
}
