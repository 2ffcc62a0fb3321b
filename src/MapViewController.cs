using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The map inside a game, on the object tagged "MapViewController" beside EmptyViewController. It
/// enters the game the game list hands it (three connections, login, the whole state, the drawn
/// map), keeps the state updated, holds what the player selected and answers the map's buttons and
/// dialogs. Each game gets its own "Map" object with the managers and the connections, destroyed
/// when the player leaves.
/// </summary>
public class MapViewController : MonoBehaviour
{
	/// <summary>
	/// What the player selected: a province, and an army with its target.
	/// </summary>
	public class UIState
	{
		public Province selectedProvince;
		public Army selectedArmy;
		public Province targetProvince;
	}

	public CommunicationManager communicationManager;
	public GameState gameState;
	public MapManager map;
	public UIState uiState = new UIState();
	public GameMetaInfo gameMetaInfo;
	public bool isLoaded;

	private GameObject mapObject;
	private GameObject dialog;
	private GameObject tweenedProvince;
	private InfoStartGameDialogView startDialog;
	private bool isGameOverShown;

	void OnEnable()
	{
		Messenger<GameMetaInfo>.AddListener("OnEnterGame", EnterGame);
	}

	void OnDisable()
	{
		Messenger<GameMetaInfo>.RemoveListener("OnEnterGame", EnterGame);
	}

	/// <summary>
	/// Entry from the game list: connects to the game's server and shows the start dialog, whose OK
	/// button opens the map once the state is loaded.
	/// </summary>
	public void EnterGame(GameMetaInfo meta)
	{
		LeaveGame();
		gameMetaInfo = meta;
		gameState = new GameState(meta);
		uiState = new UIState();
		isLoaded = false;
		isGameOverShown = false;

		mapObject = new GameObject("Map");
		ProvincesManager provincesManager = mapObject.AddComponent<ProvincesManager>();
		provincesManager.map = mapObject;
		ArmyManager armyManager = mapObject.AddComponent<ArmyManager>();
		armyManager.map = mapObject;
		map = mapObject.AddComponent<MapManager>();
		map.SetProvinceManager(provincesManager);
		map.SetArmyManager(armyManager);
		communicationManager = mapObject.AddComponent<CommunicationManager>();
		communicationManager.Init(gameState, meta, UserManager.Instance.userCredentials);
		communicationManager.CallbackAllConnectionsSuccessed = OnAllConnectionsSuccessed;
		communicationManager.CallbackConnectionFailed = OnConnectionFailed;

		AddGameListeners();

		startDialog = InfoDialogViewController.Instance.ShowStartGameDialog("OnStartGameDialogOK", "OnBackButton");
		startDialog.SetTitel(Localization.Instance.Get("Game #%d", meta.gameID));
		startDialog.SetInfo(meta.ownNation);
		startDialog.SetBarrelColor(DiplomacyViewController.GetPlayerColor(meta.ownColor));
		startDialog.SetStatusText(Localization.Instance.Get("Connecting to game server."));
		startDialog.DisableButtonOK();

		communicationManager.ConnectDirectBlockingPipe();
		communicationManager.ConnectActionConnection();
		communicationManager.ConnectUpdateConnection();
	}

	private void OnAllConnectionsSuccessed(string message)
	{
		// A reconnect after a server switch reports again; the game is already entered then.
		if (isLoaded)
		{
			InfoDialogViewController.Instance.HideInfoWindow();
			return;
		}
		startDialog.SetStatusText(Localization.Instance.Get("Logging in."));
		communicationManager.SendBlockingActionAsynchronous(new LoginAction(), OnLoginResponse);
	}

	private void OnConnectionFailed(SocketConnection connection)
	{
		if (startDialog != null)
		{
			startDialog.SetStatusText(Localization.Instance.Get("Connection to server failed."));
		}
	}

	private void OnLoginResponse(GameServerResponse response)
	{
		if (!ShowResponseError(response))
		{
			communicationManager.SendBlockingActionAsynchronous(new ActivateGameAction(), OnActivateGameResponse);
		}
	}

