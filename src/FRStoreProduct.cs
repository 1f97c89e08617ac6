using MelriLor.Store;

/// <summary>
/// A product of the store catalogue as the game's store front hands it out.
/// </summary>
public class FRStoreProduct
{
	public StoreProduct Product { get; private set; }

	// The catalogue price ("0.00" = no price).
	public string DefaultPrice
	{
		get { return Product.Price; }
	}

	public FRStoreProduct(StoreProduct product)
	{
		Product = product;
	}
}
