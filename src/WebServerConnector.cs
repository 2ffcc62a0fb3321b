/*
 * Client for a web API. Each public request method gathers string parameters in a Hashtable, and
 * buildUrl encodes them into the query. A WWW request is then started as a coroutine, wrapped in a
 * Connection tagged with its request type. processResponse waits for the download, parses the JSON
 * and dispatches on that tag to a per-request handler. Each handler checks resultCode and
 * resultMessage and reports the outcome through Messenger broadcasts or an info dialog. Awake must
 * run first, since it sets Instance and the base URL that every request appends to. The login and
 * session-token handlers store the user ID, session token and auth timestamp that later requests
 * send back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;
using SimpleJSON;

public class WebServerConnector : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake; a later instance that wakes replaces an earlier one.
	/// </summary>
	public static WebServerConnector  Instance = null;
	
	/// <summary>
	/// Request-type tags carried by Connection; processResponse switches on them to choose a
	/// handler.
	/// </summary>
	public const int REQUEST_WS_LOGIN = 1;
	public const int REQUEST_WS_SESSION_TOKEN = 2;
	private const int REQUEST_WS_JOIN_GAME = 3;
	private const int REQUEST_WS_GAME_LIST = 4;
	private const int REQUEST_WS_PROCESS_PAYMENT = 6;
	private const int REQUEST_WS_INVENTORY = 7;
	private const int REQUEST_WS_LOG_EVENT = 8;
	private const int REQUEST_WS_TRACK_EVENT = 9;
	private const int REQUEST_WS_REGISTER_DEVICE = 10;
	private const int REQUEST_WS_UPDATE_USER = 11;
	private const int REQUEST_WS_GAME_SERVER = 12;
	
	private const int REQUEST_WS_DECLINE_INVITE = 99;
	private const int REQUEST_WS_INVITE = 100;
	
	/// <summary>
	/// Client-side error codes reported in place of a server resultCode. The handlers use
	/// WSERR_RESPONSE_IS_MISSING_INFORMATION when a successful reply lacks a required field.
	/// </summary>
	private const int WSERR_SERVER_SENT_UNKNOWN_CODE = -200;
	private const int WSERR_OK_BUT_ERROR_CODE_SENT = -199;
	private const int WSERR_NO_ERROR_CODE_BUT_NOT_OK = -198;
	private const int WSERR_CONNECTION_TIMED_OUT = -197;
	private const int WSERR_UNKNOWN_FORMAT_OF_RESPONSE = -196;
	private const int WSERR_RESPONSE_IS_MISSING_INFORMATION = -195;
	private const int WSERR_CONNECTION_FAILURE = -194;
	public int WSERR_CLIENT_OUTDATED = -191;
	private const int WSERR_EMPTY_RESPONSE = -192;
	
	/// <summary>
	/// Base URL plus a fixed query prefix. Every request appends buildUrl's "&amp;action=..."
	/// output to it.
	/// </summary>
	private string apiBaseUrl;
	
	private void Awake()
	{
			Instance = this;
	        initialize("https://www.game-backend.example/index.php");
	}
	
	
	public void initialize(string baseUrl) {
		// The prefix opens the query string, so the '&'-led parameters from buildUrl attach
		// directly after it.
		apiBaseUrl = baseUrl + "?eID=api&key=mobile";
	}
	
	/// <summary>
	/// Logs in or registers using the single uID as pwd, csid and every token field, plus the
	/// preferred language and locale. The reply goes to processLoginResponse.
	/// </summary>
	public void login(string uID, string FBAccessToken) {
		
		// Hashtable.Add throws on a duplicate key, so each parameter name can be added only once
		// per request.
		Hashtable args = new Hashtable();
		args.Add("pwd", uID);
		args.Add("transition_token", uID);
		args.Add("advertiser_token", uID);
		args.Add("vendor_token", uID);
		args.Add("app_token", uID);
		args.Add("language", Localization.Instance.PreferredLanguageCode());	
		args.Add("locale", Localization.Instance.PreferredLocale());
		
		// The FB token is sent only when it is non-empty; otherwise the request carries no
		// facebook_token key.
		if (!string.IsNullOrEmpty(FBAccessToken)) {
			args.Add("facebook_token", FBAccessToken);
		} else {
			args.Remove("facebook_token");
		}
		
		args.Add("csid", uID);
		
		// When the stored credentials cannot be loaded, a default username is requested together
		// with the disambiguateUsername flag.
		if (!UserManager.Instance.userCredentials.Load()) {
			args.Add("username", "PanzerWarsUser");
			args.Add("disambiguateUsername", "1");
		}

		// No hash and no session token are used, because this call is what obtains the token.
		string url = buildUrl("loginOrRegister", args, false, null);
		
		WWW www	= new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_LOGIN, www)));
	}
	
	public void requestGames(UserCredentials credentials) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		
		string url = buildUrl("getGames", args, false, credentials.sessionToken);
		// Routed through a wrapper coroutine instead of starting processResponse directly.
		StartCoroutine(RequestGameEnumerator(apiBaseUrl + url));
	}
	
	private IEnumerator RequestGameEnumerator(string url)
	{
		// Creating the request is deferred to the end of the current frame.
		yield return new WaitForEndOfFrame();
		WWW www = new WWW (url);
		yield return www;
		// processResponse yields the already finished WWW again, which returns at once, and then
		// parses it. Yielding the nested coroutine makes this one wait until the handler has run.
		yield return StartCoroutine(processResponse(new Connection(REQUEST_WS_GAME_LIST, www)));
		yield return new WaitForEndOfFrame();
	}
	
	public void JoinGameRequestWithUserCredentials(UserCredentials credentials, bool isPrivate, string password) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		
		// isPrivate asks the server to create a custom game, and a non-empty password is sent as
		// joinCustom. Both can be sent in the same request.
		if (isPrivate) {
			args.Add("createCustom", "1");
		}
		
		if (!string.IsNullOrEmpty(password)) {
			args.Add("joinCustom", password);
		}
		
		string url = buildUrl("joinGame", args, false, credentials.sessionToken);
		
		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_JOIN_GAME, www)));
	}
	
	
	public void DeclineInvitationWithUserCredentials(UserCredentials credentials, string gameID) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		
		args.Add("gameID", gameID);
		
		// Signed: the hash includes the session token, so the request must match the token the
		// credentials hold.
		string url = buildUrl("declineInvite", args, true, credentials.sessionToken);
		
		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_DECLINE_INVITE, www)));
	}
	
	
	public void RequestInventoryItemsWithUserCredentials(UserCredentials credentials) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);

		string url = buildUrl("getInventory", args, false, credentials.sessionToken);
		
		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_INVENTORY, www)));
	}
	
	public void ChangeUserProfileWithUserCredentials(UserCredentials credentials, string name) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		args.Add("username", name);
		
		string url = buildUrl("updateUser", args, false, credentials.sessionToken);
		
		WWW www	= new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_UPDATE_USER, www)));
	}
	
	
	public void ProcessPayment(UserCredentials credentials, string transactionId, string productIdentifer, string receipt) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		args.Add("txn", transactionId);
		args.Add("productIdentifer", productIdentifer);
		
		// The receipt is encoded from UTF-8 to Base64 and URL-escaped before it is added. buildUrl
		// then Base64-encodes the whole parameter string again.
		byte[] bytesToEncode = Encoding.UTF8.GetBytes (receipt);
		string encodedReceipt = WWW.EscapeURL (Convert.ToBase64String (bytesToEncode));
		args.Add("receipt", encodedReceipt);
		
		// The payment method follows store markers in the product identifier. An identifier
		// matching neither sends no method field.
		if (productIdentifer.Contains("googleplay")) {
			args.Add("method", "google");
		} else if (productIdentifer.Contains("amazon")) {
			args.Add("method", "amazon");
		}
		
		string url = buildUrl("processPayment", args, true, credentials.sessionToken);
		
		WWW www = new WWW(apiBaseUrl + url);
		// The transaction ID travels on the Connection so ProcessPaymentResponse can broadcast it
		// with the result.
		StartCoroutine(processResponse(new Connection(REQUEST_WS_PROCESS_PAYMENT, www, transactionId)));
	}
	
	
	/// <summary>
	/// Unlike login, these values come from stored credentials: identifier fills csid and the token
	/// fields, and password fills pwd.
	/// </summary>
	public void RequestSessionTokenWithUserCredentials(UserCredentials credentials) {
		
		Hashtable args = new Hashtable();
		args.Add("csid", credentials.identifier);
		args.Add("pwd", credentials.password);
		args.Add("vendor_token", credentials.identifier);
		args.Add("transition_token", credentials.identifier);
		args.Add("advertiser_token", credentials.identifier);
		args.Add("app_token", credentials.identifier);
		
		// The FB token is added only for FB accounts that also have an active FB login.
		if (credentials.isFacebookAccount && FB.IsLoggedIn) {
			args.Add("facebook_token", FB.AccessToken);	
		}
		
		string url = buildUrl("getSessionToken", args, false, null);
		
		WWW www	= new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_SESSION_TOKEN, www)));
	}
	
	public void RequestGameServerWithUserCredentials(UserCredentials credentials, string gameID) {

		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);

		args.Add("gameID", gameID);
		// The hash uses the session token from UserManager's shared credentials, while userID and
		// authTstamp come from the credentials argument.
		string url = buildUrl("getGameServer", args, true, UserManager.Instance.userCredentials.sessionToken);

		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_GAME_SERVER, www)));
	}
	
	/// <summary>
	/// Waits for the download. A transport error broadcasts OnUnityWWWError with the connection;
	/// otherwise the body is parsed and routed by connectionType. A body that does not parse to a
	/// node, or a type with no case, produces no broadcast here. The WWW is disposed after handling
	/// on both paths.
	/// </summary>
	private IEnumerator processResponse(Connection connection) {
		yield return connection.www;
		
		if (connection.www.error == null) {
			
			JSONNode response = JSON.Parse(connection.www.text);
			
			if (response != null) {
				switch (connection.connectionType) {
				case REQUEST_WS_LOGIN:
					processLoginResponse(response, connection);
					break;
				case REQUEST_WS_SESSION_TOKEN:
					processSessionToken(response, connection);
					break;
				case REQUEST_WS_GAME_LIST:
					processGamesResponse(response, connection);
					break;
				case REQUEST_WS_JOIN_GAME:
					ProcessJoinGameResponse(response, connection);
					break;
				case REQUEST_WS_INVENTORY:
					ProcessInventoryResponse(response, connection);
					break;
				case REQUEST_WS_UPDATE_USER:
					ProcessChangeUserProfileResponse(response, connection);
					break;
				case REQUEST_WS_PROCESS_PAYMENT:
					ProcessPaymentResponse(response, connection);
					break;
				case REQUEST_WS_GAME_SERVER:
					ProcessGameServerResponse(response, connection);
					break;
				case REQUEST_WS_INVITE:
					ProcessSendInviteResponse(response, connection);
					break;
				}
			}
		} else {
			Messenger<Connection>.Broadcast("OnUnityWWWError", connection);
		}
		connection.www.Dispose();
	}
	
	
	private void ProcessGameServerResponse(JSONNode response, Connection connection) {

		int resultCode = -1;

		// Success requires resultCode to be present and equal to 0, and resultMessage to be
		// exactly "ok". Any other reply takes the failure branch.
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {

			JSONNode result = response["result"];

			resultCode = 0;

			// A success reply without "result" is downgraded to
			// WSERR_RESPONSE_IS_MISSING_INFORMATION (-195).
			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			}

			if (resultCode == 0) {
				
				// result.Value is the node's string form, broadcast as the game server.
				Messenger<UserCredentials, string>.Broadcast("OnRequestGameServerCompletedWithUserCredentials", connection.userCredentials, result.Value, MessengerMode.DONT_REQUIRE_LISTENER);
				
			} else {
				Messenger<UserCredentials, int>.Broadcast("OnRequestGameServerDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
			}

		} else {
			// The server's own resultCode is forwarded when present; otherwise the failure reports
			// -1.
			if (response["resultCode"] != null) {
				resultCode = response["resultCode"].AsInt;
			}
			Messenger<UserCredentials, int>.Broadcast("OnRequestGameServerDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
		}

	}
	
	private void ProcessPaymentResponse(JSONNode response, Connection connection) {

		int resultCode = -1;

		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {

			JSONNode result = response["result"];

			resultCode = 0;

			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			}
		
			if (resultCode == 0) {
				
				// Listeners receive the result node and the transaction ID passed to
				// ProcessPayment.
				Messenger<JSONNode, string>.Broadcast("OnPaymentResponse", result, connection.transactionId, MessengerMode.DONT_REQUIRE_LISTENER);

			} else {
				// Every failure, including a missing result, shows the same localized message for
				// 5 seconds. No failure broadcast is sent.
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Could not communicate with GameServer. Your item is not lost. It is stored and will be processed the next time you open the app."), 5.0f);
			}

		} else {
			InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Could not communicate with GameServer. Your item is not lost. It is stored and will be processed the next time you open the app."), 5.0f);
		}
		
	}
	
	
	private void ProcessJoinGameResponse(JSONNode response, Connection connection) {
		
		int resultCode = -1;
		
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {
								
			JSONNode result = response["result"];
			
				resultCode = 0;
			
			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			} else {
				JSONNode temp = result["gameID"];
				if (temp != null) {
					// The gameID node is passed where a string is expected, relying on
					// SimpleJSON's implicit conversion to its value.
					Messenger<string>.Broadcast("OnJoinGameResponse", temp);
				} else {
					// A success reply without gameID broadcasts nothing and shows no dialog.
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
			}
		}
		else {
			if (response["resultCode"] != null) {
				resultCode = response["resultCode"].AsInt;
			}
			
			// Failure codes select a localized dialog. An unrecognized code, or a missing
			// resultCode (left at -1), falls through to the generic "Join game failed." message.
			if (resultCode == -40) { //JOINGAME_NO_GOLDDOLLARS
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("You don't have enough Golddollars to join an additional game."), false, true, string.Empty, string.Empty);
			} else if (resultCode == -28) { //JOINGAME_MAX_CONCURRENT_GAMES
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("You have reached the maximum number of concurrent games."), false, true, string.Empty, string.Empty);
			} else if (resultCode == -13) {	//JOINGAME_INVALID_PASSWORD
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("The password you entered seems to be wrong."), false, true, string.Empty, string.Empty);
			} else if (resultCode == -39) {	//JOINGAME_GAME_FULL
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("The game you tried to join is already full."), false, true, string.Empty, string.Empty);
			} else if (resultCode == -41) {
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("You are already participating in that game."), false, true, string.Empty, string.Empty);
			} else if (resultCode == -42 || resultCode == -43) {
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Your account has been banned. Please contact support."), false, true, string.Empty, string.Empty);
			} else {
					InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Join game failed."), false, true, string.Empty, string.Empty);
			}
		}
	}
	
	
	private void processSessionToken(JSONNode response, Connection connection) {
		
		int resultCode = -1;
		
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {

			JSONNode result = response["result"];
			
			resultCode = 0;
			
			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			} else {
				// Writes into UserManager's shared credentials rather than the connection's. A
				// missing field is set to null and marks the reply as missing information, but the
				// remaining fields are still read.
				JSONNode temp = result["userID"];
				if (temp != null) {
					UserManager.Instance.userCredentials.siteUserId = temp.Value;
				} else {
					UserManager.Instance.userCredentials.siteUserId = null;
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
				
				temp = result["sessionToken"];
				if (temp != null) {
					UserManager.Instance.userCredentials.sessionToken = temp.Value;
				} else {
					UserManager.Instance.userCredentials.sessionToken = null;
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
				
				temp = result["authTstamp"];
				if (temp != null) {
					UserManager.Instance.userCredentials.authTstamp = temp.Value;
				} else {
					UserManager.Instance.userCredentials.authTstamp = null;
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
			}
			
			if (resultCode == 0) {
				// Broadcast only when userID, sessionToken and authTstamp were all present.
				Messenger<UserCredentials>.Broadcast("OnRequestSessionTokenCompletedWithUserCredentials", connection.userCredentials, MessengerMode.DONT_REQUIRE_LISTENER);
			} else {
				Messenger<UserCredentials, int>.Broadcast("OnRequestSessionTokenDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		} else {
			if (response["resultCode"] != null) {
				resultCode = response["resultCode"].AsInt;
			}
			Messenger<UserCredentials, int>.Broadcast("OnRequestSessionTokenDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	
	private void processLoginResponse(JSONNode response, Connection connection) {
		// Login builds a fresh UserCredentials on the connection, so no field from an earlier
		// login reaches this broadcast.
		connection.userCredentials = new UserCredentials();
		int resultCode = -1;
		
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {
			JSONNode result = response["result"];
			resultCode = 0;
			
			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			} else {
				JSONNode temp = result["userID"];
				if (temp != null) {
					connection.userCredentials.siteUserId = temp.Value;
				} else {
					connection.userCredentials.siteUserId = null;
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
				
				// username is optional: a missing one neither fails the login nor sets the field.
				temp = result["username"];
				if (temp != null) {
					connection.userCredentials.username = temp.Value;
				}
				
				temp = result["sessionToken"];
				if (temp != null) {
					connection.userCredentials.sessionToken = temp.Value;
				} else {
					connection.userCredentials.sessionToken = null;
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
				
				temp = result["authTstamp"];
				if (temp != null) {
					connection.userCredentials.authTstamp = temp.Value;
				} else {
					// A missing auth timestamp becomes the string "0" rather than null, though the
					// login still fails.
					connection.userCredentials.authTstamp = "0";
					resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
				}
				
				// The three flags default to false when absent and never affect resultCode.
				temp = result["newAccount"];
				if (temp != null) {
					connection.userCredentials.isNewAccount = temp.AsBool;
				} else {
					connection.userCredentials.isNewAccount = false;
				}
				
				temp = result["isFacebookUser"];
				if (temp != null) {
					connection.userCredentials.isFacebookAccount = temp.AsBool;
				} else {
					connection.userCredentials.isFacebookAccount = false;
				}
				
				temp = result["hideAds"];
				if (temp != null) {
					connection.userCredentials.hideAds = temp.AsBool;
				} else {
					connection.userCredentials.hideAds = false;
				}
				
			}
			if (resultCode == 0) {
				Messenger<UserCredentials>.Broadcast("OnLoginResponse", connection.userCredentials, MessengerMode.DONT_REQUIRE_LISTENER);
			} else {
				// Login failures broadcast only the code, not any credentials.
				Messenger<int>.Broadcast("OnLoginResponseWithError", resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		} else {
			if (response["resultCode"] != null) {
				resultCode = response["resultCode"].AsInt;
			}
			Messenger<int>.Broadcast("OnLoginResponseWithError", resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	
	private void processGamesResponse(JSONNode response, Connection connection) {

		int resultCode = -1;

		// Only a successful reply that includes a result broadcasts; every other reply sends
		// nothing.
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {
		
			JSONNode result = response["result"];

			resultCode = 0;

			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			}

			if (resultCode == 0) {
	
				Messenger<JSONNode>.Broadcast("OnGameListResponse", result, MessengerMode.DONT_REQUIRE_LISTENER);
	
			}

		}
	}
	
	
	private void ProcessInventoryResponse(JSONNode response, Connection connection) {
		
		int resultCode = -1;
		
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0 && response["resultMessage"] != null && response["resultMessage"].Value.Equals("ok")) {
			
			JSONNode result = response["result"];
			
			resultCode = 0;
			
			if (result == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			}
			
			if (resultCode == 0) {

				// Sent without DONT_REQUIRE_LISTENER, unlike the other broadcasts, so the
				// Messenger's default listener rule applies.
				Messenger<JSONNode>.Broadcast("OnInventoryResponse", result);
				
			} else {
				Messenger<UserCredentials, int>.Broadcast("OnRequestInventoryItemsDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
	}
	
	
	private void ProcessChangeUserProfileResponse(JSONNode response, Connection connection) {
		
		int resultCode = -1;
		
		// Only resultCode 0 is checked here, so resultMessage need not be "ok". A nonzero server
		// code is not forwarded: the failure broadcast carries -1.
		if (response["resultCode"] != null && response["resultCode"].AsInt == 0) {
			
			String message = response["resultMessage"].ToString();
			
			resultCode = 0;
			
			if (message == null) {
				resultCode = WSERR_RESPONSE_IS_MISSING_INFORMATION;
			}
		}
		if (resultCode == 0) {
			Messenger<UserCredentials>.Broadcast("OnChangeUserProfileCompletedWithUserCredentials", connection.userCredentials, MessengerMode.DONT_REQUIRE_LISTENER);
		} else {
			Messenger<UserCredentials, int>.Broadcast("OnChangeUserProfileDidFailWithUserCredentials", connection.userCredentials, resultCode, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
	}
	
	private string AddPercentageEncoding(string url)
	{
		// Only spaces are encoded; for example, "a b" becomes "a%20b". Other reserved characters
		// pass through unchanged.
		return url.Replace(" ", "%20");
	}
	
	/// <summary>
	/// Produces "&amp;action=&lt;action&gt;&amp;data=&lt;Base64&gt;", plus
	/// "&amp;hash=&lt;SHA-1&gt;" when addHash is set. The data field encodes the unescaped
	/// parameter string after spaces become %20. The hash instead covers "mobile" + action + Base64
	/// of the escaped string + sessionToken. A null sessionToken concatenates as empty.
	/// </summary>
	private string buildUrl(string action, Hashtable args, bool addHash, string sessionToken) {

		// Both strings enumerate the same unmodified Hashtable, so their parameters come out in
		// the same order. That order is the Hashtable's own, not the insertion order.
		string urlparm = generateParamString(args, true);
		string urlStr = generateParamString(args, false);
		
		byte[] bytesToEncode = Encoding.UTF8.GetBytes (urlparm);
		string urlparmStr = Convert.ToBase64String (bytesToEncode);
	
		bytesToEncode = Encoding.UTF8.GetBytes (AddPercentageEncoding(urlStr));
		string urlStrStr = Convert.ToBase64String (bytesToEncode);
		
		string url = "&action=" + action + "&data=" + urlStrStr;
		
		if (addHash) {
			string string2hash = "mobile" + action + urlparmStr + sessionToken;
			url += "&hash=" + StringUtils.GetSHA1Hash(string2hash);
		}
		
		// Spaces are encoded once more on the assembled query, which covers any space in action.
		return AddPercentageEncoding(url);
	}
	
	
	/// <summary>
	/// Joins the entries as key=value pairs separated by '&amp;'. With escaped set, each '=' inside
	/// a value becomes %3D; for example, value "a=b" under key k gives "k=a%3Db". Every value must
	/// be a string or the cast throws. A null value is written as nothing after '='.
	/// </summary>
	private string generateParamString(Hashtable args, bool escaped) {
		string str = string.Empty;
		
		foreach (DictionaryEntry de in args) {
			if (str.Length > 0) {
				str += "&";
			}
			
			string value = (string)de.Value;
			if (escaped  && de.Value != null) {
				value = ((string)de.Value).Replace("=", "%3D");
			}
			
			str += de.Key + "=" + value;
		}
		
		return str;
	}
	
	public void TrackEventWithTitle(string title, string label, UserCredentials credentials)
	{
		Hashtable args = new Hashtable();
		// Fixed logging fields accompany the title and label, and the request is signed with the
		// session token.
		args.Add("logFormat", "munin");
		args.Add("servergroup", "PanzerWars");
		args.Add("hostname", "client");

		args.Add("title", title);
		args.Add("label", label);
		
		string url = buildUrl("log", args, true, credentials.sessionToken);
		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_TRACK_EVENT, www)));
	}
	
	public void SendInviteWithUserCredentials(UserCredentials credentials, int gameId, string password, string ids) {
		
		Hashtable args = new Hashtable();
		args.Add("userID", credentials.siteUserId);
		args.Add("authTstamp", credentials.authTstamp);
		// gameId is converted to a string because generateParamString casts every value to string.
		args.Add("gameID", gameId.ToString());
		args.Add("password", password);
		args.Add("fbUserIDs", ids);
		
		string url = buildUrl("sendInvite", args, true, credentials.sessionToken);
		WWW www = new WWW(apiBaseUrl + url);
		StartCoroutine(processResponse(new Connection(REQUEST_WS_INVITE, www)));
	}

	private void ProcessSendInviteResponse(JSONNode response, Connection connection) {

	}
}