	private void OnActivateGameResponse(GameServerResponse response)
	{
		if (!ShowResponseError(response))
		{
			startDialog.SetStatusText(Localization.Instance.Get("Loading game."));
			communicationManager.AddUpdateRequest(new UpdateGameStateAction(GameStateType.STATE_TYPE_COMPLETE_WRAPPER, 0), "OnGameStateLoaded");
		}
	}

	private bool ShowResponseError(GameServerResponse response)
	{
		if (response.IsOk())
		{
			return false;
		}
		communicationManager.HandleSwitchServerException(response);
		startDialog.SetStatusText(response.payload as string ?? Localization.Instance.Get("Connection to server failed."));
		return true;
	}

	/// <summary>
	/// Only the first reply holding a map draws it.
	/// </summary>
	private void OnGameStateLoaded(GameState state)
	{
		if (isLoaded || state.map == null || state.armyState == null || state.playerState == null)
		{
			return;
		}
		isLoaded = true;
		map.DrawGameState(gameState, gameMetaInfo.nationID);
		StartCoroutine("TweenSelection");

		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_ARMY, 10000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_MAP, 10000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_DIPLOMACY, 30000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_PLAYER, 60000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_NEWSPAPER, 60000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_INVENTORY, 60000);
		communicationManager.AddAutoUpdateForStateType(GameStateType.STATE_TYPE_GAME_INFO, 60000);
		communicationManager.SetAutoUpdateState(true);

