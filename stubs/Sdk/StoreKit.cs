// Stand-in for the platform billing SDK (StoreKit): a purchase is refused as unpaid unless a test's own call sets
// Billing.Paid; bought non-consumables are kept for restoring.
using System;
using System.Collections.Generic;

namespace StoreKit
{
	// A product's price details as the platform store gives them.
	public interface IPurchaseInformation
	{
		string Identifier { get; }
		string Price { get; }
	}

	public static class Billing
	{
		public const string NotPaidError = "Purchase failed to verify";

		// Stand-in only: whether the user pays for what they buy. False unless a test's own call sets it.
		public static bool Paid;

		// Stand-in only: identifiers of the non-consumable products bought, which a restore gives back.
		public static readonly List<string> Owned = new List<string>();

		// Asks the user to pay for the product: onPaid when paid, else onFailed with the store's error.
		public static void Purchase(string identifier, bool consumable, Action onPaid, Action<string> onFailed)
		{
			if (!Paid)
			{
				onFailed(NotPaidError);
				return;
			}
			if (!consumable && !Owned.Contains(identifier))
			{
				Owned.Add(identifier);
			}
			onPaid();
		}

		public static string[] RestorePurchases()
		{
			return Owned.ToArray();
		}
	}
}
