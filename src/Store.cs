/*
 * Every member forwards to the framework's StoreManager singleton: readiness, store updates,
 * restores and purchases go straight through, and products found there come back wrapped as
 * FRStoreProduct. The static events keep no handlers of their own, so subscribing here is the same
 * as subscribing on StoreManager.
 */
using System;
using MelriLor.Core;
using MelriLor.Store;

/// <summary>
/// The game's store front over the maker's store framework (StoreManager): products handed out as
/// FRStoreProduct; its events are StoreManager's.
/// </summary>
public class Store : Singleton<Store>
{
	/// <summary>
	/// These add/remove accessors have no backing delegate, so this class cannot raise the event;
	/// each handler is attached to or detached from StoreManager's matching event.
	/// </summary>
	public static event Action StoreUpdatedEvent { add { StoreManager.StoreUpdated += value; } remove { StoreManager.StoreUpdated -= value; } }
	public static event Action<Transaction> PurchaseSucceededEvent { add { StoreManager.PurchaseSucceeded += value; } remove { StoreManager.PurchaseSucceeded -= value; } }
	public static event Action<string> PurchaseFailedEvent { add { StoreManager.PurchaseFailed += value; } remove { StoreManager.PurchaseFailed -= value; } }
	public static event Action<string> PurchaseCancelledEvent { add { StoreManager.PurchaseCancelled += value; } remove { StoreManager.PurchaseCancelled -= value; } }
	public static event Action<Transaction> PurchaseFinishedEvent { add { StoreManager.PurchaseFinished += value; } remove { StoreManager.PurchaseFinished -= value; } }
	public static event Action RestorePurchasesFinishedEvent { add { StoreManager.RestoreFinished += value; } remove { StoreManager.RestoreFinished -= value; } }
	public static event Action<string> RestorePurchasesFailedEvent { add { StoreManager.RestoreFailed += value; } remove { StoreManager.RestoreFailed -= value; } }

	public bool IsStoreReady
	{
		get { return Singleton<StoreManager>.Instance.IsReady; }
	}

	public void UpdateStore()
	{
		Singleton<StoreManager>.Instance.UpdateStore();
	}

	public void RestorePurchases()
	{
		Singleton<StoreManager>.Instance.RestorePurchases();
	}

	public bool TryGetProduct(string identifier, out FRStoreProduct product)
	{
		StoreProduct found;
		// When the lookup fails, product is null and the method returns false. On success, each
		// call builds a new wrapper around the found product.
		product = Singleton<StoreManager>.Instance.TryGetProduct(identifier, out found) ? new FRStoreProduct(found) : null;
		return product != null;
	}

	public void PurchaseProduct(FRStoreProduct product)
	{
		// The product must not be null, since its Product is read before the call.
		Singleton<StoreManager>.Instance.PurchaseProduct(product.Product);
	}
}
