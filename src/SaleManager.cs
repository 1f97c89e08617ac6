using System;
using MelriLor.Core;
using MelriLor.Core.Bank;
using MelriLor.PCubed;
using MelriLor.Store;

/// <summary>
/// Works out the active sale from the store catalogue every frame and raises SaleEnded when the
/// sale timer runs out.
/// </summary>
[UnityEngine.RequireComponent(typeof(EventTimer))]
public class SaleManager : Singleton<SaleManager>
{
	public enum SaleType
	{
		None,
		PriceSlashSale,
		BonusSale
	}
	
	public static event Action SaleEnded;

	// Public Properties
	public SaleType ActiveSaleType
	{
		get { return m_activeSale; }
	}
	
	public bool IsOnSale
	{
		// Needs a network connection, so going offline hides the sale without clearing
		// m_activeSale.
		get { return NetworkState.IsOnline && (m_activeSale > SaleType.None); }
	}
	
	// Members
	private const string SaleName = "sale";
	private const string BonusName = "bonus";
	
	public EventTimer Timer;
	
	private SaleType m_activeSale;

	public void ReceivedSaleAnnouncement(GameMessage message)
	{
		// Ignore the message, sales are read from the store catalogue.
	}
	
	// Have to call this to trick unity into creating a GameObject for the singleton instance
	public void Touch()
	{

	}

	private void Awake()
	{	
		Timer = GetComponent<EventTimer>();
	}
	
	private void Update()
	{
		bool wasOnSale = IsOnSale;
		UpdateSales();
		
		// A sale that is still listed when the timer has expired is cleared here; UpdateSales sets
		// it again each frame, so SaleEnded is raised only on the frame that ends it.
		if (IsOnSale && !Timer.IsActive)
		{
			m_activeSale = SaleType.None;

			if (wasOnSale && SaleEnded != null)
			{
				SaleEnded();
			}
		}
	}

	private void UpdateSales()
	{
		SaleInformation sale = null;
		
		var catalogue = Singleton<StoreManager>.Instance.Catalogue;
		foreach (var product in catalogue.Products)
		{
			if (product.OnSale)
			{
				if (sale == null)
				{
					// If this is the first sale we've found then store it as the most-recent.
					sale = product.Sale;
				}
				else if (product.Sale.Priority > sale.Priority)
				{
					// We have a new 'most recent', so store it away.
					sale = product.Sale;
				}
				else
				{
					// Nuttin' do, I sae
				}
			}
		}

		if (sale == null)
		{
			// We now know that we are no longer on (or there is no) sale to report.
			EndTimer();
		}
		else
		{
			OnSaleStarted(sale);
		}
	}
	
	private void OnSaleStarted(SaleInformation sale)
	{
		// Names other than these two leave the previous sale type in place but still reset the
		// timer.
		if (sale.Name == SaleName)
		{
			m_activeSale =  SaleType.PriceSlashSale;
		}
		else if (sale.Name == BonusName)
		{
			m_activeSale =  SaleType.BonusSale;
		}

		Timer.SetSaleExpiry((int)(sale.Expires - Helpers.EpochTimeStamp).TotalSeconds);
	}

	private void EndTimer()
	{
		m_activeSale =  SaleType.None;
		
		// -1 is passed when no sale is found.
		Timer.SetSaleExpiry(-1);
	}
}
