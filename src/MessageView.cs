/*
 * Lists diplomacy messages addressed to the local nation as table cells, newest first, and turns
 * cell events into queued read and delete actions. When the view appears, OnPreAppear resets its
 * collections, takes the game state and communication manager from the map view controller and
 * starts the UpdateView coroutine. Every five seconds, that coroutine sorts the shared message
 * list and adds a cell for each new incoming message. Polling stops on pause and in
 * OnPreDisappear, which also destroys every cell. Polling restarts on resume, or on a diplomacy
 * state change, while this view is current.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Compares y against x, the reverse of the natural order, so a sort puts the latest timestamp
/// first: timestamps 5 and 9 sort as 9, 5.
/// </summary>
public class MessageDateComparer : IComparer {
	public int Compare(object x, object y) {
		return ((Message)y).timestamp.CompareTo(((Message)x).timestamp);
	}
	
}

public class InboxViewController : ViewController {

	public GameState gameState;
	public CommunicationManager communicationManager;
	/// <summary>
	/// After each poll, this refers to the game state's own message list, not a copy.
	/// </summary>
	public ArrayList entries;
	public UILabel headerLabel;
	public UIButton backButton;
	
	protected bool observing = false;
	/// <summary>
	/// True makes rows look up and show the sender and highlight unread messages. False shows the
	/// receiver and hides the send-message button. OnPreAppear sets it to true.
	/// </summary>
	protected bool incoming;
	
	protected int numberOfRows;

	protected GameObject headerPrefab;
	protected GameObject header;
	protected GameObject cellPrefab;
	protected UITable table;
	
	/// <summary>
	/// cellObjs and cells are parallel lists: index i in each holds the same row, and OnRemoveCell
	/// removes from both together.
	/// </summary>
	protected List<GameObject> cellObjs;
	protected List<MailCustomCell> cells;
	protected bool isInit = false;
	
	/// <summary>
	/// Maps each message id that has been given a cell to that cell's index at the time it was
	/// added. Entries are only added or cleared, so the map also marks which messages must not get
	/// a new cell.
	/// </summary>
	private Dictionary<long, int> messagesInbox;
	private GameObject goldDollarContainer;
	private UIButton goldButton;
	private UIButton infoButton;
	private UILabel goldLabel;
	//
	// view lifecycle
	//
	void Awake() {
		
		base.Awake();
	
		cellPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameUI/InboxCell");
		headerPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameUI/InboxCellHeader");
		table = GetComponentInChildren<UITable>();
		header = NGUITools.AddChild(table.gameObject, headerPrefab);
		header.name = "00000";

	}

	void OnEnable() {
		base.OnEnable();
		Messenger<GameState, GameStateType>.AddListener("OnStateChanged", OnStateChanged);
		Messenger<long>.AddListener("OnRemoveCell", OnRemoveCell);
		isInit = false;
		
		Messenger<string>.AddListener("OnInBoxGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger.AddListener("OnInBoxOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
	}
	
	void OnDisable() {
		base.OnDisable();
		Messenger<GameState, GameStateType>.RemoveListener("OnStateChanged", OnStateChanged);
		Messenger<long>.RemoveListener("OnRemoveCell", OnRemoveCell);
		isInit = false;
		
		Messenger<string>.RemoveListener("OnInBoxGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger.RemoveListener("OnInBoxOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
	}
	
	//
	// view lifecycle
	//
	public override void OnAppear() {
		// Blocks map input once the view has appeared.
		Messenger.Broadcast("OnBlockRaycast");
	}
	
	
	public override void OnPreAppear() {
		
		// Fresh collections are made on each appearance, and UpdateView depends on them existing
		// before it starts.
		messagesInbox = new Dictionary<long, int>();
		cellObjs = new List<GameObject>();
		cells = new List<MailCustomCell>();
		
		GameObject mapViewController = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController mapViewScript = mapViewController.GetComponent<MapViewController>();
		communicationManager = mapViewScript.communicationManager;
		gameState = mapViewScript.gameState;
		
		//
		// make sure to set auto updating state
		//
		communicationManager.SetAutoUpdateState(true);		
		
		entries = new ArrayList();
		
		numberOfRows = gameState.diplomacyState._messages.Count;
		incoming = true;
		
		StartUpdateView();
		InitCoins();
	}

	private void StartUpdateView() {
		DevToolUtils.Log("StartUpdateView: InboxVC");
		// The coroutine is started by name because StopCoroutine with a string only stops
		// coroutines that were started with the string overload.
		StartCoroutine("UpdateView");	
	}

	private void StopUpdateView() {
		DevToolUtils.Log("StopUpdateView: InboxVC");
		StopCoroutine("UpdateView");		
	}
	
	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			StopUpdateView();
		}
		else if (ApplicationController.Instance.currentViewController.instanceID == instanceID)
		{
			StartUpdateView();	
		}	
	}
	
	public override void OnPreDisappear() {
		DevToolUtils.Log("MessageView.OnPreDisappear");
		
		StopUpdateView();

		// Destroys every cell and clears the id map, so the next appearance rebuilds all rows from
		// scratch.
		foreach (GameObject cellObj in cellObjs) {
			NGUITools.Destroy(cellObj);
		}
		cells.Clear();
		messagesInbox.Clear();
	}
	
	private void InitCoins(){
		
		goldDollarContainer = viewObject.transform.FindChild("BackgroundPanel/GolddollarContainer").gameObject;
		goldButton = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldButton").GetComponent<UIButton>();
		goldButton.GetComponent<ClickButton>().message = "OnInBoxOpenstoreFromStatusBar";
		infoButton = goldDollarContainer.transform.FindChild("InfoButtonContainer/InfoButton").GetComponent<UIButton>();
		// Unlike the diplomacy view, this view hides the info button and gives it no message.
		NGUITools.SetActive(infoButton.gameObject, false);
		goldLabel = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldLabelContainer/GoldLabel").GetComponent<UILabel>();
		string s  = UserManager.Instance.goldmarks.ToString();
		s = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
		goldLabel.text = s;
	}
	
	/// <summary>
	/// The argument is ignored, and the label text is rebuilt from UserManager's goldmarks. The
	/// update is skipped while goldLabel is still null.
	/// </summary>
	private void OnGoldDollarsChanged(string goldDollars){
		
		if(goldLabel != null){
			string s = goldDollars;
			s = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
			goldLabel.text = s;
		}
	}
	
	private void OnOpenstoreFromStatusBar () {
		DevToolUtils.Log("OnOpenstoreFromStatusBar");
		ApplicationController.Instance.PushView(ShopViewController.Instance); 		
    }	
	
	private void OnStateChanged(GameState state, GameStateType type)
	{
		// Polling starts over at once, as on resume, while this view is the current one.
		if (type == GameStateType.STATE_TYPE_DIPLOMACY && ApplicationController.Instance.currentViewController.instanceID == instanceID)
		{
			StopUpdateView();
			StartUpdateView();
		}
	}
	
	void FixedUpdate() {
		if (!isInit) {
			isInit = true;
			table.repositionNow = true;
		}
	}
	
    protected IEnumerator	 UpdateView()
    {
      	while (true)
		{
			// This is the game state's own list, so the sort below reorders it in place for
			// everything that holds it.
			ArrayList globalEntries = gameState.diplomacyState._messages;
			
			int player = gameState.gameMetaInfo.nationID;
		    globalEntries.Sort(new MessageDateComparer());
			entries = (globalEntries);
			
			// New cells are appended after the existing ones. With three cells already present,
			// the next new message gets index 3.
			int i = cellObjs.Count;
			foreach (Message message in globalEntries) {
				// Only messages to the local nation that have no cell yet are added. A message
				// seen earlier is never refreshed here, even if its read flag changes.
				if (message._receiverId == player && !messagesInbox.ContainsKey(message._messageId)) {
					messagesInbox.Add(message._messageId, i);

					cellObjs.Add(NGUITools.AddChild(table.gameObject, cellPrefab));
					cells.Add(cellObjs[i].GetComponent<MailCustomCell>());

					// Numbered by the messages given a cell, which a removed cell doesn't lower,
					// with six-digit zero padding, so name order stays creation order. For example,
					// the 8th becomes "000007", which sorts after the header's "00000".
					cellObjs[i].name = string.Format("{0:000000}", messagesInbox.Count - 1);
					cells[i].messageID = message._messageId;

					cells[i].message = message;
					CellForRowAtIndexPath(cells[i]);

					i++;
				}
			}
			
			// Waits five seconds between polls for as long as the coroutine runs.
			yield return new WaitForSeconds(5);
		}
    }
    
	protected void CellForRowAtIndexPath(MailCustomCell cell) {
		
		// Makes FixedUpdate reposition the table on its next step, so the new cell is laid out.
		isInit = false;
		
		Message message = cell.message;
		PlayerProfile player = null;
		
		// A missing player is logged and leaves player null. The title and color then keep the
		// prefab's values, and profile is set to null.
		if (incoming) {
			if (gameState.playerState._players.ContainsKey(message._senderId)) {
				player = gameState.playerState._players[message._senderId];
			} else {
				DevToolUtils.Log("player missing: " + message._senderId);
			}
		} else {
			if (gameState.playerState._players.ContainsKey(message._receiverId)) {
				player = gameState.playerState._players[message._receiverId];
			} else {
				DevToolUtils.Log("player missing: " + message._receiverId);
			}		

		}
		if (incoming) {
			// Read incoming messages lose the background, while unread ones get the highlight
			// colors and background.
			if (message._read) {
				cell.backgroundImageView.enabled = false;
			} else {
				cell.dateLabel.color = new Color(0.64f, 0.59f, 0.50f, 1.0f);
				cell.titleLabel.color = new Color(0.64f, 0.59f, 0.50f, 1.0f);
				cell.descriptionLabel.color = new Color(0.89f, 0.89f, 0.85f, 1);
				cell.backgroundImageView.enabled = true;
			}
		}

		string dateStr = message.date().ToString("dd.MM.yy HH:mm");
		
		cell.dateLabel.text = dateStr;
		cell.descriptionLabel.text = message._title;
		if (player != null) {
			cell.titleLabel.text = player._name;
			cell.playerImageView.color = GetPlayerColor(player._primaryColor);
		}
		cell.profile = player;

		if (incoming) {
			NGUITools.SetActive(cell.sendMessageButton.gameObject, true);
		} else {
			NGUITools.SetActive(cell.sendMessageButton.gameObject, false);
		}

	}
	
	protected Color GetPlayerColor(int col) {
        return new Color(((col >> 16) & 0xff) / 255f, ((col >> 8) & 0xff) / 255f, (col & 0xff) / 255f, 1);
	}
	
	protected void OnCellClicked (int row) {
		
		// An out-of-range row or a null cell is ignored.
		if (row < 0 || cells.Count <= row || cells[row] == null) {
			return;
		}
		Message message = cells[row].message;

		ReadMessageAction readMessageAction = ReadMessageAction.ActionWithMessage(message._messageId);
			
		ArrayList stateTypes = new ArrayList();
		stateTypes.Add(GameStateType.STATE_TYPE_DIPLOMACY);

   		ArrayList stateHashes = new ArrayList();
		// The current hash of the diplomacy state and its state type are queued with the action,
		// along with a localized error text.
		stateHashes.Add((long)gameState.diplomacyState.GetHashCode());
		
		communicationManager.AddUserAction(readMessageAction, Localization.Instance.Get("Could not mark message as read."), stateTypes, stateHashes);
		
   }
   
   private void OnRemoveCell(long id) {
		// Removes every cell with this id from both parallel lists at the same index. i is stepped
		// back so the element that shifts into slot i is checked too.
		for (int i = 0; i < cells.Count; i++) {
			if (cells[i].messageID == id) {
				cells.RemoveAt(i);
				NGUITools.Destroy(cellObjs[i]);
				cellObjs.RemoveAt(i);
				i--;
			}
		}
		// messagesInbox keeps the id, so UpdateView will not create a cell for this message again.
		table.repositionNow = true;			
		//
		// init action
		//
		DeleteMessageAction deleteMessageAction = DeleteMessageAction.ActionWithMessage(id);
			
		ArrayList stateTypes = new ArrayList();
		stateTypes.Add(GameStateType.STATE_TYPE_DIPLOMACY);

   		ArrayList hashes = new ArrayList();
		hashes.Add((long)gameState.diplomacyState.GetHashCode());
		
		communicationManager.AddUserAction(deleteMessageAction, Localization.Instance.Get("Could not delete message."), stateTypes, hashes);      
   }

}
