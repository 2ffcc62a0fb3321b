/*
 * Shows a table of the game's power ranking, one row per ranking entry, under a header that gives
 * the province count needed to win, the game number, and the inbox and outbox buttons. Each time
 * the view appears, OnPreAppear takes the game state and communication manager from the map view
 * controller, fills the header, creates one cell per ranking entry and fills each cell from the
 * entry at its index. OnDisappear destroys those cells again. Listeners added in OnEnable and
 * removed in OnDisable send the header and gold-bar button messages to the inbox, outbox, shop and
 * info dialog, and keep the gold label current.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiplomacyViewController : ViewController {

	public CommunicationManager communicationManager;
	public GameState gameState;
	public UILabel headerLabel;
	public UIButton outboxButton;
	public UIButton mailButton;
	public UIButton backButton;
	public UILabel descriptionLabel;
	public UILabel gameLabel;
	public System.DateTime mailButtonTimerStart;
	
	private GameObject goldDollarContainer;
	private UIButton goldButton;
	private UIButton infoButton;
	private UILabel goldLabel;

	private GameObject headerPrefab;
	private GameObject header;
	private GameObject cellPrefab;
	private UITable table;
	private List<GameObject> cellObjs; // keep track of children row GameObjects so we can clean them up later
	/// <summary>
	/// Holds every cell filled in OnPreAppear: first any DiplomacyCustomCell already under this
	/// object, then the ones created per ranking entry. Index i is filled from ranking entry i.
	/// </summary>
	public List<DiplomacyCustomCell> cells;	
	/// <summary>
	/// Cleared only on enable and disable, so FixedUpdate requests exactly one table reposition
	/// after each enable.
	/// </summary>
	private bool isInit = false;

	//
	// init
	//
	void Awake() {
	
		base.Awake();
		
		DevToolUtils.LogBegin("DiplomacyVC.Awake");

		// Prefabs are loaded once here. Cells are instantiated from cellPrefab on every
		// appearance, while the header is created only once and reused.
		cellPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameUI/DiplomacyCell");
		headerPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameUI/DiplomacyCellHeader");
		table = GetComponentInChildren<UITable>();
		header = NGUITools.AddChild(table.gameObject, headerPrefab);
		// The all-digit name "00000" puts the header ahead of letter-named rows wherever the table
		// orders its children by name.
		header.name = "00000";

		DevToolUtils.LogEnd("DiplomacyVC.Awake");
		
	}

	void OnEnable() {

		DevToolUtils.Log("DiplomacyVC.OnEnable");

		base.OnEnable();
		// Each listener string added here is removed again in OnDisable. The outbox, mail, gold
		// and info strings are the same ones written into ClickButton.message in OnAppear and
		// InitCoins.
		Messenger<string>.AddListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger.AddListener("OnDiplomacyInfoButtonFromStatusBar", OnInfoButtonFromStatusBar);
		Messenger.AddListener("OnDiplomacyOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
		Messenger.AddListener("OnOutboxButtonDiplomacyPressed", OnOutboxButtonDiplomacyPressed);
		Messenger.AddListener("OnMailButtonDiplomacyPressed", OnMailButtonDiplomacyPressed);
		
		// Makes FixedUpdate reposition the table once more after the object is re-enabled.
		isInit = false;
	}
	
	void OnDisable() {

		DevToolUtils.Log("DiplomacyVC.OnDisable");

		base.OnDisable();
		Messenger<string>.RemoveListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
		Messenger.RemoveListener("OnDiplomacyInfoButtonFromStatusBar", OnInfoButtonFromStatusBar);
		Messenger.RemoveListener("OnDiplomacyOpenstoreFromStatusBar", OnOpenstoreFromStatusBar);
		Messenger.RemoveListener("OnOutboxButtonDiplomacyPressed", OnOutboxButtonDiplomacyPressed);
		Messenger.RemoveListener("OnMailButtonDiplomacyPressed", OnMailButtonDiplomacyPressed);
		
		isInit = false;
	}
	
	//
	// view lifecycle
	//
	public override void OnPreAppear() {
		
		DevToolUtils.LogBegin("DiplomacyVC.OnPreAppear");

		// Paired with the OnFreeMapInput broadcast in OnDisappear.
		Messenger.Broadcast("OnBlockRaycast");

		// The map view controller is looked up by tag on every appearance, so its tagged object
		// must exist when this view is shown. The game state read from it feeds SetHeader and
		// every row.
		GameObject mapViewController = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController mapViewScript = mapViewController.GetComponent<MapViewController>();
		communicationManager = mapViewScript.communicationManager;
		gameState = mapViewScript.gameState;
		
		//
		// make sure to set auto updating state
		//
		communicationManager.SetAutoUpdateState(true);

		// These buttons must be found before SetHeader runs, because it reads mailButton to decide
		// whether the button pulses.
		outboxButton = header.transform.FindChild("OutboxContainer/OutboxButton").GetComponent<UIButton>();
		mailButton = header.transform.FindChild("InboxContainer/InboxButton").GetComponent<UIButton>();

		SetHeader();

		// Cells are built before the loop below, which gives each cell the ranking entry at its
		// own index: cell 0 gets entry 0, cell 1 gets entry 1, and so on.
		CreateTableViewCellsList();

		int i = 0;
		foreach (DiplomacyCustomCell cell in cells) {
			CellForRowAtIndexPath(cell, i);
			i++;
		}
		
		//
		// Chartboost
		//
		if (!UserManager.Instance.userCredentials.hideAds) {
			Chartboost.CBBinding.showInterstitial("Diplomacy");
		}

		// Also wires the gold and info buttons to the messages that OnEnable listens for.
		InitCoins();

		DevToolUtils.LogEnd("DiplomacyVC.OnPreAppear");

	}

	public override void OnAppear() {
		DevToolUtils.Log("DiplomacyVC.OnAppear");
		// outboxButton and mailButton must already have been found by OnPreAppear before this
		// runs.
		outboxButton.GetComponent<ClickButton>().message = "OnOutboxButtonDiplomacyPressed";
		mailButton.GetComponent<ClickButton>().message = "OnMailButtonDiplomacyPressed";
	}
	
	public override void OnPreDisappear() {
		DevToolUtils.Log("CommandCenterViewController.OnPreDisappear");
		InfoDialogViewController.Instance.HideInfoWindow();
	}
	
	public override void OnDisappear() {

		DevToolUtils.LogBegin("DiplomacyVC.OnDisappear");

		// Releases the map input that was blocked by the OnBlockRaycast broadcast in OnPreAppear.
		Messenger.Broadcast("OnFreeMapInput");

		// Only the cells created in CreateTableViewCellsList are destroyed. The header survives
		// for the next appearance.
		foreach (GameObject cellObj in cellObjs) {
			NGUITools.Destroy(cellObj);
		}
		cells.Clear();

		DevToolUtils.LogEnd("DiplomacyVC.OnDisappear");

	}
	
	private void InitCoins() {

		DevToolUtils.Log("InitCoins: DiplomacyVC");

		goldDollarContainer = viewObject.transform.FindChild("BackgroundPanel/GolddollarContainer").gameObject;
		goldButton = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldButton").GetComponent<UIButton>();
		goldButton.GetComponent<ClickButton>().message = "OnDiplomacyOpenstoreFromStatusBar";
		infoButton = goldDollarContainer.transform.FindChild("InfoButtonContainer/InfoButton").GetComponent<UIButton>();
		infoButton.GetComponent<ClickButton>().message = "OnDiplomacyInfoButtonFromStatusBar";
		goldLabel = goldDollarContainer.transform.FindChild("GoldButtonContainer/GoldLabelContainer/GoldLabel").GetComponent<UILabel>();
		string s  = UserManager.Instance.goldmarks.ToString();
		// The label shows UserManager's goldmarks count, inserted into the localized pattern.
		s = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
		goldLabel.text = s;
	}
	
	//
	// table view delegate
	//
	private int NumberOfRowsInSection() {
		// Returns zero when the game state, player state or player table is null, instead of
		// throwing.
		if (gameState != null && gameState.playerState != null && gameState.playerState._players != null) {
			return gameState.playerState._players.Count;
		}
		return 0;
	}
	
	//
	// private methods
	//
	private void SetHeader() {
		descriptionLabel = header.transform.FindChild("Discription").GetComponent<UILabel>();
		gameLabel = header.transform.FindChild("GameNummer").GetComponent<UILabel>();
	
		// Integer arithmetic truncates before one is added. With 1000 victory points and 120
		// provinces, 120000 / 2000 = 60, so the header shows 61.
		int victoryProvincesCount = ((gameState.gameInfoState._numVictoryPoints * gameState.mapState._provinceStates.Count) / 2000) + 1;
		
		descriptionLabel.text = Localization.Instance.Get("List of all participants and AI-controlled nations in this round, sorted according to the present power. %1$d provinces are needed to win.",victoryProvincesCount);
		
		gameLabel.text = Localization.Instance.Get("Game #%d",gameState.gameMetaInfo.gameID);

		TweenColor mailButtonTimer = mailButton.GetComponent<TweenColor>();

		// With unread messages, the mail button fades toward half alpha of its default color over
		// 0.5 seconds and ping-pongs. Otherwise, a tween left from an earlier appearance is
		// disabled so the button stops pulsing.
		if (gameState.HasUnreadMessages())
		{
			Color color = new Color(mailButton.defaultColor.r, mailButton.defaultColor.g, mailButton.defaultColor.b, 0.5f);
			mailButtonTimer = TweenColor.Begin(mailButton.gameObject, 0.5f, color);
			mailButtonTimer.style = UITweener.Style.PingPong;
		}
		else if (mailButtonTimer != null)
		{				
			mailButtonTimer.enabled = false;
		}
		
			
	}
	
	private void CreateTableViewCellsList() {
		DiplomacyCustomCell[] res = new DiplomacyCustomCell[NumberOfRowsInSection()];
		
		// Any DiplomacyCustomCell already under this object starts the list.
		res = GetComponentsInChildren<DiplomacyCustomCell>();
		
		cells = new List<DiplomacyCustomCell>(res);
		
		cellObjs = new List<GameObject>();
		
		// One new cell per ranking entry is created under the table and tracked in cellObjs so
		// that OnDisappear can destroy it.
		int max = gameState.newspaperState._standings._ranking.Count;

		for (int i = 0; i < max; i++) {
			cellObjs.Add(NGUITools.AddChild(table.gameObject, cellPrefab));
			// cellObjs starts empty in this method, so cellObjs[i] is the object just added.
			cells.Add(cellObjs[i].GetComponent<DiplomacyCustomCell>());
		}
		
	}
	
	void FixedUpdate() {
		// On the first physics step after each enable, the table lays out whatever children it has
		// at that point.
		if (!isInit) {
			isInit = true;
			table.repositionNow = true;
		}
	}
	
	private void CellForRowAtIndexPath(DiplomacyCustomCell diplomacyCell, int row) {

		// The ranking entry at this row chooses the player, and the player table is indexed by
		// that entry's player id. A null player leaves the cell unfilled.
		RankingInfo playerRanking = (RankingInfo)gameState.newspaperState._standings._ranking[row];
		var player = gameState.playerState._players[playerRanking._playerId];

		if (player != null) {
			diplomacyCell.profile = player;
			diplomacyCell.playerImageView.color = GetPlayerColor(player._primaryColor);

			string name = player._userName;
			
			string lastLogin = string.Empty;
			// _userName is preferred, and _name is used when it is null.
			if (name == null) {
				name = player._name;
			}
			// AI players get only the AI suffix and never a last-login line. Human players get the
			// You suffix when they are the local nation.
			if (player._ai) {
				name = string.Format("{0}{1}", name, Localization.Instance.Get(" (AI)"));
			} else {
				if(playerRanking._playerId == gameState.gameMetaInfo.nationID)
					name = string.Format("{0}{1}", name, Localization.Instance.Get(" (You)"));
				
				if (player._lastLogin > 0) {
					// _lastLogin is divided by 1000 with integer division before
					// TimeExtensions.ToDateTime, and the date is printed in invariant-culture
					// yyyy-MM-dd form. Zero or negative values leave lastLogin empty.
					System.DateTime dt = TimeExtensions.ToDateTime(player._lastLogin / 1000);
					lastLogin = Localization.Instance.Get("Last login: %@. ", dt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			
			// count provinces
			int provincesCount = 0;

			// Provinces are counted by scanning every province state for this row's player, so
			// each row costs one full pass over the map.
			foreach (ProvinceState province in gameState.mapState._provinceStates.Values) {
				if (province._ownerId == playerRanking._playerId)
					provincesCount++;
			}

			diplomacyCell.titleLabel.text = name;
			// lastLogin is empty for AI players and for players without a positive login time, so
			// the second line is then blank.
			diplomacyCell.descriptionLabel.text = Localization.Instance.Get("Owns %1$d provinces.\\n%2$@",provincesCount,lastLogin);
			
			// Only the local player's row gets the highlight colors and background. Other rows
			// just have the background turned off, so their label colors stay as the prefab set
			// them.
			if (player._playerId == gameState.gameMetaInfo.nationID) {

				diplomacyCell.titleLabel.color = new Color(0.64f, 0.59f, 0.50f, 1.0f);
				diplomacyCell.descriptionLabel.color = new Color(0.89f, 0.89f, 0.85f, 1);			
				diplomacyCell.backgroundImageView.enabled = true;
				
			} else {
				
				diplomacyCell.backgroundImageView.enabled = false;
				
			}
			
			// The send-message button is shown only for a human player who is not the local nation
			// and has a positive _siteUserId.
			if (!player._ai && playerRanking._playerId != gameState.gameMetaInfo.nationID && player._siteUserId > 0) {
				diplomacyCell.profile = player;
				NGUITools.SetActive(diplomacyCell.sendMessageButton.gameObject, true);
			} else {
				NGUITools.SetActive(diplomacyCell.sendMessageButton.gameObject, false);
			}
		}
		
	}
	
	private void OnMailButtonDiplomacyPressed() 
	{
		DevToolUtils.Log("OnMailButtonDiplomacyPressed");
		// Both handlers push the controller found on ApplicationController's inbox or outbox menu
		// object.
		InboxViewController inboxVC = ApplicationController.Instance.inboxMenu.GetComponent<InboxViewController>();
		ApplicationController.Instance.PushView(inboxVC); 		
	}	
	
	private void OnOutboxButtonDiplomacyPressed() 
	{
		DevToolUtils.Log("OnOutboxButtonDiplomacyPressed");
		OutboxViewController outboxVC = ApplicationController.Instance.outboxMenu.GetComponent<OutboxViewController>();
		ApplicationController.Instance.PushView(outboxVC); 		
	}		
	
	public static Color GetPlayerColor(int col) {
        // Reads col as 0xRRGGBB. For example, 0xFF8000 gives red 1, green 128/255 (about 0.50) and
        // blue 0. Bits above the lowest 24 are ignored, and alpha is always 1.
        return new Color(((col >> 16) & 0xff) / 255f, ((col >> 8) & 0xff) / 255f, (col & 0xff) / 255f, 1);
	}
	
	/// <summary>
	/// The argument is ignored, and the label is rebuilt from UserManager's goldmarks. Until
	/// InitCoins has run, goldLabel is null and the event is skipped.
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
	
	private void OnInfoButtonFromStatusBar () {
		DevToolUtils.Log("Diplomacy OnInfoButtonFromStatusBar");
		InfoDialogViewController.Instance.ShowDiplomacyInfoDialog(string.Empty);
    }	
}
