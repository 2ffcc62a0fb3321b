/*
 * Builds and removes the game's NGUI pop-up dialogs from prefabs loaded out of Resources, placing
 * them under a UI root found by tag. Awake loads the templates once. Each Show method then
 * destroys whatever is in currentDialog, instantiates its template as a child of that root, writes
 * text into named child labels, and sets the broadcast message or callback on named child buttons.
 * Most dialogs share the single currentDialog slot, so showing one removes the one before it; the
 * start-game, username, password-input and game-over dialogs are kept in their own fields. Update
 * runs an optional countdown that hides currentDialog after destroyTime seconds, and a destroyTime
 * of -1 turns it off.
 */
using UnityEngine;

public class InfoDialogViewController : MonoBehaviour {
	/// <summary>
	/// Scene object tagged "UIParent" that every instantiated dialog is attached to as a child; the
	/// prefab fields below are templates, not live objects.
	/// </summary>
	private GameObject uiParent;
	private GameObject infoViewPrefab;
	private GameObject infoViewButtonPrefab;
	private GameObject infoViewTextButtonPrefab;
	private GameObject activityViewPrefab;
	private GameObject tutorialWelcomeDialog;
	private GameObject skipTutorialDialog;
	private GameObject moveArmyDialog;
	private GameObject selectNumUnitsDialog;
	private GameObject armyRouteDialog;
	private GameObject produceDialog;
	private GameObject opponentTutorial;
	private GameObject startWinningDialog;
	private GameObject rankingTutorialDialog;
	private GameObject startProductionDialog;
	private GameObject gameListTutorialDialog;
	private GameObject rankingInfo;
	private GameObject settingsInfo;
	private GameObject shopInfo;
	private GameObject gameListInfo;
	private GameObject diplomacyInfo;
	private GameObject provinceInfo;
	private GameObject createPrivateGame;
	private GameObject provinceListInfo;
	private GameObject provinceFortressInfo;
	private GameObject provinceFactoryInfo;
	private GameObject provinceTankInfo;
	private GameObject provinceInfantryInfo;
	private GameObject privateGamePasswordInfo;
	private GameObject inputPasswordDialog;
	private GameObject inputUserName;
	/// <summary>
	/// The one shared slot for the visible dialog: each Show method that uses it destroys its old
	/// content first, and IsDisplayed, Update and HideInfoWindow act only on it.
	/// </summary>
	public GameObject currentDialog;
	/// <summary>
	/// Holds the start-game dialog outside currentDialog, so IsDisplayed, the auto-hide timer and
	/// HideInfoWindow do not see it.
	/// </summary>
	public GameObject gameStartDialog;
	private GameObject gameStartDialogPrefab;
	public GameObject passwordInputDialog;
	public GameObject usernameInputDialog;
	/// <summary>
	/// Not loaded in Awake, so ShowGameOverDialog depends on this public field being assigned some
	/// other way before it is called.
	/// </summary>
	public GameObject gameOverPrefab;
	private GameObject gameOverDialog;
	/// <summary>
	/// Seconds counted by Update since the current timed dialog was shown; every Show method resets
	/// it to 0.
	/// </summary>
	private float currentTime;
	/// <summary>
	/// Auto-hide delay in seconds for currentDialog; -1 means no auto-hide. Only the timed
	/// ShowInfoWindow overload sets it to zero or more.
	/// </summary>
	private float destroyTime;

