/*
 * Shows the player's sent diplomacy messages as mail cells, using the list, table and cell setup
 * it inherits. A coroutine polls the game state's message list every five seconds and adds a cell
 * for each message sent by the player's nation that has no cell yet. State-change messages restart
 * the coroutine while this view is current. Removing a cell destroys it and queues a delete action
 * with the communication manager. A gold display shows the user's gold and opens the shop from its
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class OutboxViewController : InboxViewController
{
    GameObject goldDollarContainer;
    UIButton goldButton;
    UIButton infoButton;
    UILabel goldLabel;

    Dictionary<long,int> messagesOutbox;
    
	void OnEnable()
	{
		base.OnEnable();
		Messenger<GameState,GameStateType>.AddListener("OnStateChanged",new Callback<GameState,GameStateType>(OnStateChanged));
		Messenger<long>.AddListener("OnRemoveCell",new Callback<long>(OnRemoveCell));
        // Clearing isInit makes the next FixedUpdate reposition the table.
        isInit = false;
        Messenger<string>.AddListener("OnOutBoxGoldDollarsChanged", new Callback<string>(OnGoldDollarsChanged));
        Messenger.AddListener("OnOutBoxOpenstoreFromStatusBar", new Callback(OnOpenstoreFromStatusBar));
	}
	
	void OnDisable()
	{
		base.OnDisable();
		Messenger<GameState,GameStateType>.RemoveListener("OnStateChanged",new Callback<GameState,GameStateType>(OnStateChanged));
		Messenger<long>.RemoveListener("OnRemoveCell",new Callback<long>(OnRemoveCell));
        isInit = false;
        Messenger<string>.RemoveListener("OnOutBoxGoldDollarsChanged", new Callback<string>(OnGoldDollarsChanged));
        Messenger.RemoveListener("OnOutBoxOpenstoreFromStatusBar", new Callback(OnOpenstoreFromStatusBar));
	}
	
	void OnStateChanged(GameState state, GameStateType type) {
		// Restarts polling only for diplomacy changes and only while this view is the current one,
		// so a hidden outbox stays idle.
		if (type == GameStateType.STATE_TYPE_DIPLOMACY && ApplicationController.Instance.currentViewController.instanceID == instanceID) {
			StopUpdateView();
			StartUpdateView();
		}
	}

    public override void OnPreAppear()
    {
        #region inits
		// Rebuilt on every appearance, so cells from an earlier showing are not reused.
		messagesOutbox = new Dictionary<long, int>();
		cellObjs = new List<GameObject>();
		cells = new List<MailCustomCell>();
		GameObject mapController = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController mapViewController = mapController.GetComponent<MapViewController>();
		communicationManager = mapViewController.communicationManager;
		gameState = mapViewController.gameState;
		communicationManager.SetAutoUpdateState(true);
		entries = new ArrayList();
		numberOfRows = gameState.diplomacyState._messages.Count;
		incoming = false;
        StartUpdateView();
        InitCoins();
        #endregion
    }

    void StartUpdateView()
    {
        // Started and stopped by name, since Unity's StopCoroutine with a string only stops
        // coroutines that were started with that string.
        StartCoroutine("UpdateView");
    }
	void StopUpdateView()
	{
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
    public override void OnPreDisappear()
    {
        #region cleanup
        StopUpdateView();
		
		// Destroys the cell objects; the collections are replaced in the next OnPreAppear.
		foreach (GameObject o in cellObjs) {
			NGUITools.Destroy(o);
		}
		
		cells.Clear();
        messagesOutbox.Clear();
        #endregion
    }

    private void InitCoins()
    {
        goldDollarContainer = viewObject.transform.FindChild("BackgroundPanel/GolddollarContainer").gameObject;
        goldButton = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldButton").GetComponent<UIButton>();
        // The gold button sends the message that OnEnable listens for, which pushes the shop view.
        goldButton.GetComponent<ClickButton>().message = "OnOutBoxOpenstoreFromStatusBar";
        infoButton = goldDollarContainer.transform.FindChild("InfoButtonContainer/InfoButton").GetComponent<UIButton>();
        NGUITools.SetActive(infoButton.gameObject, false);
        goldLabel = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldLabelContainer/GoldLabel").GetComponent<UILabel>();
        string goldDollar = UserManager.Instance.goldmarks.ToString();
        goldDollar = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
        goldLabel.text = goldDollar;
    }

    void OnGoldDollarsChanged(string goldDollars)
    {
        // Null until InitCoins has run; the text comes from UserManager's current goldmarks.
        if (goldLabel != null)
        {
            string goldDollar = goldDollars;
            goldDollar = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
            goldLabel.text = goldDollar;
        }
    }
    void OnOpenstoreFromStatusBar()
    {
        ApplicationController.Instance.PushView(ShopViewController.Instance);
    }
    void FixedUpdate()
    {
        if (!isInit) 
        {
            isInit = true;
            table.repositionNow = true;
        }
    }
	public IEnumerator UpdateView() {
		while (true) {
            ArrayList globalEntries = this.gameState.diplomacyState._messages;
            int player = this.gameState.gameMetaInfo.nationID;
            // Sorts the game state's own list in place by date, then walks it; entries refers to
            // that same list.
            globalEntries.Sort(new MessageDateComparer());
            entries = globalEntries;
            int i = 0;
            foreach (Message message in globalEntries)
            {
                // messagesOutbox marks which messages already have a cell, so each pass only adds
                // new ones; the value stored is the count of cells added earlier in the same pass.
                if (message._senderId == player && !this.messagesOutbox.ContainsKey(message._messageId))
                {
                    messagesOutbox.Add(message._messageId, i);
                    cellObjs.Add(NGUITools.AddChild(this.table.gameObject, this.cellPrefab));
                    int index = cellObjs.Count - 1;
                    cells.Add(cellObjs[index].GetComponent<MailCustomCell>());
                    // Numbered by the messages given a cell, which a removed cell doesn't lower,
                    // zero-padded to six digits so names follow creation order as strings; the 8th
                    // becomes "000007".
                    cellObjs[index].name = string.Format("{0:000000}", messagesOutbox.Count - 1);
                    cells[index].messageID = message._messageId;
                    cells[index].title = message._title;
                    cells[index].message = message;
                    CellForRowAtIndexPath(cells[index]);
                    i++;
                }
            }
            // Polls again five seconds later; the loop ends only when the coroutine is stopped.
            yield return new WaitForSeconds(5);
        }
	}
	
	void OnRemoveCell(long id) {
		// cells and cellObjs are parallel lists, so the same index is removed from both; stepping
		// i back revisits the entry that shifted into place.
		for (int i = 0; i < cells.Count; i++)
		{
            if (cells[i].messageID == id)
            {
                cells.RemoveAt(i);
                
                NGUITools.Destroy(cellObjs[i]);
                cellObjs.RemoveAt(i);
                i = i - 1;
            }
        }
        // The id stays in messagesOutbox, so UpdateView does not add a cell for it again while the
        // message is still in the list.
        table.repositionNow = true;
		// Queues the delete against the diplomacy state, identified by its hash code, with
		// localized text for a failed delete.
		DeleteMessageAction deleteMessageAction = DeleteMessageAction.ActionWithMessage(id);
		ArrayList gameStateTypes= new ArrayList();
		gameStateTypes.Add(GameStateType.STATE_TYPE_DIPLOMACY);
		ArrayList gameStateIds = new ArrayList();
		gameStateIds.Add((long)gameState.diplomacyState.GetHashCode());
		communicationManager.AddUserAction(deleteMessageAction, Localization.Instance.Get("Could not delete message."), gameStateTypes, gameStateIds);
	}
}
