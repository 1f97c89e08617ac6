/// <summary>
/// Tracks the last item placed and how many times in a row it was placed, compared by reference.
/// IsDupeAllowed permits a repeat when nothing is tracked, when the limit is negative, or while the
/// count is below the limit. SceneMetaRepeatData takes the limit from the last scene's RepeatMax,
/// so RepeatMax 0 forbids any repeat.
/// </summary>
internal class RepeatDataBase<T> where T : class
{
    protected T m_data;
	protected int m_number;
	
	public void Reset() 
	{
        m_data = null;
        m_number = 0;
    }

    public T GetTile() 
	{
		return m_data;
	}

    public void SetTile( T data ) 
	{
        if( m_data == data ) 
		{
            m_number++;
        }
        else 
		{
			m_data = data;
			m_number = 1;
        }
    }

    public virtual bool IsDupeAllowed() 
	{
        if ( m_data == null ) return true;
		var repeatMax = GetRepeatValue();
		if( repeatMax < 0 ) return true;
		return m_number < repeatMax;
    }

    protected virtual int GetRepeatValue()
    {
        return -1;
    }
}

internal class SceneMetaRepeatData : RepeatDataBase<SceneMetaData>
{
    protected override int GetRepeatValue() 
	{
        return m_data.RepeatMax;
    }
}