	/// <summary>
	/// Set in Awake to the component that woke last, so callers reach the controller through this
	/// static field.
	/// </summary>
	public static InfoDialogViewController Instance = null;
	void Awake() {
		// Assigned before any check below, so Instance is set even when the UI root or a prefab is
		// missing and loading stops early.
		Instance = this;
		this.uiParent = GameObject.FindGameObjectWithTag("UIParent");
		
		// Without the UI root no dialog can be attached, so loading is skipped and every prefab
		// field stays null.
		if (this.uiParent == null) {
			return;
		}
		
		// Resources.Load returns null for a path that does not exist, and the cast lets that null
		// through; this load is not checked.
		gameStartDialogPrefab =(GameObject)Resources.Load("Prefabs/Menu/ShowStartGameDialog");
		
		this.inputUserName = (GameObject)Resources.Load("Prefabs/Menu/ShowUsernameInput");
		// This check and the next three stop Awake at the first missing prefab, which leaves every
		// template loaded after it null. For example, a missing ShowPasswordInput also leaves the
		// info screens and all tutorial dialogs unloaded.
		if (this.inputUserName == null) {
			return;
		}
		
		this.inputPasswordDialog = (GameObject)Resources.Load("Prefabs/Menu/ShowPasswordInput");
		if (this.inputPasswordDialog == null) {
			return;
		}
		
		this.privateGamePasswordInfo = (GameObject)Resources.Load("Prefabs/Menu/ShowPasswordButton");
		if (this.privateGamePasswordInfo == null) {
			return;
		}

		// The plain info screen prefab; both the untimed and the timed single-text ShowInfoWindow
		// overloads instantiate it.
		this.infoViewPrefab = (GameObject)Resources.Load("Prefabs/Menu/InfoScreen");
		if (this.infoViewPrefab == null) {
			return;
		}
		
		// From here on the loads are not checked, so a missing prefab only leaves its own field
		// null and fails later, when its Show method instantiates it.
		this.infoViewButtonPrefab = (GameObject)Resources.Load("Prefabs/Menu/InfoScreenButton");
		
		this.infoViewTextButtonPrefab = (GameObject)Resources.Load("Prefabs/Menu/InfoScreenTextButton");
		
		this.tutorialWelcomeDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/WelcomeCommander");
		
		this.skipTutorialDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/SkipTutorialCommander");
		
		this.moveArmyDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/MoveArmyTutorial");
		
		this.selectNumUnitsDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/SelectNumUnitsTutorial");
		
		this.armyRouteDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/ArmyRouteCommander");
		
		this.produceDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/ProduceTutorial");
		
		this.opponentTutorial = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/OpponentTutorialCommander");
		
		this.startWinningDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/StartWinningCommander");
		
		this.rankingTutorialDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/RankingTutorialCommander");
		
		this.startProductionDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/StartProductionTutorial");
		
		this.gameListTutorialDialog = (GameObject)Resources.Load("Prefabs/Menu/Tutorial/GameListTutorial");
		
		this.rankingInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/RankingInfo");
		
		this.settingsInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/SettingsInfo");
		
		this.shopInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ShopInfo");
		
		this.gameListInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/GameListInfo");
		
		this.createPrivateGame = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/CreatePrivateGame");
		
		this.diplomacyInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/DiplomacyInfo");

		// The full-screen activity view used by ShowActivityView, which has up to four buttons.
		this.activityViewPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ActivityFullscreen");
		
		this.provinceInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceInfo");
		
		this.provinceFortressInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceFortressInfo");
		
		this.provinceFactoryInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceFactoryInfo");
		
		this.provinceTankInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceTankInfo");
		
		this.provinceInfantryInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceInfantryInfo");
		
		this.provinceListInfo = (GameObject)Resources.Load("Prefabs/Menu/GameInfoDialogs/ProvinceListInfo");
	}

	/// <summary>
	/// Relies on Unity's overloaded equality, under which a destroyed object compares equal to
	/// null, so this turns false once the destroyed dialog is actually gone. It does not count the
	/// start-game, input or game-over dialogs.
	/// </summary>
	public bool IsDisplayed() {
		return currentDialog != null;
	}
	
	/// <summary>
	/// Drives the auto-hide countdown. The timer only advances while currentDialog exists.
	/// </summary>
	void Update() {
		if (this.currentDialog != null) {
			// Traced for ShowInfoWindow(text, 2f): destroyTime is 2, and currentTime grows by each
			// frame's deltaTime until it reaches 2 (about 120 frames at 60 fps). The else branch
			// then fires. With destroyTime -1 neither branch runs, because 0 < -1 is false and -1
			// >= 0 is false.
			if (this.currentTime < this.destroyTime) {
				this.currentTime += Time.deltaTime;
			} else if (this.destroyTime >= 0) {
				// Disarms the timer before hiding, so later frames do nothing until another timed
				// dialog sets destroyTime again.
				this.destroyTime = -1;
				this.currentTime = 0f;
				this.HideInfoWindow();
			}
		}
		
	}

