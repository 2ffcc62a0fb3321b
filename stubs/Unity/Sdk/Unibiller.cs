// Stand-in for the Unibill billing SDK: no store; a purchase answers unpaid.
using System;

public class PurchasableItem
{
	public string LocalId;
	public string localizedPriceString;

	public PurchasableItem(string localId, string localizedPriceString)
	{
		this.LocalId = localId;
		this.localizedPriceString = localizedPriceString;
	}
}

public static class Unibiller
{
	/// <summary>The catalogue, as the app sets it up.</summary>
	public static PurchasableItem[] AllPurchasableItems = new PurchasableItem[0];
	/// <summary>The item and a receipt {"json": "{\"productId\": ...}"}; never raised, as no purchase is paid.</summary>
	public static event Action<PurchasableItem, string> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;

	public static void initiatePurchase(PurchasableItem item)
	{
		onPurchaseFailed?.Invoke(item);
	}
}
