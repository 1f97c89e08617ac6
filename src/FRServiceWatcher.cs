/// <summary>
/// Counts pending services and raises OnServicesFinished whenever a check finds the count at zero.
/// </summary>
public class FRServiceWatcher
{
	public delegate void ServicesFinished();
	public event ServicesFinished OnServicesFinished;

	int m_pendingServices;
	
	public FRServiceWatcher()
	{
		m_pendingServices = 0;
	}

	public void AddService()
	{
		++m_pendingServices;
	}

	public void CheckServicesFinished()
	{
		if ( m_pendingServices == 0 )
		{
			OnServicesFinished();
		}
	}

	public void ServiceFinished()
	{
		--m_pendingServices;
		CheckServicesFinished();
	}
}
