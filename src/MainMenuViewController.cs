/*
 * Keeps the main menu's labels current and turns its button messages into navigation. Messenger
 * listeners live only while the component is enabled. OnPreAppear fills the username and gold
 * labels each time the menu is about to show. Later login replies and gold changes refresh those
 * labels in place. Each button handler pushes another controller's view through
 * ApplicationController.
 */
using UnityEngine;

/// <summary>
/// The main menu, on its panel (Prefabs/Menu/MainMenuPanel, the root of MenuView's stack): the
/// user's name in "Username" and golddollars in the status bar. StartMenuEvents' buttons and the
/// menu's own (ClickButton messages "OnSettingsButton", "OnMainMenuOpenstoreFromStatusBar") push
/// the other menus.
/// </summary>
public class MainMenuViewController : ViewController {

	public static MainMenuViewController Instance;

	private UILabel goldLabel;

	void Awake() {
		base.Awake();
		Instance = this;
	}

	void OnEnable() {
		base.OnEnable();
		// Every listener added here has a matching removal in OnDisable, so a disabled menu stops
		// reacting. Keep the two lists in step when adding a message.
		Messenger.AddListener("OnStartButton", OnStartButton);
		Messenger.AddListener("OnInfoButton", OnInfoButton);
		Messenger.AddListener("OnRankingButton", OnRankingButton);
		Messenger.AddListener("OnFacebookAccountLogin", OnFacebookAccountLogin);
		Messenger.AddListener("OnSettingsButton", OnSettingsButton);
		Messenger.AddListener("OnMainMenuOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
		Messenger<string>.AddListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger<UserCredentials>.AddListener("OnLoginResponse", OnLoginResponse);
	}

	void OnDisable() {
		base.OnDisable();
		Messenger.RemoveListener("OnStartButton", OnStartButton);
		Messenger.RemoveListener("OnInfoButton", OnInfoButton);
		Messenger.RemoveListener("OnRankingButton", OnRankingButton);
		Messenger.RemoveListener("OnFacebookAccountLogin", OnFacebookAccountLogin);
		Messenger.RemoveListener("OnSettingsButton", OnSettingsButton);
		Messenger.RemoveListener("OnMainMenuOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
		Messenger<string>.RemoveListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger<UserCredentials>.RemoveListener("OnLoginResponse", OnLoginResponse);
	}

	/// <summary>
	/// ShowUsername and InitCoins both run here because the labels are first located only in this
	/// call.
	/// </summary>
	public override void OnPreAppear() {
		ShowUsername();
		InitCoins();
	}

	public void InitCoins() {
		// The label is found by fixed child paths. If the panel's hierarchy is renamed, FindChild
		// returns null and the next call throws.
		Transform container = viewObject.transform.FindChild("BackgroundPanel/GolddollarContainer");
		goldLabel = container.FindChild("GoldButtonContainer/GoldLabelContainer/GoldLabel").GetComponent<UILabel>();
		// The localized format inserts UserManager's goldmarks as its integer argument.
		goldLabel.text = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
	}

	/// <summary>
	/// Sound stays as the user last set it, across starts.
	/// </summary>
	public void InitSoundButton() {
		if (SoundManager.Instance.isSoundOn) {
			SoundManager.Instance.SetSoundOn();
		} else {
			SoundManager.Instance.SetSoundOff();
		}
	}

	private void ShowUsername() {
		viewObject.transform.FindChild("Username").GetComponent<UILabel>().text = UserManager.Instance.userCredentials.username;
	}

	private void OnLoginResponse(UserCredentials credentials) {
		ShowUsername();
	}

	private void OnGoldDollarsChanged(string goldDollars) {
		// goldLabel stays null until InitCoins has run once, so a change before the menu first
		// appears is skipped. The string argument is ignored and goldmarks is read instead.
		if (goldLabel != null) {
			goldLabel.text = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
		}
	}

	private void OnStartButton() {
		ApplicationController.Instance.PushView(GameListViewController.Instance);
	}

	private void OnInfoButton() {
		ApplicationController.Instance.PushView(CreditsViewController.Instance);
	}

	private void OnRankingButton() {
		ApplicationController.Instance.PushView(RankingViewController.Instance);
	}

	private void OnSettingsButton() {
		ApplicationController.Instance.PushView(SettingsViewController.Instance);
	}

	private void OnOpenstoreFromStatusBar() {
		ApplicationController.Instance.PushView(ShopViewController.Instance);
	}

	/// <summary>
	/// A Facebook session signs the account in with its token.
	/// </summary>
	private void OnFacebookAccountLogin() {
		// Without a Facebook session nothing happens. Otherwise the token is added to the existing
		// credentials before the login starts.
		if (FB.IsLoggedIn) {
			UserManager.Instance.userCredentials.facebookAccessToken = FB.AccessToken;
			UserManager.Instance.Login();
		}
	}
}
