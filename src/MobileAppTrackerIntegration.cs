/*
 * Bridges the game to a native tracking library through platform invoke. Awake initializes the
 * native side and measures a session, and the purchase methods report one bought item priced from
 * ApplicationController.prices. TrackPurchase parses a store receipt for the product ID, matches
 * it against the billing library's purchasable items, and reports only when the shared price table
 * has that ID, in USD. TrackPurchaseAmazon skips the receipt and looks the ID up directly. The
 * callback methods print results, decoding the success payload from Base64.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using SimpleJSON;

public class MobileAppTrackerIntegration : MonoBehaviour {
	
	// A static reference to the singelton MAT instance object
	public static MobileAppTrackerIntegration Instance;
	
	/// <summary>
	/// Native entry points resolved from the mobileapptracker plugin library.
	/// </summary>
	[DllImport ("mobileapptracker")]
	private static extern void initNativeCode(string advertiserId, string conversionKey);
	[DllImport ("mobileapptracker")]
	private static extern int measureSession();
	
	[DllImport ("mobileapptracker")]
	private static extern void setSiteId(string siteId);
	
	[DllImport ("mobileapptracker")]
	private static extern void setAllowDuplicates(bool allowDups);
	
	[DllImport ("mobileapptracker")]
	private static extern void setDebugMode(bool enable);
	
	[DllImport ("mobileapptracker")]
	private static extern void setDelegate(bool enable);
	
	[DllImport ("mobileapptracker")]
	private static extern void measureAction(string action, bool isId, double revenue, string currencyCode);
	
	[DllImport ("mobileapptracker")]
	private static extern void measureActionWithEventItems(string action, MATItem[] eventItems, int eventItemCount, string referenceId, 
		double revenue, string currencyCode, int transactionState, string receiptData, string receiptSignature);
	
	[DllImport ("mobileapptracker")]
	private static extern void setPackageName(string packageName);
	
	/// <summary>
	/// Passed as an array together with its count to measureActionWithEventItems. Structs default
	/// to sequential layout, so the field order here is the order the native side receives.
	/// </summary>
	public struct MATItem {
	    public string  name;		// item name
	    public double  unitPrice;   // unit price
	    public int     quantity;    // number of items
	    public double  revenue;     // revenue, which is usually calculated by (unitPrice * quantity)
	    public string  attribute1;  // custom attribute to categorize an item (e.g., category, style, brand)
	    public string  attribute2;  // custom attribute to categorize an item (e.g., category, style, brand)
	    public string  attribute3;  // custom attribute to categorize an item (e.g., category, style, brand)
	    public string  attribute4;  // custom attribute to categorize an item (e.g., category, style, brand)
	    public string  attribute5;  // custom attribute to categorize an item (e.g., category, style, brand) 
	}
	
	void Awake() {
		// Set the static reference to the singleton.
		Instance = this;
		
		string advertiserId = "YOUR_ADVERTISER_ID";
		string conversionKey = "YOUR_CONVERSION_KEY";
		string siteId = "YOUR_SITE_ID";
		
		// IMPORTANT: Call this first so that the native code is initiated prior to making API calls
		initNativeCode(advertiserId, conversionKey);
		setPackageName("com.dorvora.panzerwars.googleplay");
		setSiteId(siteId);
		// A session is measured once for each Awake of this component.
		measureSession();		
	}
	
	
	void Start() { }

	void Update() { }
	
	public void TrackInstall() {
	}
	
	/// <summary>
	/// Looks localID up in the shared price table and parses it with the invariant culture, because
	/// LoadJson wrote the strings that way. It reports one item whose unit price and revenue both
	/// equal that price in USD. An unknown ID or a still-empty table reports nothing.
	/// </summary>
	public void TrackPurchaseAmazon(string localID) {
		if(ApplicationController.Instance.prices != null && ApplicationController.Instance.prices.ContainsKey(localID)) {
			string priceString = ApplicationController.Instance.prices[localID];
			double price = Convert.ToDouble(priceString, System.Globalization.CultureInfo.InvariantCulture);
			
			string currencyCode = "USD";
			
			MATItem item;
			item.name = localID;
			item.unitPrice = price;
			item.quantity = 1;
			item.revenue = price;
			item.attribute1 = null;
			item.attribute2 = null;
			item.attribute3 = null;
			item.attribute4 = null;
			item.attribute5 = null;
			
			MATItem[] items = new MATItem[] { item };
			
			measureActionWithEventItems("932856986", items, items.Length, null, price, currencyCode, 1, null, null);
		}
	}
	
	/// <summary>
	/// Expects an outer JSON object whose "json" field is a string holding a second JSON document.
	/// The product ID comes from that inner document's productId.
	/// </summary>
	public void TrackPurchase(string receiptString) {
		if(receiptString != null) {
			JSONNode receiptObject = JSON.Parse(receiptString);
			if (receiptObject != null) {
				if (receiptObject["json"] != null) {
					JSONNode receipt = JSON.Parse(receiptObject["json"].Value);

					// receipt information
					string localID = (string)receipt["productId"];

					// find the purchasable item
					PurchasableItem consumableItem = null;
					// Linear match on LocalId; when nothing matches, no report is sent.
					foreach (PurchasableItem item in Unibiller.AllPurchasableItems) {
						if (string.Compare(item.LocalId, localID) == 0) {
							consumableItem = item;
							break;
						}
					}
					if (consumableItem != null) {
						string localizedPriceString = consumableItem.localizedPriceString;
						// The localized price string is split in two. currencyRegex strips digits,
						// dots, commas, colons and whitespace, leaving the symbol, and valueRegex
						// keeps only digits, dots and commas. For example, "US$ 4.49" yields "US$"
						// and "4.49".
						System.Text.RegularExpressions.Regex currencyRegex = new System.Text.RegularExpressions.Regex(@"[0-9.,:\s]");
						System.Text.RegularExpressions.Regex valueRegex = new System.Text.RegularExpressions.Regex(@"[^0-9.,]");
						// A FormatException from parsing is caught below and ends tracking of this
						// purchase without a report.
						try {
							string currencyCode = currencyRegex.Replace(localizedPriceString, String.Empty);
							string priceString = valueRegex.Replace(localizedPriceString, String.Empty);
							priceString = priceString.Replace(",", ".");
							priceString = priceString.Replace("€", "EUR");
							// This store price is overwritten whenever the product is in the
							// shared table, and nothing is sent otherwise.
							double price = Convert.ToDouble(priceString);
							
							//Checking the ProductID and if available switching the price in dollars
							string currencyCodeDollar = currencyCode;
							string productID = consumableItem.LocalId;
							string priceStringDollar = String.Empty;
							
							if(ApplicationController.Instance.prices != null && ApplicationController.Instance.prices.ContainsKey(productID)) {
								priceStringDollar = ApplicationController.Instance.prices[productID];
								// The reported revenue is the table's USD price, not the localized
								// store price.
								price = Convert.ToDouble(priceStringDollar, System.Globalization.CultureInfo.InvariantCulture);
								currencyCodeDollar = "USD";
								
								MATItem item;
								item.name = productID;
								item.unitPrice = price;
								item.quantity = 1;
								item.revenue = price;
								item.attribute1 = null;
								item.attribute2 = null;
								item.attribute3 = null;
								item.attribute4 = null;
								item.attribute5 = null;
								
								MATItem[] items = new MATItem[] { item };	
							
								measureActionWithEventItems("899483710", items, items.Length, null, price, currencyCodeDollar, 1, null, null);
							}
						}
						catch(FormatException) {
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Prints the payload after decoding it from Base64 as UTF-8.
	/// </summary>
	public void trackerDidSucceed(string data) {
		print("MAT trackerDidSucceed: "+DecodeFrom64(data));
	}
	
	private void trackerDidFail(string error) {
		print ("MAT trackerDidFail: " + error);
	}
	
	/// <summary>
	/// Convert.FromBase64String throws FormatException on input that isn't valid Base64, and this
	/// method doesn't catch it.
	/// </summary>
	public static string DecodeFrom64(string encodedString) {
  		byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedString);
  		string returnValue = System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
  		return returnValue;
	}

}
