using UnityEngine;

/// <summary>
/// A button that hands the text of its label to a callback when clicked.
/// </summary>
public class ClickButtonString : ClickButton {

	public System.Action<string> callback;
	public UILabel label;

	protected override void Click() {
		if (callback != null) {
			callback(label != null ? label.text : null);
		}
	}
}
