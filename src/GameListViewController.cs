/*
 * Drives the game list through Messenger events. OnPreAppear requests the inventory, its arrival
 * requests the games, and OnGameListResponse rebuilds the public, private and invitation rows.
 * Every kind of join goes through JoinGameRequestWithUserCredentials. OnJoinGameResponse then
 * requests the inventory again, which reruns the same chain and refreshes the list.
 * isCreatingPrivateGame and createdGameID carry a newly created private game across that chain
 * until it shows up in a list. Starting a game stores lastGamePlayed and asks for its server; the
 * answer updates that game's GameMetaInfo and broadcasts "OnEnterGame".
 */
using System.Collections;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The user's games, on their panel (Prefabs/Menu/GameListPanel): GameListManager's public and
/// private rows and the invitations of InvitationManager, refreshed each time it appears (the
/// inventory first, then the games). Its buttons' ClickButton messages: "OnJoinGameButton" (a
/// public game), "OnCreatePrivateGameButton", "OnJoinPrivateGameButton" (with a password),
/// "OnGameListInfoButton", "OnMenuBackButton". A row's play, leave and mail buttons
/// (GameListPlayContainer/GameListPlay, GameListDeleteContainer/GameListDeleteGame,
/// GameListMailContainer/GameListMail, each with a ClickButton) reach the row's GameListCell.
/// </summary>
public class GameListViewController : ViewController {

	public static GameListViewController Instance;

	/// <summary>
	/// Persisted under "lastGamePlayed"; PlayerPrefs.GetInt gives 0 when the key was never set.
	/// When a server host comes back, this id is the key used to find the game.
	/// </summary>
	public int lastGamePlayed;

	/// <summary>
	/// Only the create button sets this to true. Every other join clears it, so only a created game
	/// is recorded in createdGameID.
	/// </summary>
	private bool isCreatingPrivateGame;
	/// <summary>
	/// Kept until a later list contains this game; the password dialog is then shown once and the
	/// field cleared.
	/// </summary>
	private string createdGameID;
	/// <summary>
	/// Holds the password between opening the dialog and the MailPassword callback.
	/// </summary>
	private string mailPassword;

	void Awake() {
		base.Awake();
		Instance = this;
		lastGamePlayed = PlayerPrefs.GetInt("lastGamePlayed");
	}

	void OnEnable() {
		// Listeners exist only while the panel is enabled, so responses that arrive while it is
		// hidden never reach this controller.
		base.OnEnable();
		Messenger<JSONNode>.AddListener("OnGameListResponse", OnGameListResponse);
		Messenger<string>.AddListener("OnJoinGameResponse", OnJoinGameResponse);
		Messenger<JSONArray>.AddListener("OnInventoryItemsChanged", OnInventoryItemsChanged);
		Messenger<int>.AddListener("OnGameStart", OnGameStart);
		Messenger<int>.AddListener("OnLeaveGame", OnLeaveGame);
		Messenger<int>.AddListener("SendInvitationViaMail", SendInvitationViaMail);
		Messenger<UserCredentials, string>.AddListener("OnRequestGameServerCompletedWithUserCredentials", OnRequestGameServerCompleted);
		Messenger.AddListener("OnJoinGameButton", OnJoinGameButton);
		Messenger.AddListener("OnCreatePrivateGameButton", OnCreatePrivateGameButton);
		Messenger.AddListener("OnJoinPrivateGameButton", OnJoinPrivateGameButton);
		Messenger.AddListener("OnGameListInfoButton", OnInfoButton);
		Messenger.AddListener("OnMenuBackButton", OnBackButton);
	}

