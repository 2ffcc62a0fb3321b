/*
 * Holds the state behind one compose panel. SettingOnInit stores the receiver, sender, connection
 * and game state. Then InitWriteMessage or InitReadMessage fills the inputs and picks which of the
 * send and reply buttons show. Each button broadcasts a name carrying this instance's ID, and only
 * this instance listens for that name while it is enabled. Sending queues a MessageAction and pops
 * the view. Replying sets up the other panel to write a new message.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Writes a message to a nation, or shows one that was received or sent, with a reply for the
/// received ones. The composeMessageMenu and the replyComposeMessageMenu each hold one, so its
/// buttons' messages carry the instance ID.
/// </summary>
public class ComposeMessageViewController : ViewController
{
	private PlayerProfile receiver;
	private PlayerProfile sender;
	private CommunicationManager communicationManager;
	private GameState gameState;
	private Message message;

	private UILabel receiverLabel;
	private UIInput titleInput;
	private UIInput textInput;
	private GameObject sendButton;
	private GameObject replyButton;

	void Awake()
	{
		// The base Awake runs before the button message names are built from instanceID.
		base.Awake();
		receiverLabel = transform.FindChild("BackgroundPanel/Receiver").GetComponent<UILabel>();
		titleInput = transform.FindChild("BackgroundPanel/TitleInput").GetComponent<UIInput>();
		textInput = transform.FindChild("BackgroundPanel/TextInput").GetComponent<UIInput>();
		sendButton = transform.FindChild("BackgroundPanel/SendButton").gameObject;
		replyButton = transform.FindChild("BackgroundPanel/ReplyButton").gameObject;
		// OnEnable and OnDisable must register and remove exactly these names, or the buttons
		// would reach no listener.
		sendButton.GetComponent<ClickButton>().message = "OnSendComposedMessage" + instanceID;
		replyButton.GetComponent<ClickButton>().message = "OnReplyToMessage" + instanceID;
	}

	void OnEnable()
	{
		base.OnEnable();
		// Each listener added here is removed in OnDisable with the same name and delegate, so a
		// hidden panel ignores its buttons.
		Messenger.AddListener("OnSendComposedMessage" + instanceID, OnSendComposedMessage);
		Messenger.AddListener("OnReplyToMessage" + instanceID, OnReplyToMessage);
	}

	void OnDisable()
	{
		base.OnDisable();
		Messenger.RemoveListener("OnSendComposedMessage" + instanceID, OnSendComposedMessage);
		Messenger.RemoveListener("OnReplyToMessage" + instanceID, OnReplyToMessage);
	}

	/// <summary>
	/// Must run before a send or reply, since both read the stored receiver, connection and game
	/// state.
	/// </summary>
	public void SettingOnInit(PlayerProfile receiver, PlayerProfile sender, CommunicationManager communicationManager, GameState gameState)
	{
		this.receiver = receiver;
		this.sender = sender;
		this.communicationManager = communicationManager;
		this.gameState = gameState;
		// A message from a nation missing from the player table has no receiver to name.
		receiverLabel.text = receiver != null ? receiver._name : string.Empty;
	}

	/// <summary>
	/// Starts a blank message under the given title: the text is emptied, send shows and reply
	/// hides.
	/// </summary>
	public void InitWriteMessage(string title)
	{
		message = null;
		titleInput.value = title;
		textInput.value = string.Empty;
		NGUITools.SetActive(sendButton, true);
		NGUITools.SetActive(replyButton, false);
	}

	/// <summary>
	/// Sent messages are shown without a reply.
	/// </summary>
	public void InitReadMessage(Message message, bool canReply, long messageID)
	{
		// The message is kept so that OnReplyToMessage can reuse its title.
		this.message = message;
		titleInput.value = message._title;
		textInput.value = message._text;
		NGUITools.SetActive(sendButton, false);
		NGUITools.SetActive(replyButton, canReply);
	}

	private void OnSendComposedMessage()
	{
		// Title and text are read from the inputs at click time, so edits made after Init are what
		// gets sent.
		MessageAction action = MessageAction.MessageActionWithReceiver(receiver._playerId, titleInput.value, textInput.value);

		ArrayList stateTypes = new ArrayList();
		stateTypes.Add(GameStateType.STATE_TYPE_DIPLOMACY);
		ArrayList stateHashes = new ArrayList();
		// The diplomacy state's GetHashCode, widened to long, goes to AddUserAction together with
		// the state type at the same index.
		stateHashes.Add((long)gameState.diplomacyState.GetHashCode());

		communicationManager.AddUserAction(action, Localization.Instance.Get("Could not send message."), stateTypes, stateHashes);
		ApplicationController.Instance.PopView();
	}

	private void OnReplyToMessage()
	{
		// The reply goes to the separate replyComposeMessageMenu instance with the same receiver,
		// sender, connection and game state. It is pushed first, and its title is filled from the
		// read message afterwards.
		ComposeMessageViewController reply = ApplicationController.Instance.replyComposeMessageMenu.GetComponent<ComposeMessageViewController>();
		reply.SettingOnInit(receiver, sender, communicationManager, gameState);
		ApplicationController.Instance.PushView(reply);
		reply.InitWriteMessage(message._title);
	}
}
