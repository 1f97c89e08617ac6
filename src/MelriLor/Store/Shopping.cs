using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using StoreKit;
using MelriLor.Core;
using MelriLor.Core.Collections;
using MelriLor.PCubed;

namespace MelriLor.Store {

	/// <summary>
	/// A product for sale in the store, identified by its name.
	/// Alongside the name are the identifiers for the product at Google Play, iTunes Connect and Amazon.
	/// </summary>
	[System.Serializable]
	public class Purchasing {

		public string Name;
		public string GooglePlay;
		public string iTunesConnect;
		public string Amazon;
		/// <summary>
		/// Hidden from the Inspector because it is filled with fetched price details at runtime
		/// rather than set up in the editor.
		/// </summary>
		[HideInInspector]
		public IPurchaseInformation Pricing;

		public Purchasing(string name) {
			this.Name = name;
		}

		/// <summary>
		/// Always returns the Google Play identifier, whatever the running store; use the StoreType
		/// indexer to get the identifier for a particular store.
		/// </summary>
		public string ProductIdentifier {
			get {
				return this.GooglePlay;
			}
		}

		public string this[StoreType store] {
			get {
				switch (store)
				{
				case StoreType.GooglePlay: return this.GooglePlay;
				case StoreType.iTunesConnect: return this.iTunesConnect;
				case StoreType.Amazon: return this.Amazon;
				}
				// Any StoreType besides these three reads as null, and setting one is silently
				// ignored, so a newly added store must be handled in both accessors.
				return null;
			}
			set {
				switch (store)
				{
				case StoreType.GooglePlay: this.GooglePlay = value; break;
				case StoreType.iTunesConnect: this.iTunesConnect = value; break;
				case StoreType.Amazon: this.Amazon = value; break;
				}
			}
		}
	}

	/// <summary>
	/// A sale, with its priority, expiry, the products it covers and any extra data.
	/// </summary>
	public class SaleInformation {

		public string Name;
		public long Priority;
		public DateTime Expires;
		/// <summary>
		/// Starts empty rather than null, so a sale covering no products can be iterated without a
		/// check.
		/// </summary>
		public List<string> ProductsIdentifiers = new List<string>();
		public MelriLor.PCubed.Services.PayloadDescription Payload;
		public IDictionary<string, object> Data;
	}

	[System.Serializable]
	public class Sale {

		// The name of the sale.
		public string Name;
		public string PurchaseIdentifier;
	}

	[System.Serializable]
	public class ProductProperties : SerializableDictionary<string, string> {
	}

	[System.Serializable]
	public class DefaultPurchasingIdentifier {
		public string Identifier;
	}

	[System.Serializable]
	public class PurchasingList : List<Purchasing> {
	}
}
