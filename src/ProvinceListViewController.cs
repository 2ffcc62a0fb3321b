/*
 * Builds one row for each province whose owner id equals the player's nation id when the view is
 * about to appear, refreshes the rows once a second, and destroys them when it disappears. A
 * change that needs confirmation stores the province and production in fields and shows a dialog,
 * whose answer comes back as a Messenger message to the handlers registered in OnEnable. Every
 * change or speed-up goes out through SendAction. OnPreAppear must run first, since it finds the
 * map controller that the other methods read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lists the player's own provinces, one ProvinceListCell a row under the view's UITable, three
/// levels below this component as the cells expect. The rows' buttons change or queue production,
/// speed it up, or open the province view on the map; the rows refresh every second.
/// </summary>
public class ProvinceListViewController : ViewController
{
	/// <summary>
	/// Loaded once in Awake; every row is a child instantiated from it.
	/// </summary>
	private GameObject cellPrefab;
	private UITable table;
	/// <summary>
	/// Rows now shown; emptied in OnDisappear so the next appearance names rows from 000000 again.
	/// </summary>
	private List<ProvinceListCell> cells = new List<ProvinceListCell>();
	private MapViewController mapViewController;

	/// <summary>
	/// The pending choice, kept here because the dialog's answer reaches handlers that take no
	/// arguments.
	/// </summary>
	private Province selectedProvince;
	private Province_production_t selectedProduction;

	void Awake()
	{
		base.Awake();
		cellPrefab = (GameObject)Resources.Load("Prefabs/Game/ProvinceListCell");
		table = GetComponentInChildren<UITable>();
	}

	/// <summary>
	/// Every listener added here is removed in OnDisable, so a disabled list answers none of these
	/// messages.
	/// </summary>
	void OnEnable()
	{
		base.OnEnable();
		Messenger.AddListener("ChangeProductionOfListProvince", ChangeProduction);
		Messenger.AddListener("ChangeProductionOfListProvinceIfPayable", ChangeProductionIfPayable);
		Messenger.AddListener("OpenStoreOnProvinceList", OpenStore);
		Messenger.AddListener("OnProvinceListInfoButton", OnInfoButton);
	}

	void OnDisable()
	{
		base.OnDisable();
		Messenger.RemoveListener("ChangeProductionOfListProvince", ChangeProduction);
		Messenger.RemoveListener("ChangeProductionOfListProvinceIfPayable", ChangeProductionIfPayable);
		Messenger.RemoveListener("OpenStoreOnProvinceList", OpenStore);
		Messenger.RemoveListener("OnProvinceListInfoButton", OnInfoButton);
	}

	public override void OnPreAppear()
	{
		mapViewController = GameObject.FindGameObjectWithTag("MapViewController").GetComponent<MapViewController>();
		GameState gameState = mapViewController.gameState;
		foreach (Province province in gameState.map._provinces.Values)
		{
			if (province._provinceState._ownerId == gameState.gameMetaInfo.nationID)
			{
				GameObject obj = NGUITools.AddChild(table.gameObject, cellPrefab);
				// Zero-padded index, e.g. the twelfth row is named 000011, so name order matches
				// insertion order.
				obj.name = string.Format("{0:000000}", cells.Count);
				ProvinceListCell cell = obj.GetComponent<ProvinceListCell>();
				cell.selectedProvince = province;
				cell.InitButtons();
				cells.Add(cell);
			}
		}
		table.repositionNow = true;
		// Started by name so that StopCoroutine("UpdateCells") in OnDisappear can stop it.
		StartCoroutine("UpdateCells");
	}

	public override void OnDisappear()
	{
		// Stopped before the rows are destroyed so the refresh loop never touches a destroyed row.
		StopCoroutine("UpdateCells");
		foreach (ProvinceListCell cell in cells)
		{
			cell.RemoveButtons();
			NGUITools.Destroy(cell.gameObject);
		}
		cells.Clear();
		Messenger.Broadcast("OnFreeMapInput");
	}

	/// <summary>
	/// Rows read their widgets in Start, so the first refresh waits a frame.
	/// </summary>
	private IEnumerator UpdateCells()
	{
		while (true)
		{
			yield return null;
			foreach (ProvinceListCell cell in cells)
			{
				// Re-reads the province by uid from the current map, so the row shows the latest
				// data rather than the object it was built with.
				cell.selectedProvince = mapViewController.gameState.map.ProvinceWithId(cell.selectedProvince._uid);
				cell.UpdateView();
			}
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// The four production buttons differ only in the production kind they pass on.
	/// </summary>
	public void FortressButtonPressedOfProvince(Province province)
	{
		AskChangeProduction(province, Province_production_t.PROVINCE_PRODUCTION_FORTRESS);
	}

	public void FactoryButtonPressedOfProvince(Province province)
	{
		AskChangeProduction(province, Province_production_t.PROVINCE_PRODUCTION_FACTORY);
	}

	public void TankButtonPressedOfProvince(Province province)
	{
		AskChangeProduction(province, Province_production_t.PROVINCE_PRODUCTION_TANK);
	}

	public void InfantryButtonPressedOfProvince(Province province)
	{
		AskChangeProduction(province, Province_production_t.PROVINCE_PRODUCTION_INFANTRY);
	}

	/// <summary>
	/// As in the province view: switching a running production asks first, since its effort is
	/// lost; queueing another order of a queued production asks whether to pay for it.
	/// </summary>
	private void AskChangeProduction(Province province, Province_production_t production)
	{
		selectedProvince = province;
		selectedProduction = production;
		ProvinceState state = province._provinceState;
		// A production of -1 skips the warning. E.g. tank (1) running and factory (143) pressed:
		// warn of lost effort; tank pressed with two orders queued: ask to pay; tank pressed with
		// none queued: change at once.
		if (state._production != -1 && state._production != (int)production)
		{
			InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("You will lose the effort already spent on the ongoing production."), true, true, "ChangeProductionOfListProvince", string.Empty);
		}
		else if (state._production == (int)production && state._productionRepetition > 0)
		{
			InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Queueing this additional order will cost %d Golddollar.", QueuePrice()), true, true, "ChangeProductionOfListProvinceIfPayable", string.Empty);
		}
		else
		{
			ChangeProduction();
		}
	}

	private int QueuePrice()
	{
		// Offer 239's price rounded up, e.g. 2.3 becomes 3; a premium state without that offer
		// throws KeyNotFoundException.
		return (int)System.Math.Ceiling(mapViewController.gameState.premiumState.offers[239].price);
	}

	private void ChangeProductionIfPayable()
	{
		// On a shortfall the shop opens instead of sending anything.
		if (UserManager.Instance.goldmarks >= QueuePrice())
		{
			ChangeProduction();
		}
		else
		{
			OpenStore();
		}
	}

	/// <summary>
	/// A new production starts at once in the local state; the same production queues one more order.
	/// </summary>
	private void ChangeProduction()
	{
		GameState gameState = mapViewController.gameState;
		// The local province state is changed before the action is sent.
		ProvinceState state = gameState.mapState._provinceStates[selectedProvince._uid];
		int repetitions = 0;
		// E.g. the same production with two orders queued sends repetitions 3; a different
		// production sends 0 and clears its start and event times.
		if (state._production == (int)selectedProduction)
		{
			repetitions = state._productionRepetition + 1;
		}
		else
		{
			state._production = (int)selectedProduction;
			state._productionEventStartTime = 0L;
			state._productionEventTime = 0L;
		}
		state._productionRepetition = repetitions;

		ArrayList provinceIds = new ArrayList();
		provinceIds.Add(selectedProvince._uid);
		SendAction(ProvinceAction.ProvinceActionWithProvinces(provinceIds, selectedProduction, repetitions),
		           Localization.Instance.Get("Could not set another production in province %@.", selectedProvince._name),
		           selectedProvince);
	}

	public void SpeedupButtonPressedOfProvince(Province province, int price)
	{
		// Checked against the price the row passes; a shortfall only shows a dialog whose answer
		// opens the shop.
		if (UserManager.Instance.goldmarks < price)
		{
			InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("You don't have enough Golddollar. Please visit the shop, to buy more Golddollar."), true, true, "OpenStoreOnProvinceList", string.Empty);
			return;
		}
		// Buildings and units are sped up through different offers, as in the province view.
		int production = province._provinceState._production;
		bool isBuilding = production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS || production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY;
		SoundManager.Instance.PlayPremiumSound();
		// Fortress and factory take the first offer and type; any other production, even -1, takes
		// the second.
		SendAction(PremiumAction.PremiumActionWithOfferId(isBuilding ? 191 : 192, isBuilding ? 179 : 26, province._uid),
		           Localization.Instance.Get("Could not speed-up production in province %@.", province._name),
		           province);
	}

	private void SendAction(Action action, string errorMessage, Province province)
	{
		GameState gameState = mapViewController.gameState;
		// The two lists pair by position: the province uid with the province state, the army hash
		// with the army, the premium hash with the inventory.
		ArrayList stateTypes = new ArrayList();
		stateTypes.Add(GameStateType.STATE_TYPE_PROVINCE_STATE);
		stateTypes.Add(GameStateType.STATE_TYPE_ARMY);
		stateTypes.Add(GameStateType.STATE_TYPE_INVENTORY);
		ArrayList stateHashes = new ArrayList();
		stateHashes.Add((long)province._uid);
		stateHashes.Add(gameState.HashForStateId(GameStateType.STATE_TYPE_ARMY));
		stateHashes.Add(gameState.HashForStateId(GameStateType.STATE_TYPE_PREMIUM));
		mapViewController.communicationManager.AddUserAction(action, errorMessage, stateTypes, stateHashes);
	}

	private void OpenStore()
	{
		ApplicationController.Instance.PushView(ShopViewController.Instance);
	}

	private void OnInfoButton()
	{
		InfoDialogViewController.Instance.ShowProvinceListInfoDialog(string.Empty);
	}

	/// <summary>
	/// Back on the map with the province's view open.
	/// </summary>
	public void PushProvinceViewController(Province province)
	{
		ApplicationController.Instance.PopView();
		mapViewController.ShowProvinceView(province);
	}
}