		startDialog.SetStatusText(Localization.Instance.Get("Game loaded."));
		startDialog.SetButtonOKActive(string.Empty);
	}

	/// <summary>
	/// The game info says when the game has ended; the game-over dialog shows that once.
	/// </summary>
	private void OnStateChanged(GameState state, GameStateType type)
	{
		if (type == GameStateType.STATE_TYPE_GAME_INFO && state.gameInfoState._endOfGame && !isGameOverShown)
		{
			isGameOverShown = true;
			InfoDialogViewController.Instance.ShowGameOverDialog();
		}
	}

	/// <summary>
	/// Slides the game's panel in over the map. EmptyViewController passes through, so the game list
	/// stays the current view beneath the map.
	/// </summary>
	private void OnStartGameDialogOK()
	{
		NGUITools.Destroy(InfoDialogViewController.Instance.gameStartDialog);
		EmptyViewController emptyViewController = GetComponent<EmptyViewController>();
		emptyViewController.viewObject = ApplicationController.Instance.gameUIMenu;
		ApplicationController.Instance.PushView(emptyViewController);
		Messenger.Broadcast("OnFreeMapInput");
	}

	/// <summary>
	/// Leaves the map, or the start dialog, for the game list.
	/// </summary>
	private void OnBackButton()
	{
		bool isMapShown = startDialog == null;
		LeaveGame();
		if (isMapShown)
		{
			OpenMenu(null);
			ApplicationController.Instance.PopView();
		}
	}

	/// <summary>
	/// The back button of the game's lists and messages, which only a game reaches.
	/// </summary>
	private void OnGameMenuBackButton()
	{
		ApplicationController.Instance.PopView();
	}

	public void LeaveGame()
	{
		if (mapObject == null)
		{
			return;
		}
		RemoveGameListeners();
		StopCoroutine("TweenSelection");
		communicationManager.SetAutoUpdateState(false);
		NGUITools.Destroy(InfoDialogViewController.Instance.gameStartDialog);
		InfoDialogViewController.Instance.HideGameOverDialog();
		NGUITools.Destroy(dialog);
		Destroy(mapObject);
		mapObject = null;
		isLoaded = false;
		Messenger.Broadcast("OnBlockRaycast");
	}

	private void AddGameListeners()
	{
		Messenger<GameState>.AddListener("OnGameStateLoaded", OnGameStateLoaded);
		Messenger<GameState, GameStateType>.AddListener("OnStateChanged", OnStateChanged);
		Messenger.AddListener("OnStartGameDialogOK", OnStartGameDialogOK);
		Messenger.AddListener("OnBackButton", OnBackButton);
		Messenger.AddListener("OnGameMenuBackButton", OnGameMenuBackButton);
		Messenger<Transform>.AddListener("OnSelected", OnSelected);
		Messenger.AddListener("OnProvinceViewDialogEvent", OnProvinceViewDialogEvent);
		Messenger.AddListener("OnProvinceListViewDialogEvent", OnProvinceListViewDialogEvent);
		Messenger.AddListener("OnDiplomacyViewDialogEvent", OnDiplomacyViewDialogEvent);
		Messenger.AddListener("OnUnitMoveViewEvent", OnUnitMoveViewEvent);
		Messenger.AddListener("OnUnitAttackViewEvent", OnUnitAttackViewEvent);
		Messenger<int, int, bool>.AddListener("OnArmyMove", OnArmyMove);
		Messenger<int, int, bool>.AddListener("OnArmyAttack", OnArmyMove);
		Messenger<Province>.AddListener("OnTriggerProvinceUpdate", OnTriggerProvinceUpdate);
		Messenger.AddListener("OnShowCommunication", OnShowCommunication);
		Messenger.AddListener("OnHideCommunication", OnHideCommunication);
		Messenger<string>.AddListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
	}

	private void RemoveGameListeners()
	{
		Messenger<GameState>.RemoveListener("OnGameStateLoaded", OnGameStateLoaded);
		Messenger<GameState, GameStateType>.RemoveListener("OnStateChanged", OnStateChanged);
		Messenger.RemoveListener("OnStartGameDialogOK", OnStartGameDialogOK);
		Messenger.RemoveListener("OnBackButton", OnBackButton);
		Messenger.RemoveListener("OnGameMenuBackButton", OnGameMenuBackButton);
		Messenger<Transform>.RemoveListener("OnSelected", OnSelected);
		Messenger.RemoveListener("OnProvinceViewDialogEvent", OnProvinceViewDialogEvent);
		Messenger.RemoveListener("OnProvinceListViewDialogEvent", OnProvinceListViewDialogEvent);
		Messenger.RemoveListener("OnDiplomacyViewDialogEvent", OnDiplomacyViewDialogEvent);
		Messenger.RemoveListener("OnUnitMoveViewEvent", OnUnitMoveViewEvent);
		Messenger.RemoveListener("OnUnitAttackViewEvent", OnUnitAttackViewEvent);
		Messenger<int, int, bool>.RemoveListener("OnArmyMove", OnArmyMove);
		Messenger<int, int, bool>.RemoveListener("OnArmyAttack", OnArmyMove);
		Messenger<Province>.RemoveListener("OnTriggerProvinceUpdate", OnTriggerProvinceUpdate);
		Messenger.RemoveListener("OnShowCommunication", OnShowCommunication);
		Messenger.RemoveListener("OnHideCommunication", OnHideCommunication);
		Messenger<string>.RemoveListener("OnGoldDollarsChanged", OnGoldDollarsChanged);
	}

	/// <summary>
	/// A touch selects the province. When the province selected before holds an own army and borders
	/// this one, that army is chosen for the move or attack buttons, with this province as its target.
	/// </summary>
	private void OnSelected(Transform area)
	{
		Province province = gameState.map.ProvinceWithId(map.GetSelectedProvinceID(area.parent.gameObject));
		Army army = OwnArmy(uiState.selectedProvince);
		bool isTarget = army != null && province._uid != army._locationId &&
		                gameState.map.ProvinceWithId(army._locationId).NeighbouringProvinces().Contains(province);
		uiState.selectedArmy = isTarget ? army : null;
		uiState.targetProvince = isTarget ? province : null;
		uiState.selectedProvince = province;

		if (province._provinceState._ownerId != gameMetaInfo.nationID)
		{
			PresentTopicOnce("interface_selected_opponent");
		}
		else if (OwnArmy(province) != null && !TutorialController.Instance.HaveShownTopic("move_units1"))
		{
			PresentTopicOnce("move_units1");
		}
		else
		{
			PresentTopicOnce("interface_selected_own");
		}
	}

	private void PresentTopicOnce(string topic)
	{
		if (!TutorialController.Instance.HaveShownTopic(topic))
		{
			TutorialController.Instance.PresentTopic(topic);
		}
	}

	/// <summary>
	/// The garrison of the province when it is the player's own and holds troops.
	/// </summary>
	public Army OwnArmy(Province province)
	{
		if (province == null)
		{
			return null;
		}
		ProvinceState state = gameState.mapState.ProvinceStateWithId(province._uid);
		if (state._ownerId != gameMetaInfo.nationID || state._garrison == null || state._garrison._size <= 0)
		{
			return null;
		}
		return state._garrison;
	}

	/// <summary>
	/// Keeps the colour pulse on the selected province. It runs after each frame's Updates, so a
	/// province drawn in this frame has started before its tween.
	/// </summary>
	private IEnumerator TweenSelection()
	{
		while (true)
		{
			yield return null;
			GameObject selected = uiState.selectedProvince == null ? null : map.GetSelectedProvinceObject(uiState.selectedProvince._uid);
			if (selected != tweenedProvince)
			{
				if (tweenedProvince != null)
				{
					tweenedProvince.GetComponent<ProvinceObject>().StopTweenColor();
					// Stopping restores the colour from before the pulse, which a conquest may have changed since.
					map.SendMessage("UpdateProvincesColor");
				}
				tweenedProvince = selected;
				if (tweenedProvince != null)
				{
					tweenedProvince.GetComponent<ProvinceObject>().StartTweenColor();
				}
			}
		}
	}

	private GameObject ShowDialog(string path)
	{
		NGUITools.Destroy(dialog);
		Messenger.Broadcast("OnBlockRaycast");
		dialog = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIParent"), Resources.Load<GameObject>(path));
		return dialog;
	}

	private void OnProvinceViewDialogEvent()
	{
		if (uiState.selectedProvince != null)
		{
			ShowProvinceView(uiState.selectedProvince);
		}
	}

	public void ShowProvinceView(Province province)
	{
		uiState.selectedProvince = province;
		ProvinceViewDialog view = ShowDialog("Prefabs/Game/ProvinceViewDialog").GetComponent<ProvinceViewDialog>();
		view.communicationManager = communicationManager;
		view.SetProvinceModel(province, gameState, province._provinceState._ownerId == gameMetaInfo.nationID);
	}

	private void OnUnitMoveViewEvent()
	{
		Army army = uiState.selectedArmy;
		if (army == null)
		{
			return;
		}
		ArmyMoveView view = ShowDialog("Prefabs/Game/ArmyMoveView").GetComponent<ArmyMoveView>();
		view.SetGameState(gameState);
		view.ShowInfantrySlider(UnitCount(army, Unit_t.UNIT_INFANTRY()) > 0);
		view.SetInitInfantryCount(UnitCount(army, Unit_t.UNIT_INFANTRY()));
		view.ShowTankSlider(UnitCount(army, Unit_t.UNIT_ARMOR()) > 0);
		view.SetInitTankCount(UnitCount(army, Unit_t.UNIT_ARMOR()));
		view.SetProvinceFrom(gameState.map.ProvinceWithId(army._locationId)._name);
		view.SetProvinceTo(uiState.targetProvince._name);
		PresentTopicOnce("move_units2");
	}

	private void OnUnitAttackViewEvent()
	{
		Army army = uiState.selectedArmy;
		if (army == null)
		{
			return;
		}
		GameObject obj = ShowDialog("Prefabs/Game/ArmyAttackView");
		obj.GetComponent<MeshToNGUIArmyView>().testObj = map.GetSelectedProvinceObject(uiState.targetProvince._uid).transform.FindChild("Area").gameObject;
		ArmyAttackView view = obj.GetComponent<ArmyAttackView>();
		view.SetGameState(gameState);
		view.ShowInfantrySlider(UnitCount(army, Unit_t.UNIT_INFANTRY()) > 0);
		view.SetInitInfantryCount(UnitCount(army, Unit_t.UNIT_INFANTRY()));
		view.ShowTankSlider(UnitCount(army, Unit_t.UNIT_ARMOR()) > 0);
		view.SetInitTankCount(UnitCount(army, Unit_t.UNIT_ARMOR()));
		view.SetProvinceFrom(gameState.map.ProvinceWithId(army._locationId)._name);
		view.SetProvinceTo(uiState.targetProvince._name);
	}

	private int UnitCount(Army army, int unitType)
	{
		int count = 0;
		foreach (Unit unit in army._units.Values)
		{
			if (unit._unitType == unitType)
			{
				count += unit._size;
			}
		}
		return count;
	}

	/// <summary>
	/// A move and an attack are the same order: the chosen troops march to the target, and fight
	/// there when it belongs to another nation.
	/// </summary>
	private void OnArmyMove(int infantry, int tanks, bool forcedMarch)
	{
		Army army = uiState.selectedArmy;
		if (army == null)
		{
			return;
		}
		Action action = ArmyAction.ArmyActionWithArmy(army._unitId, uiState.targetProvince._uid, infantry, tanks, forcedMarch);

		ArrayList stateTypes = new ArrayList();
		stateTypes.Add(GameStateType.STATE_TYPE_ARMY);
		stateTypes.Add(GameStateType.STATE_TYPE_PROVINCE_STATE);
		stateTypes.Add(GameStateType.STATE_TYPE_INVENTORY);
		ArrayList stateHashes = new ArrayList();
		stateHashes.Add(gameState.HashForStateId(GameStateType.STATE_TYPE_ARMY));
		stateHashes.Add((long)army._locationId);
		stateHashes.Add(gameState.HashForStateId(GameStateType.STATE_TYPE_PREMIUM));

		communicationManager.AddUserAction(action, Localization.Instance.Get("Could not move army from %@.", gameState.map.ProvinceWithId(army._locationId)._name), stateTypes, stateHashes);
		uiState.selectedArmy = null;
		uiState.targetProvince = null;
		PresentTopicOnce("move_unit_started");
	}

	/// <summary>
	/// A production that has run out asks for the province and the armies it may have raised.
	/// </summary>
	private void OnTriggerProvinceUpdate(Province province)
	{
		communicationManager.AddUpdateRequest(new UpdateGameStateAction(GameStateType.STATE_TYPE_PROVINCE_STATE, province._uid), "OnActionUpdate");
		communicationManager.AddUpdateRequest(new UpdateGameStateAction(GameStateType.STATE_TYPE_ARMY, gameState.HashForStateId(GameStateType.STATE_TYPE_ARMY)), "OnActionUpdate");
	}

	private void OnProvinceListViewDialogEvent()
	{
		OpenMenu(ApplicationController.Instance.provinceListMenu.GetComponent<ProvinceListViewController>());
	}

	private void OnDiplomacyViewDialogEvent()
	{
		OpenMenu(ApplicationController.Instance.diplomacyMenu.GetComponent<DiplomacyViewController>());
	}

	/// <summary>
	/// Puts the map on the menu stack under the view, as ProvinceViewDialog does for the shop, so
	/// that going back from it returns to the map. Without a view only the map goes on the stack.
	/// </summary>
	private void OpenMenu(ViewController view)
	{
		if (!MenuView.Instance.isTweenEnd)
		{
			return;
		}
		NGUITools.Destroy(dialog);
		EmptyViewController emptyViewController = GetComponent<EmptyViewController>();
		emptyViewController.viewObject = ApplicationController.Instance.gameUIMenu;
		MenuView.Instance.menuStack.Push(emptyViewController);
		MenuView.Instance.TweenMapIn();
		ApplicationController.Instance.PushView(view);
	}

	private void OnShowCommunication()
	{
		NGUITools.SetActive(ApplicationController.Instance.gameUIMenu.transform.FindChild("Communication").gameObject, true);
	}

	private void OnHideCommunication()
	{
		NGUITools.SetActive(ApplicationController.Instance.gameUIMenu.transform.FindChild("Communication").gameObject, false);
	}

	private void OnGoldDollarsChanged(string goldDollars)
	{
		ApplicationController.Instance.gameUIMenu.transform.FindChild("GoldLabel").GetComponent<UILabel>().text = Localization.Instance.Get("%1$d GOLD-$", UserManager.Instance.goldmarks);
	}
}
