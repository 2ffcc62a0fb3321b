using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The golddollar shop, on its panel (ApplicationController.shopMenu): one row a product of
/// ApplicationController.prices in the panel's UITable (Prefabs/Menu/Shop/ShopCell: "Name" and
/// "Price" labels, "BuyButton" with ClickButtonString). A purchase goes through the billing SDK;
/// a paid one is booked by the backend and tracked. Other buttons' ClickButton messages:
/// "OnShopInfoButton", "OnMenuBackButton".
/// </summary>
public class ShopViewController : ViewController {

	public static ShopViewController Instance;

	private GameObject cellPrefab;
	private UITable table;
	private List<GameObject> cells = new List<GameObject>();

	void Awake() {
		base.Awake();
		Instance = this;
		cellPrefab = (GameObject)Resources.Load("Prefabs/Menu/Shop/ShopCell");
		table = GetComponentInChildren<UITable>();
	}

	void OnEnable() {
		base.OnEnable();
		Unibiller.onPurchaseComplete += OnPurchaseComplete;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;
		Messenger<JSONNode, string>.AddListener("OnPaymentResponse", OnPaymentResponse);
		Messenger.AddListener("OnShopInfoButton", OnInfoButton);
		Messenger.AddListener("OnMenuBackButton", OnBackButton);
	}

	void OnDisable() {
		base.OnDisable();
		Unibiller.onPurchaseComplete -= OnPurchaseComplete;
		Unibiller.onPurchaseFailed -= OnPurchaseFailed;
		Messenger<JSONNode, string>.RemoveListener("OnPaymentResponse", OnPaymentResponse);
		Messenger.RemoveListener("OnShopInfoButton", OnInfoButton);
		Messenger.RemoveListener("OnMenuBackButton", OnBackButton);
	}

	/// <summary>
	/// The offer wall starts with the login; the shop has nothing more to do.
	/// </summary>
	public void InitSponsorpay() {
	}

	public override void OnPreAppear() {
		foreach (GameObject cell in cells) {
			NGUITools.Destroy(cell);
		}
		cells.Clear();
		List<PurchasableItem> items = new List<PurchasableItem>();
		foreach (KeyValuePair<string, string> price in ApplicationController.Instance.prices) {
			string productId = price.Key;
			GameObject cell = NGUITools.AddChild(table.gameObject, cellPrefab);
			cell.name = string.Format("{0:000}", cells.Count + 1);
			cell.transform.FindChild("Name").GetComponent<UILabel>().text = productId.Substring(productId.LastIndexOf('.') + 1) + " " + Localization.Instance.Get("Golddollars");
			cell.transform.FindChild("Price").GetComponent<UILabel>().text = price.Value + " USD";
			cell.transform.FindChild("BuyButton").GetComponent<ClickButtonString>().callback = delegate(string text) { Buy(productId); };
			cells.Add(cell);
			items.Add(new PurchasableItem(productId, "$" + price.Value));
		}
		Unibiller.AllPurchasableItems = items.ToArray();
		table.repositionNow = true;
	}

	private void Buy(string productId) {
		foreach (PurchasableItem item in Unibiller.AllPurchasableItems) {
			if (item.LocalId == productId) {
				Unibiller.initiatePurchase(item);
			}
		}
	}

	private void OnPurchaseComplete(PurchasableItem item, string receipt) {
		WebServerConnector.Instance.ProcessPayment(UserManager.Instance.userCredentials, System.Guid.NewGuid().ToString(), item.LocalId, receipt);
		MobileAppTrackerIntegration.Instance.TrackPurchase(receipt);
	}

	private void OnPurchaseFailed(PurchasableItem item) {
		InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("The purchase could not be completed."), false, true, string.Empty, string.Empty);
	}

	/// <summary>
	/// The backend booked the purchase: the new balance comes with the inventory.
	/// </summary>
	private void OnPaymentResponse(JSONNode result, string transactionId) {
		UserManager.Instance.RequestGoldmarks();
		InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Thank you for your purchase!"), false, true, string.Empty, string.Empty);
	}

	private void OnInfoButton() {
		InfoDialogViewController.Instance.ShowShopInfoDialog(string.Empty);
	}

	private void OnBackButton() {
		ApplicationController.Instance.PopView();
	}
}
