/*
 * Drives the app's menus with a fresh Engine, PlayerPrefs file and StandInServer per test. The
 * constructor resets the engine, points PlayerPrefs at a temp file and starts a backend on two
 * free ports; Dispose resets again and deletes the file. StartApp resets the engine and loads the
 * scene against the backend URL, waiting until login, prices and the menu are ready. Calling it
 * twice in one test is therefore a relaunch that keeps the prefs file and the backend's accounts.
 * Helpers click objects by path and read UILabel text, Open and Back wait out the menu slide, and
 * Printed captures console output so opened URLs can be checked.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The app outside a game, started as Start/ starts it (the Scene view) against the stand-in backend
/// in this process; each test has its own backend and PlayerPrefs file.
/// </summary>
public class MenuTests : IDisposable
{
	/// <summary>
	/// Path.GetTempFileName creates an empty file with a unique name, so each test instance has its
	/// own prefs; Dispose deletes it.
	/// </summary>
	readonly string prefs = Path.GetTempFileName();
	StandInServer server;
	string url;

	public MenuTests()
	{
		Engine.Reset();
		PlayerPrefs.FilePath = prefs;
		NewBackend();
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(prefs);
	}

	void NewBackend()
	{
		// Asks for two free ports; the URL uses the backend's one.
		server = StandInServer.Start(MapPlay.FreePort(), MapPlay.FreePort());
		url = "http://127.0.0.1:" + server.backendPort + "/";
	}

	/// <summary>A start of the app, logged in and idle on the main menu.</summary>
	void StartApp()
	{
		Engine.Reset();
		Scene.Load(url);
		// Login counts as done once a session token exists; prices and MenuView must also be
		// present, then one more frame runs before the test acts.
		MapPlay.Until(() => UserManager.Instance.userCredentials.sessionToken != null && ApplicationController.Instance.prices.Count > 0 && MenuView.Instance != null);
		MapPlay.Frames(1);
	}

	static void Click(GameObject go)
	{
		MapPlay.Click(go);
	}

	static void Click(ViewController menu, string path)
	{
		// Paths are relative to the menu's view object.
		Click(menu.viewObject.transform.Find(path).gameObject);
	}

	/// <summary>
	/// Null when no info dialog is showing; tests write Assert.True(Dialog == null) so that
	/// UnityEngine.Object's == operator also treats a destroyed dialog as gone.
	/// </summary>
	static GameObject Dialog { get { return InfoDialogViewController.Instance.currentDialog; } }

	static string Text(GameObject root, string path)
	{
		return root.transform.Find(path).GetComponent<UILabel>().text;
	}

	static void ClickDialog(string path)
	{
		Click(Dialog.transform.Find(path).gameObject);
		// A fifth of a second of frames follows each dialog click so a following dialog can
		// appear.
		MapPlay.Frames(0.2f);
	}

	/// <summary>Pushes a menu through its button and waits for the slide to end.</summary>
	static void Open(System.Action click, ViewController menu)
	{
		click();
		// The menu counts as open only when it is current, its tween has ended and its view has
		// slid to x = 0.
		MapPlay.Until(() => ApplicationController.Instance.currentViewController == menu && MenuView.Instance.isTweenEnd && menu.viewObject.transform.localPosition.x == 0);
	}

	static void Back(ViewController menu)
	{
		Click(menu, "BackButton");
		// Back waits until the main menu is current again and the closed menu's view is inactive.
		MapPlay.Until(() => ApplicationController.Instance.currentViewController == MainMenuViewController.Instance && MenuView.Instance.isTweenEnd && !menu.viewObject.activeSelf);
	}

	/// <summary>
	/// The backend record of the signed-in user, keyed by the site user id the client holds.
	/// </summary>
	StandInUser User { get { return server.users[UserManager.Instance.userCredentials.SiteUserIdAsInt()]; } }

	[Fact]
	public void FirstStartRegistersAndOffersTheTutorial_LaterStartsLogInAndWelcomeOnce()
	{
		StartApp();
		// The first start creates a new account with a generic name and 1000 Golddollars, and
		// offers the tutorial.
		Assert.True(UserManager.Instance.userCredentials.isNewAccount);
		GameObject menu = MainMenuViewController.Instance.viewObject;
		Assert.Equal(User.name, Text(menu, "Username"));
		Assert.True(UserManager.Instance.userCredentials.CheckIsNameGeneric(User.name));
		MapPlay.Until(() => Text(menu, "BackgroundPanel/GolddollarContainer/GoldButtonContainer/GoldLabelContainer/GoldLabel") == "1000 GOLD-$");
		Assert.Equal(1000, UserManager.Instance.goldmarks);
		Assert.NotNull(Dialog.GetComponent<SkipTutorialCommanderView>());

		// The app ends with the offer unanswered: the next start logs in to the same account.
		StartApp();
		// The second start logs in to the same account, so the backend still has a single user,
		// and welcomes that user by name.
		Assert.False(UserManager.Instance.userCredentials.isNewAccount);
		Assert.Single(server.users);
		Assert.NotNull(Dialog.GetComponent<WelcomeCommanderView>());
		Assert.Contains(User.name, Text(Dialog, "InfoText2"));
		ClickDialog("ButtonOKContainer/Background");
		Assert.True(Dialog == null);

		// A third start shows no dialog at all.
		StartApp();
		Assert.True(Dialog == null);
	}

	[Fact]
	public void TutorialOfferLeadsToTheWelcomeOnOkAndEndsOnSkip()
	{
		StartApp();
		// OK on the offer leads to the welcome, whose OK closes it without finishing the tutorial.
		ClickDialog("ButtonOKContainer/Background");
		Assert.NotNull(Dialog.GetComponent<WelcomeCommanderView>());
		ClickDialog("ButtonOKContainer/Background");
		Assert.True(Dialog == null);
		Assert.False(TutorialController.Instance.TutorialHasBeenFinished());
		// The map's topic on the number of units ends on its OK like the others.
		TutorialController.Instance.PresentTopic("move_units2");
		ClickDialog("ButtonOK/Background");
		// presentContent is null once the topic is closed.
		Assert.Null(TutorialController.Instance.presentContent);

		// Another device: a new account, whose user skips the tutorial.
		File.Delete(prefs);
		// With the prefs file deleted, the path is set again and a new backend started before
		// relaunching.
		PlayerPrefs.FilePath = prefs;
		NewBackend();
		StartApp();
		Assert.NotNull(Dialog.GetComponent<SkipTutorialCommanderView>());
		ClickDialog("ButtonSkipContainer/Background");
		Assert.True(Dialog == null);
		Assert.True(TutorialController.Instance.TutorialHasBeenFinished());
	}

	[Fact]
	public void SkippedGameListTutorialStaysSkippedAfterARestart()
	{
		// The first launch, inside OpenGameList, skips the offer and opens the game list; after
		// the restart, opening the list shows no dialog.
		OpenGameList();
		StartApp();
		Open(() => Click(MainMenuViewController.Instance, "StartButton"), GameListViewController.Instance);
		MapPlay.Frames(1);
		Assert.True(Dialog == null);
	}

	[Fact]
	public void MainMenuOpensEachMenuAndEachGoesBack()
	{
		StartApp();
		ClickDialog("ButtonSkipContainer/Background");
		MainMenuViewController main = MainMenuViewController.Instance;
		// Each menu is opened from the main menu and closed with its BackButton in turn; the main
		// menu ends active at x = 0.
		Open(() => Click(main, "StartButton"), GameListViewController.Instance);
		Back(GameListViewController.Instance);
		Open(() => Click(main, "SettingsButton"), SettingsViewController.Instance);
		Back(SettingsViewController.Instance);
		Open(() => Click(main, "RankingButton"), RankingViewController.Instance);
		Back(RankingViewController.Instance);
		Open(() => Click(main, "InfoButton"), CreditsViewController.Instance);
		Back(CreditsViewController.Instance);
		Open(() => Click(main, "BackgroundPanel/GolddollarContainer/GoldButtonContainer/GoldButton"), ShopViewController.Instance);
		Back(ShopViewController.Instance);
		Assert.True(main.viewObject.activeSelf);
		Assert.Equal(0, main.viewObject.transform.localPosition.x);
	}

	/// <summary>The main menu's game list, after the tutorial's offer is skipped.</summary>
	GameListManager OpenGameList()
	{
		StartApp();
		// Skipping the offer clears the dialog before StartButton is clicked.
		ClickDialog("ButtonSkipContainer/Background");
		Open(() => Click(MainMenuViewController.Instance, "StartButton"), GameListViewController.Instance);
		return GameListManager.Instance;
	}

	static void ClickFooter(string grid, string button)
	{
		// Footer buttons sit in a row named 999999 under the Public or Private grid.
		Click(GameListViewController.Instance, "ScrollPanel/Grid/" + grid + "/999999/" + button);
	}

	static void ClickRow(GameObject row, string button)
	{
		Click(row.transform.Find(button).gameObject);
	}

	static void TypeInDialog(GameObject dialog, string text)
	{
		// Both the password and the username dialog take their text in a child named Password.
		dialog.transform.Find("Password").GetComponent<UIInput>().value = text;
		Click(dialog.transform.Find("ButtonOK/Background").gameObject);
	}

	/// <summary>Another user's private game with a free place.</summary>
	World OthersPrivateGame(string password)
	{
		lock (server.gate) {
			return server.NewGame(true, password);
		}
	}

	[Fact]
	public void GameListJoinsPublicCreatesPrivateAndJoinsWithPassword()
	{
		GameListManager list = OpenGameList();
		ClickFooter("Public", "JoinGameButton");
		// Joining a public game lists it under the id the backend recorded for the user.
		MapPlay.Until(() => list.publicGames.Count == 1);
		Assert.Equal(User.games[0].ToString(), list.publicGames.Keys.Single());

		ClickFooter("Private", "CreatePrivateGameButton");
		MapPlay.Until(() => list.privateGames.Count == 1 && Dialog != null);
		World created = server.games[User.games[1]];
		// The new private game's password shows both in the dialog and in its row's GamePassword
		// label.
		Assert.Equal(created.password, Text(Dialog, "Window/WindowContainer/PasswordValue"));
		Assert.Equal(created.password, Text(list.privateGames[created.gameId.ToString()], "GamePassword"));
		// BackgroundMail opens the mail dialog, which shows the same password.
		ClickDialog("ButtonAccept/ButtonContainer/BackgroundMail");
		Assert.Equal(created.password, Text(Dialog, "Password"));

		World other = OthersPrivateGame("open-sesame");
		ClickFooter("Private", "JoinPrivateGameButton");
		// Typing the game's password and pressing OK joins it; the client's balance then reads 500
		// after the joins and the creation.
		TypeInDialog(InfoDialogViewController.Instance.passwordInputDialog, "open-sesame");
		MapPlay.Until(() => list.privateGames.ContainsKey(other.gameId.ToString()));
		Assert.Contains(other.gameId, User.games);
		Assert.Equal(500, UserManager.Instance.goldmarks);
	}

	[Fact]
	public void APrivateGamesRowMailsItsPassword()
	{
		GameListManager list = OpenGameList();
		ClickFooter("Private", "CreatePrivateGameButton");
		MapPlay.Until(() => list.privateGames.Count == 1 && Dialog != null);
		ClickDialog("ButtonAccept/ButtonContainer/Background");
		string password = server.games[User.games[0]].password;

		ClickRow(list.privateGames.Values.Single(), "GameListMailContainer/GameListMail");
		Assert.Equal(password, Text(Dialog, "Password"));
		// The mail button opens a mailto URL containing the password, which Printed catches from
		// the console.
		Assert.Matches("OpenURL: mailto:.*" + password, Printed(() => ClickDialog("ButtonMail/Background")));
	}

	[Fact]
	public void EachJoinErrorShowsItsDialog()
	{
		GameListManager list = OpenGameList();
		ClickFooter("Private", "CreatePrivateGameButton");
		MapPlay.Until(() => list.privateGames.Count == 1 && Dialog != null);
		string own = server.games[User.games[0]].password;
		World full = OthersPrivateGame("full");
		lock (server.gate) {
			// User ids on the first two nations fill the game's places.
			full.nations[0].userId = 99;
			full.nations[1].userId = 99;
		}

		// Each case pairs a typed password with the expected dialog text: a wrong password, the
		// player's own game and the filled game.
		string[][] cases = {
			new[] { "not-a-password", "The password you entered seems to be wrong." },
			new[] { own, "You are already participating in that game." },
			new[] { "full", "The game you tried to join is already full." },
		};
		foreach (string[] c in cases) {
			ClickFooter("Private", "JoinPrivateGameButton");
			TypeInDialog(InfoDialogViewController.Instance.passwordInputDialog, c[0]);
			MapPlay.Until(() => Dialog != null && Dialog.transform.Find("InfoText").GetComponent<UILabel>().text == c[1]);
			// ButtonCANCEL closes each refusal before the next case.
			ClickDialog("ButtonCANCEL");
		}

		ClickFooter("Public", "JoinGameButton");
		MapPlay.Until(() => list.publicGames.Count == 1);
		lock (server.gate) {
			// With no Golddollars the backend refuses an additional game.
			User.golddollars = 0;
		}
		ClickFooter("Public", "JoinGameButton");
		MapPlay.Until(() => Dialog != null && Text(Dialog, "InfoText") == "You don't have enough Golddollars to join an additional game.");
		ClickDialog("ButtonCANCEL");
		lock (server.gate) {
			User.golddollars = 10000;
			// With gold restored, the created private game, the joined public game and three more
			// ids make five, at which the backend reports the maximum.
			User.games.AddRange(new[] { 101, 102, 103 });
		}
		ClickFooter("Public", "JoinGameButton");
		MapPlay.Until(() => Dialog != null && Text(Dialog, "InfoText") == "You have reached the maximum number of concurrent games.");
		ClickDialog("ButtonCANCEL");

		// Any other refusal, here of an account the backend no longer knows.
		UserManager.Instance.userCredentials.siteUserId = "999";
		ClickFooter("Public", "JoinGameButton");
		MapPlay.Until(() => Dialog != null && Text(Dialog, "InfoText") == "Join game failed.");
	}

	[Fact]
	public void InvitationsAreAcceptedAndDeclined_GameIsLeft()
	{
		GameListManager list = OpenGameList();
		World invited = OthersPrivateGame("invited");
		World declined = OthersPrivateGame("declined");
		lock (server.gate) {
			foreach (World game in new[] { invited, declined }) {
				// Each invitation's timestamp reuses its game id.
				User.invitations.Add(new StandInInvitation { gameId = game.gameId, senderId = 99, senderName = "Ally", password = game.password, timestamp = game.gameId });
			}
		}
		// Leaving and reopening the list makes it fetch the new invitations.
		Back(GameListViewController.Instance);
		Open(() => Click(MainMenuViewController.Instance, "StartButton"), GameListViewController.Instance);
		MapPlay.Until(() => list.inviteGames.Count == 3);
		Assert.Equal("Invitation from Ally", Text(list.inviteGames[invited.gameId.ToString()], "GameName"));

		ClickRow(list.inviteGames[invited.gameId.ToString()], "GameListPlayContainer/GameListPlay");
		MapPlay.Until(() => list.privateGames.ContainsKey(invited.gameId.ToString()));
		// Declining removes the invitation on the backend; after half a second the list has no
		// invite rows left, the accepted one included.
		ClickRow(list.inviteGames[declined.gameId.ToString()], "GameListDeleteContainer/GameListDeleteGame");
		MapPlay.Until(() => User.invitations.Count == 0);
		MapPlay.Frames(0.5f);
		Assert.Empty(list.inviteGames);

		// Leaving the game removes it from the user's games and frees every nation's place in it.
		ClickRow(list.privateGames[invited.gameId.ToString()], "GameListDeleteContainer/GameListDeleteGame");
		MapPlay.Until(() => list.privateGames.Count == 0);
		Assert.Empty(User.games);
		Assert.True(invited.nations.All(n => n.userId == 0));
	}

	[Fact]
	public void UsernameChangesAndSoundStaysAsSetAcrossStarts()
	{
		StartApp();
		ClickDialog("ButtonSkipContainer/Background");
		SettingsViewController settings = SettingsViewController.Instance;
		Open(() => Click(MainMenuViewController.Instance, "SettingsButton"), settings);
		Click(settings, "UsernameButton");
		// After the label updates, the backend holds the new name and the username dialog is gone.
		TypeInDialog(InfoDialogViewController.Instance.usernameInputDialog, "Marshal");
		MapPlay.Until(() => Text(settings.viewObject, "Username") == "Marshal");
		Assert.Equal("Marshal", User.name);
		Assert.True(InfoDialogViewController.Instance.usernameInputDialog == null);

		Assert.Equal("Sound on", Text(settings.viewObject, "SoundButton/Label"));
		// The sound button toggles both SoundManager and its own label.
		Click(settings, "SoundButton");
		Assert.Equal("Sound off", Text(settings.viewObject, "SoundButton/Label"));
		Assert.False(SoundManager.Instance.isSoundOn);

		StartApp();
		Assert.Equal("Marshal", Text(MainMenuViewController.Instance.viewObject, "Username"));
		Assert.False(SoundManager.Instance.isSoundOn);
		// settings is fetched anew from SettingsViewController.Instance after the restart, and the
		// kept setting is switched back on.
		Open(() => Click(MainMenuViewController.Instance, "SettingsButton"), settings = SettingsViewController.Instance);
		Click(settings, "SoundButton");
		Assert.True(SoundManager.Instance.isSoundOn);
	}

	[Fact]
	public void TheShopShowsThePricesTheBackendServes()
	{
		StartApp();
		ClickDialog("ButtonSkipContainer/Background");
		ShopViewController shop = ShopViewController.Instance;
		Open(() => Click(MainMenuViewController.Instance, "BackgroundPanel/GolddollarContainer/GoldButtonContainer/GoldButton"), shop);
		// StandInWorld.json's 1.99, not the built-in 1.79
		Assert.Equal("1.99 USD", Text(shop.viewObject, "Table/001/Price"));
	}

	[Fact]
	public void BackInTheForegroundTheSessionTokenIsRenewedAndKept()
	{
		StartApp();
		string token = UserManager.Instance.userCredentials.sessionToken;
		// Pausing and resuming the engine renews the token, and the new one is stored under
		// "sessionToken" in PlayerPrefs.
		Engine.Pause(true);
		Engine.Pause(false);
		MapPlay.Until(() => UserManager.Instance.userCredentials.sessionToken != token);
		Assert.Equal(UserManager.Instance.userCredentials.sessionToken, PlayerPrefs.GetString("sessionToken"));
	}

	[Fact]
	public void RefusalsOfTheBackendAreBroadcastAsFailures()
	{
		StartApp();
		int loginError = 0, gameServerError = 0;
		Callback<int> onLoginError = code => loginError = code;
		Callback<UserCredentials, int> onGameServerError = (credentials, code) => gameServerError = code;
		Messenger<int>.AddListener("OnLoginResponseWithError", onLoginError);
		Messenger<UserCredentials, int>.AddListener("OnRequestGameServerDidFailWithUserCredentials", onGameServerError);
		// Asking for the game server with "404" makes the failure broadcast carry code -6.
		WebServerConnector.Instance.RequestGameServerWithUserCredentials(UserManager.Instance.userCredentials, "404");
		MapPlay.Until(() => gameServerError == -6);
		// A backend that knows another password refuses the session token, then the login it leads to.
		lock (server.gate) {
			User.password = "other";
		}
		// Returning to the foreground then makes the login fail with code -3.
		Engine.Pause(true);
		Engine.Pause(false);
		MapPlay.Until(() => loginError == -3);
		Messenger<int>.RemoveListener("OnLoginResponseWithError", onLoginError);
		Messenger<UserCredentials, int>.RemoveListener("OnRequestGameServerDidFailWithUserCredentials", onGameServerError);
	}

	[Fact]
	public void BuyingGolddollarsAnswersUnpaidAndAddsNothing()
	{
		StartApp();
		ClickDialog("ButtonSkipContainer/Background");
		ShopViewController shop = ShopViewController.Instance;
		Open(() => Click(MainMenuViewController.Instance.viewObject.transform.Find("BackgroundPanel/GolddollarContainer/GoldButtonContainer/GoldButton").gameObject), shop);
		Transform row = shop.viewObject.transform.Find("Table/001");
		Assert.EndsWith("Golddollars", Text(row.gameObject, "Name"));
		// The purchase fails with a dialog, and neither the client's nor the backend's balance
		// moves from 1000.
		Click(row.Find("BuyButton").gameObject);
		Assert.Equal("The purchase could not be completed.", Text(Dialog, "InfoText"));
		MapPlay.Frames(1);
		Assert.Equal(1000, UserManager.Instance.goldmarks);
		Assert.Equal(1000, User.golddollars);
	}

	[Fact]
	public void LosingTheConnectionShowsTheActivityDialog_SupportOpensTheSupportUrl()
	{
		StartApp();
		// With Reachability set to NotReachable, the connection dialog appears within a fifth of a
		// second.
		Engine.Reachability = NetworkReachability.NotReachable;
		MapPlay.Frames(0.2f);
		Assert.Equal("No connection to Game Server. Please check your internet connection or try again later.", Text(Dialog, "InfoText"));
		// Trying again without a connection: the failed login shows the dialog again.
		GameObject first = Dialog;
		// Retry destroys the first dialog and, with the connection still gone, shows a new one.
		ClickDialog("ButtonRetryContainer/Background");
		Assert.True(first == null && Dialog != null);
		Assert.Equal("No connection to Game Server. Please check your internet connection or try again later.", Text(Dialog, "InfoText"));
		// The support button opens the support URL, caught from the console output.
		Assert.Contains("OpenURL: http://support.example", Printed(() => ClickDialog("SupportContainer/Background")));
	}

	/// <summary>What the app prints while it does the action (Application.OpenURL prints the URL).</summary>
	static string Printed(System.Action action)
	{
		// Console.Out is swapped for a StringWriter and restored in finally, even if the action
		// throws.
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}
}
