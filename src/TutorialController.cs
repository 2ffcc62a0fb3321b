/*
 * Unity component that displays tutorial topics through InfoDialogViewController and advances
 * through them as the player presses dialog buttons. Button presses arrive as Messenger events
 * whose names match the callback names handed to each dialog. presentContent holds the topic on
 * screen; OK either follows its nextTopic or clears it, and skipping marks every topic as shown.
 * Shown and started state lives in the assigned Tutorial object.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	public static TutorialController Instance;
	
	public Tutorial tutorial;
	
	public TutorialTopic presentContent;

	public bool withImage;

	// Use this for initialization
	void Awake()
	{
		// Last component to wake becomes the shared instance.
		Instance = this;

			}

	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
				
	}

	/// <summary>
	/// Subscriptions mirror those removed in OnDisable, so a disabled controller receives no button
	/// events.
	/// </summary>
	void OnEnable()
	{
		Messenger.AddListener("OkTutorialButtonPressed",  OkTutorialButtonPressed); 
		Messenger.AddListener("SkipButtonPressed",  SkipButtonPressed);
		Messenger.AddListener("SkipTutorial",  SkipTutorial);
		Messenger.AddListener("CloseSkipDialog",  CloseSkipDialog);
	}

	void OnDisable()
	{
		Messenger.RemoveListener("OkTutorialButtonPressed",  OkTutorialButtonPressed); 
		Messenger.RemoveListener("SkipButtonPressed",  SkipButtonPressed); 
		Messenger.RemoveListener("SkipTutorial",  SkipTutorial);
		Messenger.RemoveListener("CloseSkipDialog",  CloseSkipDialog);
	}

	/// <summary>
	/// Stores the topic, opens the dialog matching its key with "OkTutorialButtonPressed" as the
	/// callback event, then records it as shown and the tutorial as started before sending a
	/// tracking event. A key with no case opens no dialog but is still recorded. Always returns
	/// true.
	/// </summary>
	public bool PresentTopic(string topic)
	{
		presentContent = tutorial.Topic(topic);

		switch(topic)
		{
			case "newtutorialnotice":
				InfoDialogViewController.Instance.ShowSkipTutorialCommander("OkTutorialButtonPressed", "SkipButtonPressed");
				break;
			case "welcome":
				InfoDialogViewController.Instance.ShowCommandorDialog("OkTutorialButtonPressed");
				break;
			case "firstgame":
				InfoDialogViewController.Instance.ShowGameListTutorialCommander("OkTutorialButtonPressed");
				break;
			case "move_units1":
				InfoDialogViewController.Instance.ShowMoveArmyDialog("OkTutorialButtonPressed");
				break;
			case "move_units2":
				InfoDialogViewController.Instance.ShowSelectNumUnitsDialog("OkTutorialButtonPressed");
				break;
			case "move_unit_started":
				InfoDialogViewController.Instance.ShowArmyRouteDialog("OkTutorialButtonPressed");
				break;
			case "interface_selected_own":
				InfoDialogViewController.Instance.ShowStartProductionDialog("OkTutorialButtonPressed");
				break;
			case "interface_selected_own2":
				InfoDialogViewController.Instance.ShowProduceProductionDialog("OkTutorialButtonPressed");
				break;
			case "province_build":
				InfoDialogViewController.Instance.ShowProduceDialog("OkTutorialButtonPressed");
				break;
			case "closing":
				InfoDialogViewController.Instance.ShowStartWinningDialog("OkTutorialButtonPressed");
				break;
			case "interface_selected_opponent":
				InfoDialogViewController.Instance.ShowOpponentTutorialCommander("OkTutorialButtonPressed");
				break;
			case "ranking":
				InfoDialogViewController.Instance.ShowRankingTutorialDialog("OkTutorialButtonPressed");
				break;
		}

		tutorial.SetHaveShownTopic(topic);
		tutorial.SetHasBeenStarted();

		WebServerConnector.Instance.TrackEventWithTitle("tutorialstate", presentContent.key, UserManager.Instance.userCredentials);
				
		return true;
	}

	
//## BUTTON CALLBACKS ##
	private void OkTutorialButtonPressed()
	{
		// Follows the chain only to a topic not yet shown; for example OK on
		// interface_selected_own opens interface_selected_own2 unless it was already recorded, in
		// which case the sequence ends.
		if (presentContent.nextTopic != null && !tutorial.HaveShownTopic(presentContent.nextTopic))
		{
			PresentTopic(presentContent.nextTopic);
		}
		else
		{
			presentContent = null;
		}
	}

	/// <summary>
	/// Records each registered topic through Tutorial, saving state once per topic, and sends no
	/// tracking event, unlike PresentTopic.
	/// </summary>
	public void SkipTutorial()
	{
		foreach (string key in tutorial.topics.Keys)
		{
			tutorial.SetHaveShownTopicWithoutTracking(key);
		}

		presentContent = null;
	}

	public void SkipButtonPressed()
	{
		SkipTutorial();
	}

	private void CloseSkipDialog()
	{
		//intentionally left emply
	}

	/// <summary>
	/// Reports false rather than failing when no Tutorial has been assigned.
	/// </summary>
	public bool HaveShownTopic(string topic)
	{
		if (tutorial == null)
			return false;

		return tutorial.HaveShownTopic(topic);
	}
	
	public void SetHaveShownTopic(string topic)
	{
		if (tutorial != null)
			tutorial.SetHaveShownTopic(topic);
	}

	public string WhenFinishedTopic(string topic)
	{	
		if (tutorial == null)
			return null;

		return tutorial.WhenFinishedTopic(topic);
	}

	public bool TutorialHasBeenStarted()
	{
		return tutorial.HasBeenStarted();
	}

	/// <summary>
	/// Finished means the "closing" topic has been recorded as shown.
	/// </summary>
	public bool TutorialHasBeenFinished()
	{
		return tutorial.HaveShownTopic("closing");
	}
}
