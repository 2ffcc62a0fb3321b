/*
 * A list cell for the diplomacy screen that, on Awake, finds its child label, sprite and button
 * components by path and takes the communication manager and game state from the object tagged
 * MapViewController. The message button is tied to a Messenger event name made unique with the
 * cell's instance ID, and that listener exists only while the cell is enabled. A press opens the
 * compose message view set up with this cell's profile.
 */
using UnityEngine;

public class DiplomacyCustomCell : MonoBehaviour
{
	public CommunicationManager communicationManager = null;
	public GameState gameState = null;
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UISprite playerImageView = null;
	public UISprite backgroundImageView = null;
	public UIButton sendMessageButton = null;
	public PlayerProfile profile;
	public int id;
	
	System.Timers.Timer mailButtonTimer;
	System.DateTime mailButtonTimerStart;

	void Awake()
	{
		titleLabel = transform.FindChild("Titel").GetComponent<UILabel>();
		descriptionLabel = transform.FindChild("Discription").GetComponent<UILabel>();
		sendMessageButton = transform.FindChild("ButtonMessageContainer/Background").GetComponent<UIButton>();
		playerImageView = transform.FindChild("IconContainer/ColorIcon").GetComponent<UISprite>();
		backgroundImageView = transform.FindChild("DiplomacyOwnCell").GetComponent<UISprite>();
		
		// The instance ID makes the event name unique for each cell, so when many cells are on
		// screen each handler reacts only to its own button.
		id = this.GetInstanceID();
		
		// This string must match the name registered in OnEnable and removed in OnDisable, because
		// all three are built from the same id.
		sendMessageButton.GetComponent<ClickButton>().message = "OnSendMessagePressed" + id.ToString();
		
		GameObject obj = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController m = obj.GetComponent<MapViewController>();

		communicationManager = m.communicationManager;
		gameState = m.gameState;
		
		communicationManager.SetAutoUpdateState(true);		
	}
	
	void OnEnable()
	{
		// Unity runs Awake before the first OnEnable, so id is already assigned when the listener
		// name is built.
		Messenger.AddListener("OnSendMessagePressed" + id.ToString(), OnSendMessagePressed);
	}
	void OnDisable()
	{
		Messenger.RemoveListener("OnSendMessagePressed" + id.ToString(), OnSendMessagePressed);
	}
	
	void OnSendMessagePressed () 
	{
		// The view is set up with this cell's profile and the player entry at
		// gameMetaInfo.nationID, then pushed, and only after that is write mode started.
		ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>().SettingOnInit(this.profile, gameState.playerState._players[gameState.gameMetaInfo.nationID], this.communicationManager, gameState);
		ApplicationController.Instance.PushView(ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>());
		ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>().InitWriteMessage("");
			
	}
	
}
