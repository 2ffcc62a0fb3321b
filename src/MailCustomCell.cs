/*
 * A mail list cell that, on Awake, finds its labels, sprites and two buttons by path and takes the
 * communication manager and game state from the object tagged MapViewController. Each button is
 * tied to its own Messenger event name made unique with the instance ID, and both listeners exist
 * only while the cell is enabled. The message button queues deletion of messageID and broadcasts
 * OnRemoveCell. The background button queues a mark-as-read action and opens the compose view in
 * read mode. That mode's flag depends on whether the view shown before the push was the outbox.
 */
using UnityEngine;
using System;
using System.Collections;

public class MailCustomCell : MonoBehaviour
{
	
	//Normal Cell
	public CommunicationManager communicationManager = null;
	public GameState gameState = null;	
	
	public long messageID;
	public string title;
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UILabel dateLabel = null;
	public UISprite playerImageView = null;
	public UISprite backgroundImageView = null;
	public UIButton sendMessageButton = null;
	public UIButton backgroundButton = null;
	
	public Message message;
	public PlayerProfile profile;	
	/// <summary>
	/// Stays -1 until Awake replaces it with the instance ID.
	/// </summary>
	public int id = -1;
	
	void Awake()
	{
		titleLabel = transform.FindChild("Titel").GetComponent<UILabel>();
		descriptionLabel = transform.FindChild("Discription").GetComponent<UILabel>();
		dateLabel = transform.FindChild("Date").GetComponent<UILabel>();
		sendMessageButton = transform.FindChild("ButtonMessageContainer/Background").GetComponent<UIButton>();	
		backgroundButton = transform.FindChild("DiplomacyCell").GetComponent<UIButton>();		
		playerImageView = transform.FindChild("IconContainer/ColorIcon").GetComponent<UISprite>();
		backgroundImageView = transform.FindChild("DiplomacyOwnCell").GetComponent<UISprite>();
		
		id = this.GetInstanceID();
		
		sendMessageButton.GetComponent<ClickButton>().message = "OnSendMessagePressed" + id.ToString();
		// Uses a separate event prefix, so a background press and a message-button press never
		// reach the same handler.
		backgroundButton.gameObject.GetComponent<ClickButton>().message = "BackgroundButtonPressed" + id.ToString();
		
		GameObject obj = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController m = obj.GetComponent<MapViewController>();

		communicationManager = m.communicationManager;
		gameState = m.gameState;
		
		communicationManager.SetAutoUpdateState(true);		
		
	}
	
	void OnEnable()
	{
		Messenger.AddListener("OnSendMessagePressed" + id.ToString(), OnSendMessagePressed);
		Messenger.AddListener("BackgroundButtonPressed" + id.ToString(), BackgroundButtonPressed);
	}
	void OnDisable()
	{
		Messenger.RemoveListener("OnSendMessagePressed" + id.ToString(), OnSendMessagePressed);
		Messenger.RemoveListener("BackgroundButtonPressed" + id.ToString(), BackgroundButtonPressed);
	}
	
	void OnSendMessagePressed () 
	{
		// Despite its name, this handler queues deletion of messageID rather than opening a
		// compose view.
		DeleteMessageAction deleteAction = DeleteMessageAction.ActionWithMessage (messageID);	
		
		ArrayList deleteStates = new ArrayList();
		// The states and versions lists are filled in parallel with one entry each, and the
		// version is the current diplomacyState hash code widened to Int64.
		deleteStates.Add(GameStateType.STATE_TYPE_DIPLOMACY);
	
		ArrayList deleteVersions = new ArrayList();
		deleteVersions.Add((Int64)gameState.diplomacyState.GetHashCode());		
		
		// The localized text is passed together with the action as its failure message.
		communicationManager.AddUserAction(deleteAction, Localization.Instance.Get("Could not delete message."), deleteStates, deleteVersions);
		
		// OnRemoveCell is broadcast with messageID right after AddUserAction returns, not after
		// any reply.
		Messenger<Int64>.Broadcast("OnRemoveCell", messageID);
			
	}	
	
	void BackgroundButtonPressed () 
	{
		// The read action is queued before the view opens, using the same state and version
		// pairing as deletion.
		ReadMessageAction action = ReadMessageAction.ActionWithMessage(messageID);
		
		ArrayList states = new ArrayList();
		states.Add(GameStateType.STATE_TYPE_DIPLOMACY);
	
		ArrayList versions = new ArrayList();
		versions.Add((Int64)gameState.diplomacyState.GetHashCode());
		
		communicationManager.AddUserAction(action, Localization.Instance.Get("Could not mark message as read."), states, versions);

		
		ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>().SettingOnInit(this.profile, gameState.playerState._players[gameState.gameMetaInfo.nationID], this.communicationManager, gameState);
	
		// This is read before PushView so that it names the view the cell was shown from, not the
		// compose view.
		int instanceID = ApplicationController.Instance.currentViewController.instanceID;
		ApplicationController.Instance.PushView(ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>());
		
		// For outbox messages
		if(instanceID == ApplicationController.Instance.outboxMenu.GetComponent<OutboxViewController>().instanceID){
			ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>().InitReadMessage(message, false, messageID);
		} else  {
			ApplicationController.Instance.composeMessageMenu.GetComponent<ComposeMessageViewController>().InitReadMessage(message, true, messageID);
	}

		}
	
}
