/*
 * Shows the user's name and sound state on the settings panel and handles its buttons through
 * Messenger messages, which are added in OnEnable and removed in OnDisable alongside the base
 * ViewController's appearance messages. A username change takes two steps: ChangeUsername keeps
 * the trimmed name in newUsername and sends it to WebServerConnector, then the completed broadcast
 * writes that kept name into UserManager's credentials and saves them, while a failure broadcast
 * only shows a message. ShowSettings reads UserManager and SoundManager again on each call, so it
 * runs before each appearance and after each change.
 */
using UnityEngine;

/// <summary>
/// The settings, on their panel (Prefabs/Menu/SettingsPanel): the user's name in "Username", the
/// sound's state in "SoundButton/Label". Its buttons' ClickButton messages: "OnUsernameButton"
/// (the username dialog), "OnSoundButton" (sound off and on), "OnSettingsInfoButton",
/// "OnMenuBackButton".
/// </summary>
public class SettingsViewController : ViewController {

	public static SettingsViewController Instance;

	/// <summary>
	/// Trimmed name of the latest request; only OnChangeUserProfileCompleted reads it, and a
	/// failure leaves it set.
	/// </summary>
	private string newUsername;

	void Awake() {
		// base.Awake sets viewObject, which ShowSettings searches, and instanceID, which
		// base.OnEnable builds its message names from.
		base.Awake();
		Instance = this;
	}

	void OnEnable() {
		base.OnEnable();
		Messenger.AddListener("OnUsernameButton", OnUsernameButton);
		Messenger.AddListener("OnSoundButton", OnSoundButton);
		Messenger.AddListener("OnSettingsInfoButton", OnInfoButton);
		Messenger.AddListener("OnMenuBackButton", OnBackButton);
		Messenger<UserCredentials>.AddListener("OnChangeUserProfileCompletedWithUserCredentials", OnChangeUserProfileCompleted);
		Messenger<UserCredentials, int>.AddListener("OnChangeUserProfileDidFailWithUserCredentials", OnChangeUserProfileDidFail);
	}

	void OnDisable() {
		base.OnDisable();
		// Each removal matches an addition in OnEnable with the same message name and handler.
		Messenger.RemoveListener("OnUsernameButton", OnUsernameButton);
		Messenger.RemoveListener("OnSoundButton", OnSoundButton);
		Messenger.RemoveListener("OnSettingsInfoButton", OnInfoButton);
		Messenger.RemoveListener("OnMenuBackButton", OnBackButton);
		Messenger<UserCredentials>.RemoveListener("OnChangeUserProfileCompletedWithUserCredentials", OnChangeUserProfileCompleted);
		Messenger<UserCredentials, int>.RemoveListener("OnChangeUserProfileDidFailWithUserCredentials", OnChangeUserProfileDidFail);
	}

	public override void OnPreAppear() {
		ShowSettings();
	}

	private void ShowSettings() {
		// Both child paths must exist under viewObject; FindChild returns null for a missing one,
		// and GetComponent on it then throws.
		viewObject.transform.FindChild("Username").GetComponent<UILabel>().text = UserManager.Instance.userCredentials.username;
		viewObject.transform.FindChild("SoundButton/Label").GetComponent<UILabel>().text = Localization.Instance.Get(SoundManager.Instance.isSoundOn ? "Sound on" : "Sound off");
	}

	private void OnUsernameButton() {
		InfoDialogViewController.Instance.ShowUsernameInputDialog(null, ChangeUsername);
	}

	private void ChangeUsername(string name) {
		// A null, empty or blank name sends nothing; for example " Ann " is sent as "Ann" and "
		// " is dropped.
		if (name == null || name.Trim().Length == 0) {
			return;
		}
		newUsername = name.Trim();
		WebServerConnector.Instance.ChangeUserProfileWithUserCredentials(UserManager.Instance.userCredentials, newUsername);
	}

	/// <summary>
	/// The reply carries no credentials: the name asked for is the one kept.
	/// </summary>
	private void OnChangeUserProfileCompleted(UserCredentials credentials) {
		// The credentials argument is not read; the stored name comes from newUsername.
		UserManager.Instance.userCredentials.username = newUsername;
		UserManager.Instance.userCredentials.Save();
		ShowSettings();
	}

	private void OnChangeUserProfileDidFail(UserCredentials credentials, int resultCode) {
		InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("The username could not be changed."), false, true, string.Empty, string.Empty);
	}

	private void OnSoundButton() {
		if (SoundManager.Instance.isSoundOn) {
			SoundManager.Instance.SetSoundOff();
		} else {
			SoundManager.Instance.SetSoundOn();
		}
		// Redraws so the label follows the state that was just toggled.
		ShowSettings();
	}

	private void OnInfoButton() {
		InfoDialogViewController.Instance.ShowSettingsInfoDialog(string.Empty);
	}

	private void OnBackButton() {
		ApplicationController.Instance.PopView();
	}
}