	void OnDisable() {
		base.OnDisable();
		Messenger<JSONNode>.RemoveListener("OnGameListResponse", OnGameListResponse);
		Messenger<string>.RemoveListener("OnJoinGameResponse", OnJoinGameResponse);
		Messenger<JSONArray>.RemoveListener("OnInventoryItemsChanged", OnInventoryItemsChanged);
		Messenger<int>.RemoveListener("OnGameStart", OnGameStart);
		Messenger<int>.RemoveListener("OnLeaveGame", OnLeaveGame);
		Messenger<int>.RemoveListener("SendInvitationViaMail", SendInvitationViaMail);
		Messenger<UserCredentials, string>.RemoveListener("OnRequestGameServerCompletedWithUserCredentials", OnRequestGameServerCompleted);
		Messenger.RemoveListener("OnJoinGameButton", OnJoinGameButton);
		Messenger.RemoveListener("OnCreatePrivateGameButton", OnCreatePrivateGameButton);
		Messenger.RemoveListener("OnJoinPrivateGameButton", OnJoinPrivateGameButton);
		Messenger.RemoveListener("OnGameListInfoButton", OnInfoButton);
		Messenger.RemoveListener("OnMenuBackButton", OnBackButton);
	}

	public override void OnPreAppear() {
		// The grids are found again on every appearance, but the headers are added only once,
		// guarded by isHeaderLoaded.
		GameListManager.Instance.FindAllGrids();
		if (!GameListManager.Instance.isHeaderLoaded) {
			GameListManager.Instance.AddHeaders();
		}
		if (!UserManager.Instance.userCredentials.hideAds) {
			Chartboost.CBBinding.showInterstitial("Gamelist");
		}
		// The invitations come with the inventory; its arrival requests the games.
		UserManager.Instance.RequestGoldmarks();
	}

	private void OnInventoryItemsChanged(JSONArray items) {
		// Any inventory change that arrives while enabled triggers a new games request, not only
		// the one OnPreAppear asked for.
		WebServerConnector.Instance.requestGames(UserManager.Instance.userCredentials);
	}

	/// <summary>
	/// Each game of the list is {"gameID", "title", "isPrivate", "password", "host", "port",
	/// "nationID", "ownNation", "ownColor", "humanPlayers", "numOwnProvinces", "ownPoints",
	/// "ownRank"}; its GameMetaInfo is kept for the user.
	/// </summary>
	private void OnGameListResponse(JSONNode result) {
		GameListManager list = GameListManager.Instance;
		int siteUserId = UserManager.Instance.userCredentials.SiteUserIdAsInt();
		// The common grid is cleared first, so each response fully replaces the rows.
		list.ClearCommonGrid();
		foreach (JSONNode game in result) {
			string gameID = game["gameID"];
			// The id is kept both as a string, which keys the row dictionaries, and as an int,
			// which keys the meta info.
			int id = game["gameID"].AsInt;
			list.AddGameMetaInfo(id, game["host"], game["port"].AsInt);
			GameMetaInfo meta = list.GetMetaInfoForGame(id);
			// Saved values are loaded before the JSON fields are assigned and saved after, so
			// these listed fields always end with the server's values.
			meta.LoadForUser(siteUserId);
			meta.password = game["password"];
			meta.nationID = game["nationID"].AsInt;
			meta.ownNation = game["ownNation"];
			meta.ownColor = game["ownColor"].AsInt;
			meta.humanPlayers = game["humanPlayers"];
			meta.numOwnProvinces = game["numOwnProvinces"].AsInt;
			meta.ownPoints = game["ownPoints"].AsInt;
			meta.ownRank = game["ownRank"].AsInt;
			meta.SaveForUser(siteUserId);
			string info = Localization.Instance.Get("%1$@, players: %2$@, rank: %3$d", meta.ownNation, meta.humanPlayers, meta.ownRank);
			if (game["isPrivate"].AsBool) {
				list.AddPrivateGame(game["title"], info, gameID, meta.password, list.currentPrivateGameNum);
				// The row is looked up by string id right after it is added, so ConnectRow wires
				// the new row.
				ConnectRow(list.privateGames[gameID]);
			} else {
				list.AddPublicGame(game["title"], info, gameID, list.currentPublicGameNum);
				ConnectRow(list.publicGames[gameID]);
			}
		}
		// The filter gets gameMetaInfoList, which now includes every game of this response.
		ArrayList invitations = InvitationManager.Instance.GetFilteredAndSortedInvitations(list.gameMetaInfoList);
		if (invitations != null) {
			foreach (Invitation invitation in invitations) {
				// The row number passed here is currentInviteGameNum + 1, while public and private
				// rows pass their current count unchanged.
				list.AddInviteGame(Localization.Instance.Get("Invitation from %@", invitation.senderName), Localization.Instance.Get("Game #%d", System.Convert.ToInt32(invitation.gameId)), invitation.gameId, list.currentInviteGameNum + 1, AcceptInvitation, DeclineInvitation);
			}
		}
		list.RepositionCommonGrid();

		if (createdGameID != null && list.GetMetaInfoForGame(createdGameID) != null) {
			// The dialog's mail message is the cellID-suffixed name that ConnectRow also gives
			// this row's mail button.
			InfoDialogViewController.Instance.ShowCreatePrivateGameDialog(string.Empty, string.Empty, "SendInvitationViaMail" + list.privateGames[createdGameID].GetComponent<GameListCell>().cellID, list.GetMetaInfoForGame(createdGameID).password);
			createdGameID = null;
		} else if (result.Count == 0 && TutorialController.Instance.tutorial != null && !TutorialController.Instance.HaveShownTopic("firstgame")) {
			TutorialController.Instance.PresentTopic("firstgame");
		}
	}

