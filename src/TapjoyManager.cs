/*
 * Connects to Tapjoy at startup, keeps one content placement named "store", and turns a Tapjoy
 * "Shards" balance into the player's hard currency. Start wires the Tapjoy, placement and
 * network-state callbacks before calling Connect, so the handlers are in place for the first
 * response. A successful connect rebuilds the placement table and asks for the balance. A positive
 * Shards balance is spent in full, and the spend response credits the difference to the profile.
 * While a Tapjoy view is open, music and sound effects are muted and then restored on close.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;
using TapjoyUnity;

public class TapjoyManager : Singleton<TapjoyManager>
{
	/// <summary>
	/// Mute states saved when a Tapjoy view opens and written back when it closes; both start
	/// false, so a close with no prior open unmutes both.
	/// </summary>
	bool m_wasSFXMute;
	bool m_wasMusicMute;

	public bool Connected { get; private set; }

	public static event System.Action<string> PlacementReadyEvent;

	/// <summary>
	/// Placements by name, filled only on connect success, so the public placement calls do nothing
	/// or return false before then.
	/// </summary>
	Dictionary<string, TJPlacement> m_placements = new Dictionary<string, TJPlacement>();

	/// <summary>
	/// Shards balance from the latest balance response, used as the baseline when the spend
	/// response reports what remains.
	/// </summary>
	int m_shardsBalance;

	void Start()
	{
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		Tapjoy.OnConnectFailure += HandleConnectFailure;
		Tapjoy.OnViewWillOpen += HandleViewWillOpen;
		Tapjoy.OnViewDidClose += HandleViewDidClose;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
		Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
		Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
		NetworkState.NetworkStateChanged += HandleNetworkStateChanged;
		Tapjoy.Connect();
	}

	/* exposed functions */
	public bool IsContentForPlacementReady(string name)
	{
		if (Connected && m_placements.ContainsKey(name))
		{
			TJPlacement placement = m_placements[name];
			if (placement != null)
			{
				return placement.IsContentReady();
			}
		}

		Log.Debug("Unable to see if content is ready for Tapjoy placement: " + name);
		return false;
	}

	public void RequestContentForPlacement(string name)
	{
		if (Connected && m_placements.ContainsKey(name))
		{
			TJPlacement placement = m_placements[name];
			if (placement != null)
			{
				placement.RequestContent();
			}
		}
	}

	public void ShowContentForPlacement(string name)
	{
		if (Connected && m_placements.ContainsKey(name))
		{
			TJPlacement placement = m_placements[name];
			if (placement != null && placement.IsContentReady())
			{
				placement.ShowContent();
			}
			else
			{
				Log.Debug("Tapjoy placement not ready to show content!");
			}
		}
		else
		{
			Log.Debug("Cannot show conent for placement: " + name);
		}
	}

	/* Tapjoy handlers */
	public void HandleConnectSuccess()
	{
		Connected = true;
		// Cleared first because Dictionary.Add throws on a duplicate key, and a reconnect runs
		// this handler again.
		m_placements.Clear();

		TJPlacement placement = TJPlacement.CreatePlacement("store");
		if (placement != null)
		{
			placement.RequestContent();
			m_placements.Add("store", placement);
		}

		Tapjoy.GetCurrencyBalance();
	}

	public void HandleConnectFailure()
	{
		Connected = false;
	}

	public void HandleViewWillOpen(int viewType)
	{
		m_wasSFXMute = AudioManager.Instance.MuteSFX;
		m_wasMusicMute = AudioManager.Instance.MuteMusic;

		AudioManager.Instance.MuteMusic = true;
		AudioManager.Instance.MuteSFX = true;
	}

	public void HandleViewDidClose(int viewType)
	{
		AudioManager.Instance.MuteMusic = m_wasMusicMute;
		AudioManager.Instance.MuteSFX = m_wasSFXMute;

		Tapjoy.GetCurrencyBalance();
	}

	public void HandlePlacementContentReady(TJPlacement placement)
	{
		if (placement.IsContentReady() && PlacementReadyEvent != null)
		{
			PlacementReadyEvent(placement.GetName());
		}
	}

	public void HandlePlacementContentDismiss(TJPlacement placement)
	{
		// Asks for fresh content right after a dismissal so the placement can be ready for the
		// next show.
		placement.RequestContent();
	}

	public void HandleAwardCurrencyResponse(string currencyName, int balance)
	{
	}

	public void HandleAwardCurrencyResponseFailure(string error)
	{
	}

	public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
	{
		if (currencyName.Contains("Shards"))
		{
			m_shardsBalance = balance;

			if (balance > 0)
			{
				Tapjoy.SpendCurrency(balance);
			}
		}
	}

	public void HandleGetCurrencyBalanceResponseFailure(string error)
	{
	}

	public void HandleSpendCurrencyResponse(string currencyName, int balance)
	{
		if (currencyName.Contains("Shards"))
		{
			// The credited amount is the baseline minus what is left: a balance of 30 spent down
			// to 0 adds 30 hard currency before the profile is saved.
			int currency = m_shardsBalance - balance;
			Profile.PlayerProfile.HardCurrency.Increase(currency, Profile.ProfileCurrency.ChangeType.Awarded, true);
			Profile.PlayerProfile.Save();
		}
	}

	public void HandleSpendCurrencyResponseFailure(string error)
	{
	}

	public void HandleEarnedCurrency(string currencyName, int amount)
	{
	}

	// Network State handling

	void HandleNetworkStateChanged(NetworkState.Status status)
	{
		// Try to reconnect after connection loss
		if (!Connected && status == NetworkState.Status.Online)
		{
			// Runs only while not connected, so repeated Online events during a live connection do
			// nothing.
			Tapjoy.Connect();
		}
	}
}
