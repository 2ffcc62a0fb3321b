// Stand-in for the Unibill billing SDK: no store; a purchase answers unpaid unless a test's own call sets answerPaid.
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
	/// <summary>Only a test sets this: the store then answers paid.</summary>
	public static bool answerPaid;
	/// <summary>The item and a receipt {"json": "{\"productId\": ...}"}.</summary>
	public static event Action<PurchasableItem, string> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;

	public static void initiatePurchase(PurchasableItem item)
	{
		if (!answerPaid) {
			onPurchaseFailed?.Invoke(item);
			return;
		}
		string inner = System.Text.Json.JsonSerializer.Serialize(new { productId = item.LocalId });
		onPurchaseComplete?.Invoke(item, System.Text.Json.JsonSerializer.Serialize(new { json = inner }));
	}
}