	/// <summary>
	/// A row's buttons broadcast to its GameListCell, which names the game.
	/// </summary>
	private void ConnectRow(GameObject row) {
		// The cellID suffix keeps each row's three messages distinct from those of every other
		// row.
		string cellID = row.GetComponent<GameListCell>().cellID.ToString();
		row.transform.FindChild("GameListPlayContainer/GameListPlay").GetComponent<ClickButton>().message = "OnGameStart" + cellID;
		row.transform.FindChild("GameListDeleteContainer/GameListDeleteGame").GetComponent<ClickButton>().message = "OnLeaveGame" + cellID;
		row.transform.FindChild("GameListMailContainer/GameListMail").GetComponent<ClickButton>().message = "SendInvitationViaMail" + cellID;
	}

	private void OnJoinGameButton() {
		isCreatingPrivateGame = false;
		WebServerConnector.Instance.JoinGameRequestWithUserCredentials(UserManager.Instance.userCredentials, false, null);
	}

	private void OnCreatePrivateGameButton() {
		isCreatingPrivateGame = true;
		WebServerConnector.Instance.JoinGameRequestWithUserCredentials(UserManager.Instance.userCredentials, true, null);
	}

	private void OnJoinPrivateGameButton() {
		InfoDialogViewController.Instance.ShowPasswordInputDialog(null, JoinGameWithPassword);
	}

	private void JoinGameWithPassword(string password) {
		// A null or empty password starts no request. Otherwise surrounding spaces are trimmed, so
		// " abc " joins as "abc".
		if (string.IsNullOrEmpty(password)) {
			return;
		}
		isCreatingPrivateGame = false;
		WebServerConnector.Instance.JoinGameRequestWithUserCredentials(UserManager.Instance.userCredentials, false, password.Trim());
	}

	/// <summary>
	/// A game joined: the list is read again (a private game just created shows its password then).
	/// </summary>
	private void OnJoinGameResponse(string gameID) {
		// The flag is cleared on every response, so only the first response after the create
		// button records createdGameID.
		if (isCreatingPrivateGame) {
			createdGameID = gameID;
		}
		isCreatingPrivateGame = false;
		if (InvitationManager.Instance.GetAllInvitations() != null) {
			InvitationManager.Instance.RemoveInvitationForGameId(gameID);
		}
		// This restarts the inventory-then-games chain, which redraws the rows and may show the
		// created game's dialog.
		UserManager.Instance.RequestGoldmarks();
	}