	/// <summary>
	/// Uses its own gameOverDialog slot rather than currentDialog, so it neither replaces nor is
	/// replaced by the other dialogs. Calling it again destroys the previous game-over instance
	/// first, then returns the GameOverDialog component of the new one for the caller to fill in.
	/// </summary>
	public GameOverDialog ShowGameOverDialog() {
		if (this.gameOverDialog != null) {
			NGUITools.Destroy(this.gameOverDialog);
		}
		
		this.gameOverDialog = NGUITools.AddChild(this.uiParent, this.gameOverPrefab);
		return this.gameOverDialog.GetComponent<GameOverDialog>();
	}
	
	/// <summary>
	/// Destroys only the game-over instance and leaves currentDialog and the timer untouched.
	/// </summary>
	public void HideGameOverDialog() {
		NGUITools.Destroy(this.gameOverDialog);
	}
	
	/// <summary>
	/// Destroys currentDialog, but keeps the new dialog in gameStartDialog, which every later Show
	/// call leaves alone. The two message strings are assigned to the ClickButton components on the
	/// Cancel and OK backgrounds with no empty check, so an empty string replaces the prefab's own
	/// message.
	/// </summary>
	public InfoStartGameDialogView ShowStartGameDialog(string messageOK, string messageCancel) {
		// Every Show method starts by disarming the auto-hide timer, so a pending countdown from
		// an earlier timed dialog cannot close this one.
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		this.gameStartDialog = NGUITools.AddChild(this.uiParent, this.gameStartDialogPrefab);
		
		Transform t = null;
		
		// FindChild results are used without a null check here, so the prefab must contain these
		// exact child paths.
		t = this.gameStartDialog.transform.FindChild("ButtonCancel/Background");
		t.GetComponent<ClickButton>().message = messageCancel;
		
		t = this.gameStartDialog.transform.FindChild("ButtonOK/Background");
		t.GetComponent<ClickButton>().message = messageOK;
		
		return this.gameStartDialog.GetComponent<InfoStartGameDialogView>();
	}
	
	
	/// <summary>
	/// Both callbacks are given to ClickButtonStringUser components; the "ButtonMail" button
	/// receives cancelCallback. The OK button also gets the dialog's "Password" UILabel, so that
	/// component can read the entered text when it invokes okCallback with a string.
	/// </summary>
	public void ShowUsernameInputDialog( System.Action<string> cancelCallback, System.Action<string> okCallback) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		// Kept in usernameInputDialog rather than currentDialog, so HideInfoWindow and the timer
		// do not affect it, and a later Show call does not remove it.
		this.usernameInputDialog = NGUITools.AddChild(this.uiParent, this.inputUserName);
		
		Transform t = null;
		
		t = this.usernameInputDialog.transform.FindChild("ButtonMail/Background");
		t.GetComponent<ClickButtonStringUser>().callback = cancelCallback;
		
