/*
 * Chooses the SetMetaData for each section index from every set loaded from Resources "Sets". Each
 * choice keys the random controller to the section and filters out disabled sets, sets outside
 * their appearance window, and sets among the last m_sectionRepeatControl picks. It then makes a
 * frequency-weighted draw from what remains. SelectSet stores the result as ActiveSet and appends
 * it to the history used for repeat exclusion.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetTracker
{
    public SetMetaData ActiveSet { get; private set; }
	public int CurrentIndex { get; set; }
	
    public GameRandom Random { get { return m_randomController.GetRandom(); } }
    public SetMetaData[] Sets { get { return m_sets; } }
    
    public SetTracker( LevelSchema schema )
    {
		m_levelSchema = schema;
        m_sets = Resources.LoadAll< SetMetaData >( "Sets" );
		// Section numbering starts at 1.
		CurrentIndex = 1;
    }
    
    public void Reset()
    {
		CurrentIndex = 1;
        m_previousSets.Clear();
    }
    
    public void SetSeed( int seed )
    {
        m_randomController.SetSeed( seed );
    }
    
    public void SelectSet()
    {
		// An override takes m_sets at that index directly, bypassing every filter.
		if( !m_isOverrideUsed ) 
		{
			ActiveSet = GetSetInfo( CurrentIndex );
		} 
		else
		{
			ActiveSet = m_sets[ m_overrideSetIndex ];
		}
        if( ActiveSet == null ) 
        {
            Debug.LogError( "SetTracker - No set found. Something has gone horribly wrong." );
        } 
        else
        {
            m_previousSets.Add( ActiveSet );
        }
    }
    
    public SetMetaData GetNextSetInfo() 
    {
        SetMetaData set = GetSetInfo( CurrentIndex + 1 );
        if( set == null )
        {
            Debug.LogError( "SetTracker - No set found. Something has gone horribly wrong." );
        }
        return set;
    }

	public void ForceSetOverride( int setIndex )
	{
		m_isOverrideUsed = setIndex != -1;
		if( m_isOverrideUsed ) m_overrideSetIndex = setIndex;
	}
    
	private SetMetaData GetSetInfo( int currentIndex )
	{
		// Keys the random controller to this section index before any draw.
		m_randomController.SetSection( currentIndex );
		List<SetMetaData> validSets = new List<SetMetaData>( m_sets );
		foreach( SetMetaData setData in m_sets )
		{
			if( !setData.Enabled )
			{
				validSets.Remove( setData );
			}
			// A non-positive AppearanceEnd means no upper bound, and a non-positive
			// AppearanceStart means no lower bound; otherwise both bounds are inclusive.
			if( setData.AppearanceEnd <= 0 )
			{
				if( currentIndex < setData.AppearanceStart )
				{
					validSets.Remove( setData );
				}
			}
			else if( setData.AppearanceStart <= 0 )
			{
				if( currentIndex > setData.AppearanceEnd )
				{
					validSets.Remove( setData );
				}
			}
			else if( currentIndex > setData.AppearanceEnd ||
			    currentIndex < setData.AppearanceStart )
			{
				validSets.Remove( setData );
			}
		}
		
		int repeat = m_levelSchema.m_sectionRepeatControl;
		// The history is walked oldest first, so the most recent set gets 0. With history [A, B,
		// C] and repeat 2, A gets 2 and stays, while B and C are removed.
		int setCountDown = m_previousSets.Count - 1;
        if( repeat != 0 )
		{
			foreach( SetMetaData prevSet in m_previousSets )
			{
				if( setCountDown < repeat )
				{
					validSets.Remove( prevSet );
				}
				setCountDown--;
			}
		}
		
		SetMetaData returnedMeta = null;
		if( validSets.Count == 0 ) 
		{
			Debug.LogError( "We did not find a valid set to use. Returning a random set." );
			// With no candidate left, the first loaded set is used regardless of filters.
			returnedMeta = m_sets[ 0 ];
		}
		else if( validSets.Count == 1 )
		{
			returnedMeta = validSets[ 0 ];
		}
		else
		{
			List< float > weights = new List< float >();
			float total = 0;
			foreach( SetMetaData setMeta in validSets )
			{
				// Cumulative weights: frequencies 1 and 3 give [1, 4].
				total += setMeta.Frequency;
				weights.Add( total );
			}
			int weightedIndex = GetWeightedIndex( weights );
			if( weightedIndex >= 0 )
			{
				returnedMeta = validSets[ weightedIndex ];
			}
		}
		return returnedMeta;
	}
	
	private int GetWeightedIndex( List< float > weights )
	{
		if( weights.Count == 0 )
		{
			Debug.LogError( "SetTracker::GetWeightedIndex() - No valid sets." );
			return -1;
		}
		GameRandom rand = m_randomController.GetRandom();
		// A selector up to the last cumulative weight picks the first entry it does not exceed, so
		// with [1, 4] a value of 0.8 picks index 0.
		float selector = rand.Range( 0, weights[ weights.Count - 1 ] );
		for( int index = 0; index < weights.Count; index++ )
		{
			if( selector <= weights[ index ] )
			{
				return index;
			}
		}
		Debug.LogError( "SetTracker::GetWeightedIndex() - Did not find a valid weight for any set" );
		return -1;
	}
	
	private SetMetaData[] m_sets;
	private LevelSchema m_levelSchema;
	private bool m_isOverrideUsed;
	private int m_overrideSetIndex;
	private List< SetMetaData > m_previousSets = new List< SetMetaData >();
	private GameHash m_randomController = new GameHash();
}
