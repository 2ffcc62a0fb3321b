using UnityEngine;

/// <summary>
/// A button of an invitation row: hands the row's game id (its "GameNum" label) to its callback.
/// </summary>
public class ClickButtonInviteString : ClickButtonString {

	protected override void Click() {
		Transform t = transform;
		while (t != null && t.FindChild("GameNum") == null) {
			t = t.parent;
		}
		if (callback != null && t != null) {
			callback(t.FindChild("GameNum").GetComponent<UILabel>().text);
		}
	}
}
