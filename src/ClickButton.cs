using UnityEngine;

/// <summary>
/// A button that broadcasts its message when clicked. A button in one of InfoDialogViewController's
/// dialogs closes that dialog afterwards, unless the click already put another dialog in its place.
/// </summary>
public class ClickButton : MonoBehaviour {

	public string message;

	protected virtual void OnClick() {
		GameObject dialog = OwnDialog();
		Click();
		InfoDialogViewController dialogs = InfoDialogViewController.Instance;
		if (dialog != null && (dialog == dialogs.currentDialog || dialog == dialogs.usernameInputDialog || dialog == dialogs.passwordInputDialog)) {
			NGUITools.Destroy(dialog);
		}
	}

	protected virtual void Click() {
		if (!string.IsNullOrEmpty(message)) {
			Messenger.Broadcast(message, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	private GameObject OwnDialog() {
		InfoDialogViewController dialogs = InfoDialogViewController.Instance;
		if (dialogs == null) {
			return null;
		}
		for (Transform t = transform; t != null; t = t.parent) {
			GameObject go = t.gameObject;
			if (go == dialogs.currentDialog || go == dialogs.usernameInputDialog || go == dialogs.passwordInputDialog) {
				return go;
			}
		}
		return null;
	}
}
