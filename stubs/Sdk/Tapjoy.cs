// Stand-in for the Tapjoy offerwall SDK (TapjoyUnity): connecting succeeds, a requested placement's content is ready
// at once, showing it opens and closes its view, and the currency balance is 0 unless a test's own call sets it.
using System;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		// Stand-in only: the user's balance of the app's virtual currency at the offerwall service, and its name.
		public static int Balance;
		public static string CurrencyName = "Shards";

		public static bool IsConnected { get; private set; }

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<int> OnViewWillOpen;
		public static event Action<int> OnViewDidClose;
		public static event Action<string, int> OnAwardCurrencyResponse;
		public static event Action<string> OnAwardCurrencyResponseFailure;
		public static event Action<string, int> OnSpendCurrencyResponse;
		public static event Action<string> OnSpendCurrencyResponseFailure;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string> OnGetCurrencyBalanceResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;

		public static void Connect()
		{
			IsConnected = true;
			if (OnConnectSuccess != null)
			{
				OnConnectSuccess();
			}
		}

		public static void GetCurrencyBalance()
		{
			if (!IsConnected)
			{
				if (OnGetCurrencyBalanceResponseFailure != null)
				{
					OnGetCurrencyBalanceResponseFailure("Not connected");
				}
				return;
			}
			if (OnGetCurrencyBalanceResponse != null)
			{
				OnGetCurrencyBalanceResponse(CurrencyName, Balance);
			}
		}

		// Answers with the balance left.
		public static void SpendCurrency(int amount)
		{
			if (!IsConnected || amount < 0 || amount > Balance)
			{
				if (OnSpendCurrencyResponseFailure != null)
				{
					OnSpendCurrencyResponseFailure(IsConnected ? "Balance too low" : "Not connected");
				}
				return;
			}
			Balance -= amount;
			if (OnSpendCurrencyResponse != null)
			{
				OnSpendCurrencyResponse(CurrencyName, Balance);
			}
		}

		internal static void ShowView(int viewType)
		{
			if (OnViewWillOpen != null)
			{
				OnViewWillOpen(viewType);
			}
			if (OnViewDidClose != null)
			{
				OnViewDidClose(viewType);
			}
		}
	}

	public class TJPlacement
	{
		// The view type reported for a placement's content.
		const int FullScreenView = 1;

		readonly string m_name;
		bool m_contentReady;

		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentDismiss;

		TJPlacement(string name)
		{
			m_name = name;
		}

		public static TJPlacement CreatePlacement(string name)
		{
			return new TJPlacement(name);
		}

		public string GetName()
		{
			return m_name;
		}

		public bool IsContentReady()
		{
			return m_contentReady;
		}

		// Content comes only while connected.
		public void RequestContent()
		{
			if (!Tapjoy.IsConnected)
			{
				return;
			}
			m_contentReady = true;
			if (OnContentReady != null)
			{
				OnContentReady(this);
			}
		}

		// Shown content is used up: it opens and closes its view, then the placement is dismissed.
		public void ShowContent()
		{
			if (!m_contentReady)
			{
				return;
			}
			m_contentReady = false;
			Tapjoy.ShowView(FullScreenView);
			if (OnContentDismiss != null)
			{
				OnContentDismiss(this);
			}
		}
	}
}
