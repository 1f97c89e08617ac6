using UnityEngine;
using System.Collections.Generic;
using MelriLor;

/// <summary>
/// Manages the Coins during the game.
/// You will never have more than one.
/// </summary>
public class CoinManager : MonoBehaviour
{
	protected static CoinManager s_instance;
	
	List<CoinPickUp> m_coinList = new List<CoinPickUp>(40); //Average is 32
	
	private static bool unavailable = false;
	
	public static CoinManager Instance
	{
		get
		{
			// A failed lookup sets unavailable, and that flag is static. After that, Instance
			// returns null without searching again, until a CoinManager is created.
			if (s_instance == null && unavailable == false)
			{
				CoinManager instance = GameObject.FindObjectOfType(typeof(CoinManager)) as CoinManager;
				if (instance)
				{
					s_instance = instance;
				}
				else
				{
					unavailable = true;
				}
			}
			return s_instance;
		}
	}


	void Awake()
	{
		unavailable = false;
	}

	public void Reset()
	{
		m_coinList.Clear();
	}
	
	
	public void RegisterCoin(Transform coinTransform)
	{
		CoinPickUp coinPickup = coinTransform.GetComponent<CoinPickUp>();
		if (coinPickup != null)
		{	
			m_coinList.Add(coinPickup);
		}
	}
	
	public void DeregisterCoin(Transform coinTransform)
	{
		CoinPickUp coinPickup = coinTransform.GetComponent<CoinPickUp>();
		if (coinPickup != null)
		{	
			m_coinList.Remove(coinPickup);
		}
	}
	
	void Update()
	{

		if(Game.Instance.Ship != null) // Unity's == : our reference might be valid, but marked as destroyed by unity
		{
			for( int i = 0; i < m_coinList.Count; i++ )
			{
				CoinPickUp coinPickup = m_coinList[i];
				
				// Make sure priority goes to coins in the cache
				if (coinPickup.CoinCacheEffectActive)
				{
					coinPickup.UpdateCoinCacheEffect();
				}
				else if (coinPickup.MagnetEffectActive)
				{
					coinPickup.UpdateMagnetEffect();
				}

				// Coin Pickup will register and deregister itself from the manager on Activate and Deactivate of the pickup
				
			}
		}
		
	}
}
