/// <summary>
/// The players' ranking, on its panel (Prefabs/Menu/RankingPanel); its buttons' ClickButton
/// messages are "OnRankingInfoButton" and "OnMenuBackButton". The tutorial's ranking topic is
/// shown the first time it appears.
/// </summary>
public class RankingViewController : ViewController {

	public static RankingViewController Instance;

	void Awake() {
		base.Awake();
		Instance = this;
	}

	void OnEnable() {
		base.OnEnable();
		Messenger.AddListener("OnRankingInfoButton", OnInfoButton);
		Messenger.AddListener("OnMenuBackButton", OnBackButton);
	}

	void OnDisable() {
		base.OnDisable();
		Messenger.RemoveListener("OnRankingInfoButton", OnInfoButton);
		Messenger.RemoveListener("OnMenuBackButton", OnBackButton);
	}

	public override void OnAppear() {
		if (TutorialController.Instance.tutorial != null && !TutorialController.Instance.HaveShownTopic("ranking")) {
			TutorialController.Instance.PresentTopic("ranking");
		}
	}

	private void OnInfoButton() {
		InfoDialogViewController.Instance.ShowRankingInfoDialog(string.Empty);
	}

	private void OnBackButton() {
		ApplicationController.Instance.PopView();
	}
}
