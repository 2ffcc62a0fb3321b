using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds the user: the credentials kept in PlayerPrefs and the golddollars from the backend's
/// inventory. Logs in at start (a first start registers a new account) and again on "OnTryLogin".
/// </summary>
public class UserManager : MonoBehaviour {

	public static UserManager Instance;

	/// <summary>The inventory item that counts the golddollars (the premium currency).</summary>
	public const int PREMIUM_CURRENCY_ITEM = 1;

	public UserCredentials userCredentials;
	public int goldmarks;
	public string sponsorpayCredentialsToken = string.Empty;

	void Awake() {
		Instance = this;
		// Loaded here, as ApplicationController.Start shows the saved name before the login ends.
		userCredentials = new UserCredentials();
		userCredentials.Load();
	}

	void OnEnable() {
		Messenger<UserCredentials>.AddListener("OnLoginResponse", OnLoginResponse);
		Messenger<int>.AddListener("OnLoginResponseWithError", OnLoginResponseWithError);
		Messenger<UserCredentials>.AddListener("OnRequestSessionTokenCompletedWithUserCredentials", OnRequestSessionTokenCompleted);
		Messenger<UserCredentials, int>.AddListener("OnRequestSessionTokenDidFailWithUserCredentials", OnRequestSessionTokenDidFail);
		Messenger<JSONNode>.AddListener("OnInventoryResponse", OnInventoryResponse);
		Messenger<Connection>.AddListener("OnUnityWWWError", OnUnityWWWError);
		Messenger.AddListener("OnTryLogin", Login);
	}

	void OnDisable() {
		Messenger<UserCredentials>.RemoveListener("OnLoginResponse", OnLoginResponse);
		Messenger<int>.RemoveListener("OnLoginResponseWithError", OnLoginResponseWithError);
		Messenger<UserCredentials>.RemoveListener("OnRequestSessionTokenCompletedWithUserCredentials", OnRequestSessionTokenCompleted);
		Messenger<UserCredentials, int>.RemoveListener("OnRequestSessionTokenDidFailWithUserCredentials", OnRequestSessionTokenDidFail);
		Messenger<JSONNode>.RemoveListener("OnInventoryResponse", OnInventoryResponse);
		Messenger<Connection>.RemoveListener("OnUnityWWWError", OnUnityWWWError);
		Messenger.RemoveListener("OnTryLogin", Login);
	}

	void Start() {
		Login();
	}

	/// <summary>
	/// The device identifier in the credentials' password is the account's key; the backend
	/// registers it when no earlier login was saved.
	/// </summary>
	public void Login() {
		WebServerConnector.Instance.login(userCredentials.password, userCredentials.facebookAccessToken);
	}

	/// <summary>
	/// Back in the foreground, the session token is renewed.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!paused && userCredentials.siteUserId != null) {
			WebServerConnector.Instance.RequestSessionTokenWithUserCredentials(userCredentials);
		}
	}

	public void RequestGoldmarks() {
		WebServerConnector.Instance.RequestInventoryItemsWithUserCredentials(userCredentials);
	}

	private void OnLoginResponse(UserCredentials credentials) {
		credentials.identifier = userCredentials.password;
		credentials.password = userCredentials.password;
		credentials.facebookAccessToken = userCredentials.facebookAccessToken;
		if (credentials.username == null) {
			credentials.username = userCredentials.username;
		}
		userCredentials = credentials;
		userCredentials.Save();
		ApplicationController.Instance.LoginResponseApplicationController(userCredentials);
	}

	private void OnLoginResponseWithError(int resultCode) {
		ApplicationController.Instance.LoginResponseApplicationController(null);
	}

	/// <summary>
	/// WebServerConnector has already written the new token into userCredentials.
	/// </summary>
	private void OnRequestSessionTokenCompleted(UserCredentials credentials) {
		userCredentials.Save();
	}

	private void OnRequestSessionTokenDidFail(UserCredentials credentials, int resultCode) {
		Login();
	}

	/// <summary>
	/// The inventory is an array of items {"itemID", "amount", "item"}; the premium currency's
	/// amount is the golddollars, and the whole list goes on to InvitationManager.
	/// </summary>
	private void OnInventoryResponse(JSONNode result) {
		JSONArray items = result.AsArray;
		if (items == null) {
			return;
		}
		foreach (JSONNode item in items) {
			if (item["itemID"].AsInt == PREMIUM_CURRENCY_ITEM) {
				goldmarks = item["amount"].AsInt;
			}
		}
		Messenger<string>.Broadcast("OnGoldDollarsChanged", goldmarks.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<JSONArray>.Broadcast("OnInventoryItemsChanged", items, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// A request the backend never answered: the activity view offers to log in again.
	/// </summary>
	private void OnUnityWWWError(Connection connection) {
		InfoDialogViewController.Instance.ShowActivityView(Localization.Instance.Get("No connection to Game Server. Please check your internet connection or try again later."), false, false, true, true, string.Empty, string.Empty, "OnTryLogin", "OnSupportButton");
	}
}