		t = this.usernameInputDialog.transform.FindChild("ButtonOK/Background");
		t.GetComponent<ClickButtonStringUser>().callback = okCallback;
		t.GetComponent<ClickButtonStringUser>().label = this.usernameInputDialog.transform.FindChild("Password").GetComponent<UILabel>();
	}
	
	/// <summary>
	/// Same wiring as the username dialog, but with ClickButtonStringPass components and the
	/// password-input prefab; the result is stored in passwordInputDialog, outside currentDialog.
	/// </summary>
	public void ShowPasswordInputDialog( System.Action<string> cancelCallback, System.Action<string> okCallback) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.passwordInputDialog = NGUITools.AddChild(this.uiParent, this.inputPasswordDialog);
		
		Transform t = null;
		
		t = this.passwordInputDialog.transform.FindChild("ButtonMail/Background");
		t.GetComponent<ClickButtonStringPass>().callback = cancelCallback;
		
		t = this.passwordInputDialog.transform.FindChild("ButtonOK/Background");
		t.GetComponent<ClickButtonStringPass>().callback = okCallback;
		t.GetComponent<ClickButtonStringPass>().label = this.passwordInputDialog.transform.FindChild("Password").GetComponent<UILabel>();
	}


	/// <summary>
	/// Shows the given password in the "Password" label and connects three ClickButtonString
	/// callbacks for mail, Facebook and OK. Unlike the input dialogs it lives in currentDialog, so
	/// it replaces the current dialog and can be hidden with HideInfoWindow.
	/// </summary>
	public void ShowInfoPasswordDialog(string pass, System.Action<string> mailCallback,
	                                   System.Action<string> facebookCallback, System.Action<string> okCallback) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.privateGamePasswordInfo);
		
		currentDialog.transform.FindChild("Password").GetComponent<UILabel>().text = pass;

		Transform t = null;
		
		t = this.currentDialog.transform.FindChild("ButtonMail/Background");
		t.GetComponent<ClickButtonString>().callback = mailCallback;
		
		t = this.currentDialog.transform.FindChild("ButtonFacebook/Background");
		t.GetComponent<ClickButtonString>().callback = facebookCallback;
		
		t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		t.GetComponent<ClickButtonString>().callback = okCallback;
	}
	
	/// <summary>
	/// Shows plain text with no buttons and no timer; it stays until another Show call or
	/// HideInfoWindow removes it.
	/// </summary>
	public void ShowInfoWindow(string text) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.infoViewPrefab);
		
		Transform textChild = this.currentDialog.transform.FindChild("InfoText");
		UILabel textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = text;
	}
	
	/// <summary>
	/// Same as the untimed overload, but arms the Update countdown so the dialog hides itself after
	/// time seconds.
	/// </summary>
	public void ShowInfoWindow(string text, float time) {
		
		// Clamps negative delays to 0, which hides the dialog on the next Update instead of
		// disabling the timer. For example, time -5 becomes 0, and 0 >= 0 triggers the hide on the
		// first frame.
		if (time < 0) {
			time = 0;
		}
		
		this.destroyTime = time;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.infoViewPrefab);
		
		Transform textChild = this.currentDialog.transform.FindChild("InfoText");
		UILabel textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = text;
	}
	
	/// <summary>
	/// Text dialog with optional OK and Cancel buttons that broadcast messages. onNoBroadcast
	/// defaults to "", so unless a message is passed the Cancel button keeps the one set in the
	/// prefab.
	/// </summary>
	public void ShowInfoWindow(string text, bool okButton, bool noButton, string onOkBroadcast, string onNoBroadcast="") {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.infoViewButtonPrefab);
		
		Transform textChild = this.currentDialog.transform.FindChild("InfoText");
		UILabel textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = text;
			
		Transform t = null;
		t = this.currentDialog.transform.FindChild("ButtonOK");
		
		// A disabled button is hidden by deactivating its GameObject. An enabled button whose
		// broadcast string is null or empty keeps the message already stored on its OKInfoButton
		// component.
		if (!okButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onOkBroadcast)) {
			t.GetComponent<OKInfoButton>().message = onOkBroadcast;
		}
		
		// The child lookup is case-sensitive, so the prefab's child must be named exactly
		// "ButtonCANCEL".
		t = this.currentDialog.transform.FindChild("ButtonCANCEL");		
		
		if (!noButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onNoBroadcast)) {
			t.GetComponent<CANCELInfoButton>().message = onNoBroadcast;
		}
	}

	/// <summary>
	/// Full-screen activity view with four optional ClickButton buttons (OK, Cancel, Retry,
	/// Support). Each one follows the same rule: a false flag deactivates its Background child, and
	/// a non-empty string replaces its message.
	/// </summary>
	public void ShowActivityView(string text, bool okButton, bool cancelButton,
	                             bool retryButton, bool supportButton, string onOkBroadcast,
	                             string onCancelBroadcast, string onRetryBroadcast,
	                             string onSupportBroadcast) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.activityViewPrefab);
		
		Transform textChild = this.currentDialog.transform.FindChild("InfoText");
		UILabel textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = text;
	
		Transform t = null;
		// Only the Background child inside each container is toggled or rewired; the container
		// object itself stays active.
		t = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");

		if (!okButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onOkBroadcast)) {
			t.GetComponent<ClickButton>().message = onOkBroadcast;
		}
		
		t = this.currentDialog.transform.FindChild("ButtonCancelContainer/Background");		

		if (!cancelButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onCancelBroadcast)) {
			t.GetComponent<ClickButton>().message = onCancelBroadcast;
		}

		t = this.currentDialog.transform.FindChild("ButtonRetryContainer/Background");		
		
		if (!retryButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onRetryBroadcast)) {
			t.GetComponent<ClickButton>().message = onRetryBroadcast;
		}
		
		t = this.currentDialog.transform.FindChild("SupportContainer/Background");		
		
		if (!supportButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onSupportBroadcast)) {
			t.GetComponent<ClickButton>().message = onSupportBroadcast;
		}
	}

	
	/// <summary>
	/// Two-button dialog whose button captions come from the caller. The captions are written
	/// before the visibility checks, so they are set even for a button that is then hidden.
	/// </summary>
	public void ShowInfoWindow(string text, string textLeftButton, string textRightButton, bool leftButton, bool rightButton, string onLeftButton, string onRightButton) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.infoViewTextButtonPrefab);
		
		Transform textChild = this.currentDialog.transform.FindChild("InfoText");
		UILabel textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = text;
		
		textChild = this.currentDialog.transform.FindChild("ButtonLeft/TextLeft");
		textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = textLeftButton;
		
		textChild = this.currentDialog.transform.FindChild("ButtonRight/TextRight");
		textLabel = textChild.GetComponent<UILabel>();
		textLabel.text = textRightButton;
		
		Transform t = null;
		// Hiding deactivates only ButtonLeft/Background; the sibling TextLeft label set above is
		// not deactivated by this code.
		t = this.currentDialog.transform.FindChild("ButtonLeft/Background");
		
		if (!leftButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onLeftButton)) {
			t.GetComponent<LeftInfoButton>().message = onLeftButton;
		}
		
		// Mirrors the left button, using RightInfoButton on ButtonRight/Background.
		t = this.currentDialog.transform.FindChild("ButtonRight/Background");		
		
		if (!rightButton) {
			NGUITools.SetActive(t.gameObject, false);
		} else if (!string.IsNullOrEmpty(onRightButton)) {
			t.GetComponent<RightInfoButton>().message = onRightButton;
		}
	}
	
	/// <summary>
	/// This method and the tutorial dialogs that follow share one pattern. They instantiate a fixed
	/// prefab and, only if both the button child exists and the message is non-empty, set its
	/// ClickButton message; otherwise the prefab's own message stays.
	/// </summary>
	public void ShowCommandorDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		// Uses the tutorialWelcomeDialog prefab even though the method has a different name.
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.tutorialWelcomeDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Wires two buttons independently, so either can be missing in the prefab or left with its
	/// default message without affecting the other.
	/// </summary>
	public void ShowSkipTutorialCommander(string messageOK, string messageSkip) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.skipTutorialDialog);
		
		Transform tOK = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");
		Transform tSkip = this.currentDialog.transform.FindChild("ButtonSkipContainer/Background");
		
		if (tOK != null && !string.IsNullOrEmpty(messageOK)) {
			tOK.GetComponent<ClickButton>().message = messageOK;
		}

		if (tSkip != null && !string.IsNullOrEmpty(messageSkip)) {
			tSkip.GetComponent<ClickButton>().message = messageSkip;
		}
	}
	
	public void ShowMoveArmyDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.moveArmyDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Its OK button sits at "ButtonOK/Background" rather than inside a "ButtonOKContainer" like
	/// the welcome and move-army dialogs; the path has to match each prefab.
	/// </summary>
	public void ShowSelectNumUnitsDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.selectNumUnitsDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}

	public void ShowArmyRouteDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.armyRouteDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Reuses the produceDialog prefab from ShowProduceDialog and additionally overwrites the
	/// "InfoTitel" label with the localized text for the given key.
	/// </summary>
	public void ShowProduceProductionDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.produceDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		// This lookup has no null check, unlike the button lookup around it, so the prefab must
		// contain an "InfoTitel" child with a UILabel.
		currentDialog.transform.FindChild("InfoTitel").GetComponent<UILabel>().text = Localization.Instance.Get("Start a province production");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Same prefab as ShowProduceProductionDialog, but the title from the prefab is left as it is.
	/// </summary>
	public void ShowProduceDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.produceDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}

	public void ShowOpponentTutorialCommander(string messageOK) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.opponentTutorial);
		
		Transform tOK = this.currentDialog.transform.FindChild("ButtonOK/Background");
				
		if (tOK != null && !string.IsNullOrEmpty(messageOK)) {
			tOK.GetComponent<ClickButton>().message = messageOK;
		}
	}

	public void ShowStartWinningDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.startWinningDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowRankingTutorialDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.rankingTutorialDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowStartProductionDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.startProductionDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Its button path uses "ButtonOKContainer", like the welcome dialog, rather than "ButtonOK".
	/// </summary>
	public void ShowGameListTutorialCommander(string messageOK) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.gameListTutorialDialog);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOKContainer/Background");
		if (t != null && !string.IsNullOrEmpty(messageOK)) {
			t.GetComponent<ClickButton>().message = messageOK;
		}
	}

	/// <summary>
	/// Province-list info dialog with the same single-button pattern, at "ButtonOK/Background".
	/// </summary>
	public void ShowProvinceListInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceListInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}

	public void ShowRankingInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.rankingInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonOK/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// The settings, shop, game-list, diplomacy and province info dialogs find their single button
	/// at "ButtonContainer/Background" instead of an OK path.
	/// </summary>
	public void ShowSettingsInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.settingsInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowShopInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.shopInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowGameListInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.gameListInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Wires up to three ClickButton backgrounds under one shared container (accept, Facebook,
	/// mail); each is set only when found and given a non-empty message. It then writes the
	/// password into a nested label.
	/// </summary>
	public void ShowCreatePrivateGameDialog(string messageOK, string messageFacebook, string messageMail, string password) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.createPrivateGame);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonAccept/ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(messageOK)) {
			t.GetComponent<ClickButton>().message = messageOK;
		}
		
		t = this.currentDialog.transform.FindChild("ButtonAccept/ButtonContainer/BackgroundFace");
		if (t != null && !string.IsNullOrEmpty(messageFacebook)) {
			t.GetComponent<ClickButton>().message = messageFacebook;
		}
		
		t = this.currentDialog.transform.FindChild("ButtonAccept/ButtonContainer/BackgroundMail");
		if (t != null && !string.IsNullOrEmpty(messageMail)) {
			t.GetComponent<ClickButton>().message = messageMail;
		}
			
		// Looked up without a null check, so the prefab must contain this full nested path with a
		// UILabel.
		UILabel label = this.currentDialog.transform.FindChild("Window/WindowContainer/PasswordValue")
														     .GetComponent<UILabel>();
		label.text = password;
	}
	
	public void ShowDiplomacyInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.diplomacyInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}

	
	public void ShowProvinceInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// The fortress, factory, tank and infantry info dialogs differ only in the prefab they
	/// instantiate.
	/// </summary>
	public void ShowProvinceFortressInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceFortressInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowProvinceFactoryInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceFactoryInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowProvinceTankInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceTankInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	public void ShowProvinceInfantryInfoDialog(string message) {
		this.destroyTime = -1;
		this.currentTime = 0f;
		
		if (this.currentDialog != null) {
			NGUITools.Destroy(this.currentDialog);
		}
		
		this.currentDialog = NGUITools.AddChild(this.uiParent, this.provinceInfantryInfo);
		
		Transform t = this.currentDialog.transform.FindChild("ButtonContainer/Background");
		if (t != null && !string.IsNullOrEmpty(message)) {
			t.GetComponent<ClickButton>().message = message;
		}
	}
	
	/// <summary>
	/// Removes only the dialog in currentDialog; the start-game, input and game-over dialogs are
	/// not touched. It does not reset destroyTime, because every Show method and the Update timer
	/// set that themselves.
	/// </summary>
	public void HideInfoWindow() {
		if (this.currentDialog == null) {
			return;
		}
		
		NGUITools.Destroy(this.currentDialog);
	}
}
