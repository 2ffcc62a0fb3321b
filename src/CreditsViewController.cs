/// <summary>
/// The credits, on their panel (Prefabs/Menu/CreditsPanel); its back button's ClickButton message
/// is "OnMenuBackButton".
/// </summary>
public class CreditsViewController : ViewController {

	public static CreditsViewController Instance;

	void Awake() {
		base.Awake();
		Instance = this;
	}

	void OnEnable() {
		base.OnEnable();
		Messenger.AddListener("OnMenuBackButton", OnBackButton);
	}

	void OnDisable() {
		base.OnDisable();
		Messenger.RemoveListener("OnMenuBackButton", OnBackButton);
	}

	private void OnBackButton() {
		ApplicationController.Instance.PopView();
	}
}
