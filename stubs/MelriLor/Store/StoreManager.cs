// Stand-in for the maker's store framework (MelriLor.Store): products come from a catalogue file the stand-in
// holds, and purchases go through the billing stand-in (StoreKit.Billing), which answers unpaid unless set paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using MelriLor.Core;
using StoreKit;

namespace MelriLor.Store
{
	public enum StoreType
	{
		GooglePlay,
		iTunesConnect,
		Amazon
	}

	[Serializable]
	public class StoreProduct : IPurchaseInformation
	{
		public string Identifier { get; set; }
		public string Category { get; set; }
		// The catalogue price, as shown ("0.00" when it has none).
		public string Price { get; set; }
		// A consumable can be bought again and is not restored.
		public bool Consumable { get; set; }
		public ProductProperties Properties { get; set; }
		// The sale the product is in, or null.
		public SaleInformation Sale { get; set; }

		public bool OnSale
		{
			get { return Sale != null && Sale.Expires > DateTime.UtcNow; }
		}
	}

	public class Transaction
	{
		public StoreProduct Product { get; private set; }

		public Transaction(StoreProduct product)
		{
			Product = product;
		}
	}

	public class Catalogue
	{
		public List<StoreProduct> Products { get; private set; }

		public Catalogue()
		{
			Products = new List<StoreProduct>();
		}

		// Reads a catalogue file: {"products": [{"identifier", "category", "price", "consumable",
		// "properties": {name: value}, "sale": {"name", "priority", "expires" (UTC, ISO 8601)}}]}.
		// A missing file is an empty catalogue.
		public static Catalogue Load(string path)
		{
			Catalogue catalogue = new Catalogue();
			if (!File.Exists(path))
			{
				return catalogue;
			}
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonElement item in document.RootElement.GetProperty("products").EnumerateArray())
				{
					StoreProduct product = new StoreProduct();
					product.Identifier = item.GetProperty("identifier").GetString();
					product.Category = Text(item, "category");
					product.Price = Text(item, "price") ?? "0.00";
					JsonElement value;
					product.Consumable = item.TryGetProperty("consumable", out value) && value.GetBoolean();
					product.Properties = new ProductProperties();
					if (item.TryGetProperty("properties", out value))
					{
						foreach (JsonProperty property in value.EnumerateObject())
						{
							product.Properties[property.Name] = property.Value.GetString();
						}
					}
					if (item.TryGetProperty("sale", out value))
					{
						SaleInformation sale = new SaleInformation();
						sale.Name = Text(value, "name");
						sale.Priority = value.GetProperty("priority").GetInt64();
						sale.Expires = DateTime.Parse(value.GetProperty("expires").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
						sale.ProductsIdentifiers.Add(product.Identifier);
						product.Sale = sale;
					}
					catalogue.Products.Add(product);
				}
			}
			return catalogue;
		}

		static string Text(JsonElement item, string name)
		{
			JsonElement value;
			return item.TryGetProperty(name, out value) ? value.GetString() : null;
		}
	}

	public class StoreManager : Singleton<StoreManager>
	{
		// Stand-in only: the catalogue file read by UpdateStore; by default the one shipped next to the stand-ins.
		public static string CataloguePath = Path.Combine(AppContext.BaseDirectory, "MelriLor", "Store", "catalogue.json");

		public static event Action StoreUpdated;
		public static event Action<Transaction> PurchaseSucceeded;
		// Raised after PurchaseSucceeded, once the purchase is closed.
		public static event Action<Transaction> PurchaseFinished;
		public static event Action<string> PurchaseFailed;
		public static event Action<string> PurchaseCancelled;
		public static event Action RestoreFinished;
		public static event Action<string> RestoreFailed;

		Catalogue m_catalogue;

		public Catalogue Catalogue
		{
			get
			{
				if (m_catalogue == null)
				{
					m_catalogue = Catalogue.Load(CataloguePath);
				}
				return m_catalogue;
			}
		}

		// True once the store has synced its catalogue.
		public bool IsReady { get; private set; }

		public void UpdateStore()
		{
			m_catalogue = Catalogue.Load(CataloguePath);
			IsReady = true;
			if (StoreUpdated != null)
			{
				StoreUpdated();
			}
		}

		public bool TryGetProduct(string identifier, out StoreProduct product)
		{
			product = Catalogue.Products.Find(p => p.Identifier == identifier);
			return product != null;
		}

		public void PurchaseProduct(StoreProduct product)
		{
			Billing.Purchase(product.Identifier, product.Consumable, () =>
			{
				Transaction transaction = new Transaction(product);
				if (PurchaseSucceeded != null)
				{
					PurchaseSucceeded(transaction);
				}
				if (PurchaseFinished != null)
				{
					PurchaseFinished(transaction);
				}
			},
			error =>
			{
				if (PurchaseFailed != null)
				{
					PurchaseFailed(error);
				}
			});
		}

		// Each product the billing gives back comes again as a succeeded purchase, then RestoreFinished.
		public void RestorePurchases()
		{
			foreach (string identifier in Billing.RestorePurchases())
			{
				StoreProduct product;
				if (TryGetProduct(identifier, out product) && PurchaseSucceeded != null)
				{
					PurchaseSucceeded(new Transaction(product));
				}
			}
			if (RestoreFinished != null)
			{
				RestoreFinished();
			}
		}
	}
}