	private void AcceptInvitation(string gameID) {
		Invitation invitation = InvitationManager.Instance.GetInvitationForGameId(gameID);
		// A game id with no stored invitation sends nothing.
		if (invitation != null) {
			isCreatingPrivateGame = false;
			WebServerConnector.Instance.JoinGameRequestWithUserCredentials(UserManager.Instance.userCredentials, false, invitation.password);
		}
	}

	private void DeclineInvitation(string gameID) {
		// The invitation is removed from the manager and the list right after the decline is sent,
		// without waiting for a reply.
		WebServerConnector.Instance.DeclineInvitationWithUserCredentials(UserManager.Instance.userCredentials, gameID);
		InvitationManager.Instance.RemoveInvitationForGameId(gameID);
		GameListManager.Instance.RemoveInvitation(gameID);
	}

	/// <summary>
	/// Entering a game asks the backend for its game server, then hands the game to the map.
	/// </summary>
	private void OnGameStart(int gameID) {
		// Stored before the request, because the server answer carries no game id and is matched
		// through this field.
		lastGamePlayed = gameID;
		PlayerPrefs.SetInt("lastGamePlayed", gameID);
		WebServerConnector.Instance.RequestGameServerWithUserCredentials(UserManager.Instance.userCredentials, gameID.ToString());
	}

	private void OnRequestGameServerCompleted(UserCredentials credentials, string host) {
		GameMetaInfo meta = GameListManager.Instance.GetMetaInfoForGame(lastGamePlayed);
		// An answer for a game missing from the list is dropped.
		if (meta == null) {
			return;
		}
		meta.host = host;
		// lastVisit is the current Unix time in seconds, cast to int, and it is saved before
		// "OnEnterGame" is broadcast.
		meta.lastVisit = (int)DateExtension.ToUnixTimestamp(System.DateTime.UtcNow);
		meta.SaveForUser(UserManager.Instance.userCredentials.SiteUserIdAsInt());
		Messenger<GameMetaInfo>.Broadcast("OnEnterGame", meta, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Leaving a game frees the nation on its game server, over a connection of its own.
	/// </summary>
	private void OnLeaveGame(int gameID) {
		GameMetaInfo meta = GameListManager.Instance.GetMetaInfoForGame(gameID);
		// A separate CommunicationManager on its own GameObject, built from a fresh GameState for
		// this game. Only an ok answer removes the row and the saved meta info, and the GameObject
		// is destroyed whatever the answer.
		CommunicationManager communication = new GameObject("LeaveGame").AddComponent<CommunicationManager>();
		communication.Init(new GameState(meta), meta, UserManager.Instance.userCredentials);
		communication.CallbackAllConnectionsSuccessed = delegate(string text) {
			communication.SendBlockingActionAsynchronous(new LeaveGameAction(), delegate(GameServerResponse response) {
				if (response.IsOk()) {
					GameListManager.Instance.RemoveGame(gameID.ToString());
					meta.DeleteForUser(UserManager.Instance.userCredentials.SiteUserIdAsInt());
				}
				Destroy(communication.gameObject);
			});
		};
		// The connection starts only after the success callback is assigned, so the callback is in
		// place before any connection can complete.
		communication.ConnectDirectBlockingPipe();
	}

	/// <summary>
	/// A private game's password, to be passed on by mail.
	/// </summary>
	private void SendInvitationViaMail(int gameID) {
		mailPassword = GameListManager.Instance.GetMetaInfoForGame(gameID).password;
		InfoDialogViewController.Instance.ShowInfoPasswordDialog(mailPassword, MailPassword, null, null);
	}

	private void MailPassword(string text) {
		// Subject and body are URL-escaped, and the address is left empty for the user to fill in.
		Application.OpenURL("mailto:?subject=" + WWW.EscapeURL(Localization.Instance.Get("Join my game")) + "&body=" + WWW.EscapeURL(Localization.Instance.Get("Password: %@", mailPassword)));
	}

	private void OnInfoButton() {
		InfoDialogViewController.Instance.ShowGameListInfoDialog(string.Empty);
	}

	private void OnBackButton() {
		ApplicationController.Instance.PopView();
	}
}
