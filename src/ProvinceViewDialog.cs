/*
 * Province detail dialog for a Unity and NGUI map game. It shows the owner and province names, the
 * factory and fortress upgrade levels, and the running production with a live progress bar,
 * countdown and speed-up price, and it lets the user change, queue or speed up production. Awake
 * caches the child widgets. SetProvinceModel must then supply the province and game state; it
 * starts a coroutine that repaints the tiles every 0.1 s, while Update advances the bar each frame
 * from the times SetProduction stores. Input arrives as Messenger events registered in OnEnable,
 * and production changes are applied to the local ProvinceState before being queued on
 * communicationManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Expects the child hierarchy looked up by path in Awake. FindChild returns null for a missing
/// path, so a renamed child makes the following GetComponent call throw.
/// </summary>
public class ProvinceViewDialog : MonoBehaviour
{
	private GameObject playerNameObject;
	private UILabel playerName;

	//Factory
	private GameObject factory;
	private UIWidget factoryContainer;
	private UILabel factoryLevel;
	private UIProgressBar factoryProgress;
	private UIButton factoryButton;
	private GameObject factoryActiveBackground;
	private UISprite factoryStatus;
	private UILabel factoryQueue;

	//Fortress
	private GameObject fortress;
	private UIWidget fortressContainer;
	private UILabel fortressLevel;
	private UIProgressBar fortressProgress;
	private UIButton fortressButton;
	private GameObject fortressActiveBackground;
	private UISprite fortressStatus;
	private UILabel fortressQueue;

	//ProductionStatus
	private GameObject provinceProgressBar;
	private UIProgressBar provinceBar;

	//Infantry
	private GameObject infantry;
	private UIWidget infantryContainer;
	private UIButton infantryButton;
	private GameObject infantryActiveBackground;
	private UISprite infantryStatus;
	private UILabel infantryQueue;

	//Tank
	private GameObject tank;
	private UIWidget tankContainer;
	private UIButton tankButton;
	private GameObject tankActiveBackground;
	private UISprite tankStatus;
	private UILabel tankQueue;



	private GameObject provinceNameObj;
	private UILabel provinceName;
	/// <summary>
	/// The province on display. It is replaced by next/previous navigation and re-fetched by uid in
	/// OnStateChanged, and nearly every method reads it, so it must be set through SetProvinceModel
	/// before anything else runs.
	/// </summary>
	public Province currentProvModel;
	/// <summary>
	/// The game state held by the dialog. The navigation methods declare a local ProvinceState with
	/// the same name, so inside them the field is reached as this.currentState.
	/// </summary>
	private GameState currentState;

	private UILabel timeLabel;
	/// <summary>
	/// Gates the per-frame progress code in Update. SetProduction clears it and sets it again on
	/// every coroutine tick, and Update clears it once the bar reaches 1.
	/// </summary>
	private bool isProduction;
	private float progressBarValue;
	/// <summary>
	/// Whole seconds since the Unix epoch. startTime and endTime are server millisecond times
	/// divided by 1000 and shifted by the estimated lag.
	/// </summary>
	private long currentTime;
	private long startTime;
	private long endTime;
	private UILabel priceLabel;
	
	public CommunicationManager communicationManager;

	private UIButton helpButton;

	private MapViewController mapViewController;
	private float cameraSize;
	private UISprite nameBackground;
	
	/// <summary>
	/// Minimum factory upgrade condition at which the tank tile is enabled for the local player's
	/// own province.
	/// </summary>
	private int FACTORY_TANK_LEVEL = 20;
	
	/// <summary>
	/// Price in whole units taken from premium offer 239, rounded up, and compared with the
	/// player's goldmarks.
	/// </summary>
	private int price;
	/// <summary>
	/// Production remembered between showing a confirmation dialog and its callback event, which
	/// takes no arguments.
	/// </summary>
	private Province_production_t selectedProduction;

	/// <summary>
	/// Localized words inserted into the status label, such as "Fortress" and "Building". Both are
	/// emptied when no production is set.
	/// </summary>
	private string building = string.Empty;
	private string action = string.Empty;

	/// <summary>
	/// Runs before OnEnable and before SetProvinceModel. It only resolves widgets and puts every
	/// tile into its idle look, with no highlight, the not-active status sprite, a hidden queue
	/// label and a hidden progress bar.
	/// </summary>
	void Awake()
	{
		nameBackground = transform.FindChild("ProvinceWindowBackground/PlayerNameBackground").GetComponent<UISprite>();
		
		playerNameObject = transform.FindChild("ProvinceWindowBackground/PlayerNameBackground/PlayerName").gameObject;
		playerName = playerNameObject.GetComponent<UILabel>();
		provinceNameObj = transform.FindChild("ProvinceWindowBackground/ProvinceName").gameObject;
		provinceName = provinceNameObj.GetComponent<UILabel>();
		//Factory
		factory = transform.FindChild("FactoryWindow").gameObject;
		factoryContainer = factory.GetComponent<UIWidget>();
		factoryLevel = factory.transform.FindChild("LevelCount").GetComponent<UILabel>();
		factoryProgress = factory.transform.FindChild("ProgressBar").GetComponent<UIProgressBar>();
		factoryButton = factory.transform.FindChild("Front").GetComponent<UIButton>();
		factoryActiveBackground = factory.transform.FindChild("ActiveBackground").gameObject;
		NGUITools.SetActive(factoryActiveBackground, false);
		factoryStatus = factory.transform.FindChild("Status").GetComponent<UISprite>();
		factoryStatus.spriteName = "Province_button_production_not_active";

		factoryQueue = factory.transform.FindChild("Queue").GetComponent<UILabel>();
		NGUITools.SetActive(factoryQueue.gameObject, false);

		//Fortress
		fortress = transform.FindChild("FortressWindow").gameObject;
		fortressContainer = fortress.GetComponent<UIWidget>();
		fortressLevel = fortress.transform.FindChild("LevelCount").GetComponent<UILabel>();
		fortressProgress = fortress.transform.FindChild("ProgressBar").GetComponent<UIProgressBar>();
		fortressButton = fortress.transform.FindChild("Front").GetComponent<UIButton>();
		fortressActiveBackground = fortress.transform.FindChild("ActiveBackground").gameObject;
		NGUITools.SetActive(fortressActiveBackground, false);
		fortressStatus = fortress.transform.FindChild("Status").GetComponent<UISprite>();
		fortressStatus.spriteName = "Province_button_production_not_active";

		fortressQueue = fortress.transform.FindChild("Queue").GetComponent<UILabel>();
		NGUITools.SetActive(fortressQueue.gameObject, false);

		//Infantry
		infantry = transform.FindChild("InfantryWindow").gameObject;
		infantryContainer = infantry.GetComponent<UIWidget>();
		infantryButton = infantry.transform.FindChild("Front").GetComponent<UIButton>();
		infantryActiveBackground = infantry.transform.FindChild("ActiveBackground").gameObject;
		NGUITools.SetActive(infantryActiveBackground, false);
		infantryStatus = infantry.transform.FindChild("Status").GetComponent<UISprite>();
		infantryStatus.spriteName = "Province_button_production_not_active";

		infantryQueue = infantry.transform.FindChild("Queue").GetComponent<UILabel>();
		NGUITools.SetActive(infantryQueue.gameObject, false);

		//Tank
		tank = transform.FindChild("TankWindow").gameObject;
		tankContainer = tank.GetComponent<UIWidget>();
		tankButton = tank.transform.FindChild("Front").GetComponent<UIButton>();
		tankActiveBackground = tank.transform.FindChild("ActiveBackground").gameObject;
		NGUITools.SetActive(tankActiveBackground, false);
		tankStatus = tank.transform.FindChild("Status").GetComponent<UISprite>();
		tankStatus.spriteName = "Province_button_production_not_active";

		tankQueue = tank.transform.FindChild("Queue").GetComponent<UILabel>();
		NGUITools.SetActive(tankQueue.gameObject, false);

		//Production Container
		provinceProgressBar = transform.FindChild("StatusProgressBar").gameObject;
		provinceBar = provinceProgressBar.GetComponent<UIProgressBar>();
		timeLabel = provinceProgressBar.transform.FindChild("RestTime").GetComponent<UILabel>();
		NGUITools.SetActive(provinceProgressBar, false);
		
		// Uses Find with a nested path, below the progress bar object resolved just above.
		priceLabel = provinceProgressBar.transform.Find("PremiumButton/Price").GetComponent<UILabel>();

		helpButton = transform.FindChild("HelpInfoButton").GetComponent<UIButton>();
	}

	/// <summary>
	/// Moves to the owner's next province in the enumeration order of _provinceStates and wraps to
	/// the first one after the last. For example, if the owner's provinces come out as A, B, C,
	/// then B leads to C and C leads to A because preChoosen stays null.
	/// </summary>
	void OnNextButtonPressed()
	{
		// This local shadows the GameState field. It holds the current province's ProvinceState,
		// whose owner id picks the provinces to cycle through.
		ProvinceState currentState = currentProvModel._provinceState;
		int playerId = currentState._ownerId;
		int currentId = currentProvModel._uid;
		
		ProvinceState firstFound = null;
		ProvinceState preChoosen = null;
		bool foundCurrent = false;

		foreach(ProvinceState gameState in this.currentState.mapState._provinceStates.Values)
		{
			if(gameState._ownerId == playerId)
			{
				if(firstFound == null)
				{
					firstFound = gameState;
				}
				// Tested before the location match, so the current province itself is never
				// picked; the owned province after the match is taken and the loop stops.
				if(foundCurrent)
				{
					preChoosen = gameState;
					break;
				}
				if(gameState._locationId == currentId)
				{	
					foundCurrent = true;
				}
			}
		}
				
		int nextProvince = firstFound._locationId;
		if(preChoosen != null)
		{
			nextProvince = preChoosen._locationId;
		}
			
		// If the location id has no entry in the map, currentProvModel stays the same and the
		// camera re-centers on it.
		if (this.currentState.map._provinces.ContainsKey(nextProvince))
		{
			currentProvModel = this.currentState.map._provinces[nextProvince];
		}
		
		mapViewController.uiState.selectedProvince = currentProvModel;

		Transform transform = mapViewController.map.GetSelectedProvinceObject(currentProvModel._uid).transform.FindChild("Area");
		// The camera move is broadcast only while the menu camera tween is not in. The broadcast
		// passes the centre and height of the province's Area renderer bounds.
		if(MenuView.Instance.isTweenCameraIn == false)
		{
			Messenger<Vector3, float, float>.Broadcast("OnMoveZoomTo", transform.renderer.bounds.center, 
			                                                           transform.renderer.bounds.size.y, 
			                                                           0.2f);
		}
		else
		{}

		GetComponent<MeshToNGUIProvinceView>().isInit = false;
	}

	/// <summary>
	/// Mirror of OnNextButtonPressed. With owned provinces A, B, C, current B gives preFound A and
	/// stops. Current A leaves preFound null, sets foundCurrent, and lets lastProvince run on to C,
	/// so the choice wraps to the end.
	/// </summary>
	void OnPreviousButtonPressed()
	{
		ProvinceState currentState = currentProvModel._provinceState;
		int playerId = currentState._ownerId;
		int currentId = currentProvModel._uid;
		ProvinceState preFound = null;
		// Starts at the current province's state, so an owner with a single province stays on it.
		ProvinceState lastProvince = currentState;
		bool foundCurrent = false;
		foreach(ProvinceState gameState in this.currentState.mapState._provinceStates.Values)
		{
			if(gameState._ownerId == playerId)
			{
				if(foundCurrent)
				{
					lastProvince = gameState;
				}
				if(gameState._locationId == currentId)
				{
					if(preFound != null)
					{
						break;
					}
					else
					{
						foundCurrent = true;
					}
				}
				// Updated after the match test, so when the loop breaks preFound holds the owned
				// province just before the current one.
				if(!foundCurrent)
				{
					preFound = gameState;
				}
			}
		}

		int nextProvince = lastProvince._locationId;
		if(preFound != null)
		{
			nextProvince = preFound._locationId;
		}
		
		if (this.currentState.map._provinces.ContainsKey(nextProvince))
		{
			currentProvModel = this.currentState.map._provinces[nextProvince];
		}

		mapViewController.uiState.selectedProvince = currentProvModel;

		Transform transform = mapViewController.map.GetSelectedProvinceObject(currentProvModel._uid).transform.FindChild("Area");
		if(MenuView.Instance.isTweenCameraIn == false)
		{
			Messenger<Vector3, float, float>.Broadcast("OnMoveZoomTo", transform.renderer.bounds.center, 
			                                                           transform.renderer.bounds.size.y, 
			                                                           0.2f);
		}
		else
		{}

		GetComponent<MeshToNGUIProvinceView>().isInit = false;
	}

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable with the same name and handler,
	/// so a disabled dialog receives no events.
	/// </summary>
	void OnEnable()
	{
		Messenger<GameState, GameStateType>.AddListener("OnStateChanged", OnStateChanged);
		
		Messenger.AddListener("OpenStoreOnProvinceView", OpenStoreOnProvinceView);

		Messenger.AddListener("OnShowProvinceInfoDialog", OnShowProvinceInfoDialog);

		Messenger.AddListener("OnInfantryQuestion", OnInfantryQuestion);
		Messenger.AddListener("OnTankQuestion", OnTankQuestion);
		Messenger.AddListener("OnFabricQuestion", OnFabricQuestion);
		Messenger.AddListener("OnFortressQuestion", OnFortressQuestion);

		Messenger.AddListener("OnNextButtonPressed", OnNextButtonPressed);
		Messenger.AddListener("OnPreviousButtonPressed", OnPreviousButtonPressed);

		Messenger.AddListener("ChangeProductionOfProvinceToProduction", ChangeProductionOfProvinceToProduction);
		Messenger.AddListener("ChangeProductionOfProvinceToProductionIfPayable", ChangeProductionOfProvinceToProductionIfPayable);
	}
	
	void OnDisable()
	{
		Messenger<GameState, GameStateType>.RemoveListener("OnStateChanged", OnStateChanged);

		Messenger.RemoveListener("OpenStoreOnProvinceView", OpenStoreOnProvinceView);

		Messenger.RemoveListener("OnShowProvinceInfoDialog", OnShowProvinceInfoDialog);

		Messenger.RemoveListener("OnInfantryQuestion", OnInfantryQuestion);
		Messenger.RemoveListener("OnTankQuestion", OnTankQuestion);
		Messenger.RemoveListener("OnFabricQuestion", OnFabricQuestion);
		Messenger.RemoveListener("OnFortressQuestion", OnFortressQuestion);
		
		Messenger.RemoveListener("OnNextButtonPressed", OnNextButtonPressed);
		Messenger.RemoveListener("OnPreviousButtonPressed", OnPreviousButtonPressed);

		Messenger.RemoveListener("ChangeProductionOfProvinceToProduction", ChangeProductionOfProvinceToProduction);
		Messenger.RemoveListener("ChangeProductionOfProvinceToProductionIfPayable", ChangeProductionOfProvinceToProductionIfPayable);
	}

	/// <summary>
	/// Runs only while a production is shown. The fraction elapsed uses a millisecond clock, so the
	/// bar moves smoothly, while the countdown uses whole seconds. With start 1000, end 1060 and a
	/// clock of 1030.5 s, the bar is 30.5/60, about 0.508, and 30 s remain.
	/// </summary>
	void Update()
	{
		if(currentState != null && currentState.mapState != null && isProduction == true)
		{
			//check the time remaining till event is done
			currentTime = ToUnixTimestamp(DateTime.UtcNow); 
			
			var range = endTime - startTime;
			var time_now = ToUnixTimestampMSec(DateTime.UtcNow);
			
			// Turns milliseconds into fractional seconds, in the same unit as startTime and
			// endTime.
			double lagFreeTime = ((double)time_now / 1000);
			var fromStart = lagFreeTime - startTime;
			var remaining = endTime - currentTime;
			// Clamped so the countdown and the price never go negative once the end time has
			// passed.
			if(remaining <= 0)
			{
				remaining = 0;
			}
			
			var rangeDouble = (double)range;
			if(rangeDouble == 0.0)
			{
				progressBarValue = 0.0f;
			}
			else
			{
				progressBarValue = (float)(fromStart / rangeDouble);
			}
			// Also covers a zero range and a start time still in the future. Values above 1 are
			// left for the completion test below.
			if(progressBarValue < 0.001f)
			{
				progressBarValue = 0.001f;
			}
			provinceBar.value = progressBarValue;

			// An event time of zero means no schedule has arrived yet, for example right after
			// ChangeProductionOfProvince reset it locally, so a "Starting" text is shown in place
			// of a countdown.
			if(currentProvModel._provinceState._productionEventTime == 0)
			{
				timeLabel.text = Localization.Instance.Get("Starting %1$@ %2$@...", building, action);
			}
			else
			{
				//if done, send request to server
				if(provinceBar.value >= 1.0)
				{
					// Requests a refresh of this province, and clearing isProduction stops this
					// code until the next coroutine tick runs SetProduction again.
					Messenger<Province>.Broadcast("OnTriggerProvinceUpdate", currentProvModel);
					isProduction = false;
					timeLabel.text = Localization.Instance.Get("%@ available soon...", building);
				}
				else
				{
					GetTimeFormatedString(remaining);
					UpdatePrice(remaining);
				}
			}
		}
	}

	/// <summary>
	/// Formats the remaining seconds with no zero padding. 3725 becomes "1h 2m 5s", 125 becomes "2m
	/// 5s" and 59 becomes "59s". TotalHours is used so that 25 hours shows as 25h and does not wrap
	/// into days.
	/// </summary>
	void GetTimeFormatedString(long time)
	{
		TimeSpan t = TimeSpan.FromSeconds( time );
		
		string answer = null;
		if((int)t.TotalHours > 0)
		{
			answer = string.Format("{0:D1}h {1:D1}m {2:D1}s", 
			                       (int)t.TotalHours, 
			                       t.Minutes,
			                       t.Seconds);
			string str = Localization.Instance.Get("Time left: %@", answer);
			this.timeLabel.text = str;
		}
		else if(t.Minutes > 0)
		{
			answer = string.Format("{0:D1}m {1:D1}s", 
			                       t.Minutes,
			                       t.Seconds);
			string str = Localization.Instance.Get("Time left: %@", answer);
			this.timeLabel.text = str;
		}
		else
		{
			answer = string.Format("{0:D1}s",
			                       t.Seconds);
			string str = Localization.Instance.Get("Time left: %@", answer);
			this.timeLabel.text = str;
		}
	}

	void SetProvinceName()
	{
		provinceName.text = currentProvModel._name;
	}
	
	/// <summary>
	/// Puts all four tiles back into their idle look and clears isProduction, so SetProduction can
	/// then light up at most one tile.
	/// </summary>
	void SetAllProductionsNotActive()
	{
		NGUITools.SetActive(factoryActiveBackground, false);
		NGUITools.SetActive(fortressActiveBackground, false);
		NGUITools.SetActive(infantryActiveBackground, false);
		NGUITools.SetActive(tankActiveBackground, false);

		factoryStatus.spriteName = "Province_button_production_not_active";
		fortressStatus.spriteName = "Province_button_production_not_active";
		infantryStatus.spriteName = "Province_button_production_not_active";
		tankStatus.spriteName = "Province_button_production_not_active";
		
		NGUITools.SetActive(factoryQueue.gameObject, false);
		NGUITools.SetActive(fortressQueue.gameObject, false);
		NGUITools.SetActive(infantryQueue.gameObject, false);
		NGUITools.SetActive(tankQueue.gameObject, false);

		isProduction = false;
	}

	/// <summary>
	/// Runs every 0.1 s from the coroutine. _production is an int compared with the enum values,
	/// and -1 means no production. Any other unmatched value also leaves isProduction false, so the
	/// bar is hidden at the end.
	/// </summary>
	void SetProduction()
	{
		SetAllProductionsNotActive();

		if(currentProvModel._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS)
		{
			NGUITools.SetActive(fortressActiveBackground, true);
			NGUITools.SetActive(fortressQueue.gameObject, true);
			// Shows the number of orders including the running one, so a _productionRepetition of
			// 2 is displayed as "x3".
			fortressQueue.text = String.Format("x{0:D1}", currentProvModel._provinceState._productionRepetition+1);
			fortressStatus.spriteName = "Province_button_production_active";
			isProduction = true;

			// Server times are in milliseconds. The estimated lag is also divided by 1000 and
			// added, so the window is kept in seconds on the local clock.
			startTime = currentProvModel._provinceState._productionEventStartTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			endTime = currentProvModel._provinceState._productionEventTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			currentTime = ToUnixTimestamp(DateTime.UtcNow); 
			building = Localization.Instance.Get("Fortress");
			action = Localization.Instance.Get("Building");
		}
		else if(currentProvModel._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY)
		{
			NGUITools.SetActive(factoryActiveBackground, true);
			NGUITools.SetActive(factoryQueue.gameObject, true);
			factoryQueue.text = String.Format("x{0:D1}", currentProvModel._provinceState._productionRepetition+1);
			factoryStatus.spriteName = "Province_button_production_active";
			isProduction = true;

			startTime = currentProvModel._provinceState._productionEventStartTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			endTime = currentProvModel._provinceState._productionEventTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			currentTime = ToUnixTimestamp(DateTime.UtcNow);
			building = Localization.Instance.Get("Factory");
			action = Localization.Instance.Get("Building");
		}
		else if(currentProvModel._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY)
		{
			NGUITools.SetActive(infantryActiveBackground, true);
			NGUITools.SetActive(infantryQueue.gameObject, true);
			infantryQueue.text = String.Format("x{0:D1}", currentProvModel._provinceState._productionRepetition+1);
			infantryStatus.spriteName = "Province_button_production_active";
			isProduction = true;

			startTime = currentProvModel._provinceState._productionEventStartTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			endTime = currentProvModel._provinceState._productionEventTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			currentTime = ToUnixTimestamp(DateTime.UtcNow); 
			building = Localization.Instance.Get("Infantry");
			action = Localization.Instance.Get("Training");
		}
		else if(currentProvModel._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
		{
			NGUITools.SetActive(tankActiveBackground, true);
			NGUITools.SetActive(tankQueue.gameObject, true);
			tankQueue.text = String.Format("x{0:D1}", currentProvModel._provinceState._productionRepetition+1);
			tankStatus.spriteName = "Province_button_production_active";
			isProduction = true;

			startTime = currentProvModel._provinceState._productionEventStartTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			endTime = currentProvModel._provinceState._productionEventTime/1000 + 
						DateExtension.EstimatedLag()/1000;
			currentTime = ToUnixTimestamp(DateTime.UtcNow); 
			building = Localization.Instance.Get("Tank");
			action = Localization.Instance.Get("Production");
		}
		else if(currentProvModel._provinceState._production == -1)
		{
			NGUITools.SetActive(provinceProgressBar, false);
			building = string.Empty;
			action = string.Empty;
		}

		// The bar is reset only on the change from hidden to shown, so the progress written by
		// Update is not overwritten on every tick. The floor below always turns the 0 into 0.01.
		if(isProduction == true && provinceProgressBar.activeInHierarchy == false)
		{
			NGUITools.SetActive(provinceProgressBar, true);
			progressBarValue = 0.0f;
			if(progressBarValue < 0.01f)
			{
				progressBarValue = 0.01f;
			}
			provinceBar.value = progressBarValue;
		}
		else if(isProduction == false)
		{
			NGUITools.SetActive(provinceProgressBar, false);
		}
	}
	
	private void SetPlayerName(string uName)
	{
		if(playerName != null)
		{
			playerName.text = uName;
		}
		else
		{}
	}

	/// <summary>
	/// Resets both levels and disables the tank tile, then fills them from the upgrades; a
	/// condition of 0 or less keeps the zero. A factory condition of 35 gives the label "35" and a
	/// bar of 0.35. The tank tile is enabled again only at 20 or more and only when the province
	/// belongs to the local player's nation.
	/// </summary>
	private void SetUpgradesLevels()
	{
		factoryLevel.text = "0";
		fortressLevel.text = "0";
		factoryProgress.value = 0;
		fortressProgress.value = 0;

		DeactivateTankButton();

		foreach(KeyValuePair<int, ProvinceUpgrade> upgrade  in currentProvModel._provinceState._upgrades)
		{
			if(upgrade.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FACTORY_LEVEL)
			{
				if(upgrade.Value._condition > 0)
				{
					factoryLevel.text = upgrade.Value._condition.ToString();
					float progressVal = (float)upgrade.Value._condition;
					factoryProgress.value = progressVal/100.0f;

					if(upgrade.Value._condition >= FACTORY_TANK_LEVEL && currentProvModel._provinceState._ownerId == currentState.gameMetaInfo.nationID)
					{
						ActivateTankButton();
					}
				}
			}
			else if(upgrade.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS_LEVEL)
			{
				if(upgrade.Value._condition > 0)
				{
					fortressLevel.text = upgrade.Value._condition.ToString();
					float progressVal = (float)upgrade.Value._condition;
					fortressProgress.value = progressVal/100.0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Repaints every 0.1 s until stopped. It is started and stopped by its string name, which
	/// StopCoroutine(string) requires in order to find it.
	/// </summary>
	private IEnumerator UpdateCoroutine()
	{
		while(true)
		{
			UpdateView();
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void UpdateView()
	{
		SetUpgradesLevels();
		SetProduction();
		SetProvinceName();
	}

	private void DeactivateTankButton()
	{
		tankButton.collider.enabled = false;
		tankContainer.alpha = 0.5f;
	}

	private void ActivateTankButton()
	{
		tankButton.collider.enabled = true;
		tankContainer.alpha = 1.0f;
	}

	private void DeactivateAllButtons()
	{
		factoryButton.collider.enabled = false;
		factoryContainer.alpha = 0.5f;
		
		fortressButton.collider.enabled = false;
		fortressContainer.alpha = 0.5f;
		
		infantryButton.collider.enabled = false;
		infantryContainer.alpha = 0.5f;
		
		DeactivateTankButton();
	}

	private void StartUpdateCoroutine()
	{
		StartCoroutine("UpdateCoroutine");
	}
	
	private void StopUpdateCoroutine()
	{
		StopCoroutine("UpdateCoroutine");
	}
	
	/// <summary>
	/// Stops the repaint loop while the application is paused and restarts it on resume.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			StopUpdateCoroutine();
		}
		else
		{
			StartUpdateCoroutine();
		}
	}
	
	/// <summary>
	/// Main entry point, and it must follow Awake. The owner must have an entry in
	/// playerState._players. Non-owners get every tile disabled, and the tank tile is again handled
	/// by SetUpgradesLevels on each tick.
	/// </summary>
	public void SetProvinceModel(Province prov, GameState state, bool isUserOwner)
	{
		currentState = state;
		currentProvModel = prov;
		SetPlayerName(currentState.playerState._players[prov._provinceState._ownerId]._name);
		provinceName.text = currentProvModel._name;
		
		int tempColor = currentState.playerState._players[prov._provinceState._ownerId]._secondaryColor;
		// Unpacks a 0xRRGGBB int into an opaque color. For example, 0x3366CC gives (0.2, 0.4, 0.8,
		// 1).
		Color cColor = new Color((float)((tempColor >> 16) & 0xff) / 255.0f, 
							     (float)((tempColor >> 8)  & 0xff) / 255.0f, 
							     (float)((tempColor >> 0)  & 0xff) / 255.0f, 
							     1.0f);
		nameBackground.color = cColor;


		StartUpdateCoroutine();
		
		if(!isUserOwner)
		{
			DeactivateAllButtons();
		}
		
		// Tutorial topics are shown only on the player's own province. "province_build" is shown
		// first, and "closing" is shown later only once "move_unit_started" has also been shown.
		if(currentProvModel._provinceState._ownerId == this.currentState.gameMetaInfo.nationID)
		{
			if(TutorialController.Instance.HaveShownTopic("province_build") == false)
			{
				TutorialController.Instance.PresentTopic("province_build");
			}
			else if(TutorialController.Instance.HaveShownTopic("closing") == false &&
					TutorialController.Instance.HaveShownTopic("province_build") == true &&
					TutorialController.Instance.HaveShownTopic("move_unit_started") == true)
			{
				TutorialController.Instance.PresentTopic("closing");
			}
		}
		InitMapView();
	}

	/// <summary>
	/// Resolves mapViewController, which the next and previous handlers use afterwards, and centres
	/// the camera on the chosen province.
	/// </summary>
	private void InitMapView()
	{
		cameraSize = Camera.main.orthographicSize;
		GameObject go = GameObject.FindGameObjectWithTag("MapViewController");
		mapViewController = go.GetComponent<MapViewController>();

		Transform transform = mapViewController.map.GetSelectedProvinceObject(currentProvModel._uid).transform.FindChild("Area");
		if(MenuView.Instance.isTweenCameraIn == false)
		{
			Messenger<Vector3, float, float>.Broadcast("OnMoveZoomTo", transform.renderer.bounds.center, 
			                                                           transform.renderer.bounds.size.y, 
			                                                           0.2f);
		}
		else
		{}
	}
	
	/// <summary>
	/// Chooses between a confirmation and a direct change. A different production already running
	/// warns about lost effort. The same production with orders already queued asks for a paid
	/// order. Anything else, meaning no production or the same one with no queue, calls
	/// ChangeProductionOfProvince directly, which queues one free order. So clicking a running
	/// factory once gives repetition 1, and the next click asks for payment.
	/// </summary>
	private void AskChangeProductionInProvince(Province_production_t production)
	{
		if(!currentState.mapState._provinceStates.ContainsKey(currentProvModel._uid))
		{
			return;
		}
		ProvinceState provinceState = currentState.mapState._provinceStates[currentProvModel._uid];
		long currentTime = DateExtension.ToUnixTimestamp(DateTime.UtcNow) - DateExtension.EstimatedLag()/1000;
		long endTime = provinceState._productionEventTime/1000 + (long)currentState.mapState.serverLag;
		long startTime = provinceState._productionEventStartTime/1000 + (long)currentState.mapState.serverLag;
		long remaining = endTime - currentTime;
		long remainingFromStart = startTime - currentTime;
		if(provinceState._productionEventTime == 0)
		{
			remainingFromStart = 0;
		}
	
		if(provinceState._production != -1 && provinceState._production != (int)production)
		{
			this.selectedProduction = production;
			if(provinceState._productionRepetition > 0)
			{
				// string.Format with no arguments returns the text unchanged, and the text then
				// serves as the localization key.
				string text = string.Format("You will lose the effort already spent on the ongoing production as well as all queued orders.");
				// The last argument is the Messenger event that the dialog raises on confirmation.
				// It is handled in OnEnable, and the handler reads selectedProduction.
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get(text),
		                                                     	true, 
		                                                     	true, 
		                                                             "ChangeProductionOfProvinceToProduction");
			}
			else
			{
				string text = string.Format("You will lose the effort already spent on the ongoing production.");
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get(text),
		                                                     	true, 
		                                                     	true, 
		                                                             "ChangeProductionOfProvinceToProduction");
			}
		}	
		else
		if(provinceState._production != -1 && provinceState._production == (int)production 
			&& HaveRepetitions() && provinceState._productionRepetition > 0)
		{
			this.selectedProduction = production;
			
			// Premium offer whose price, rounded up (4.2 becomes 5), is quoted for an extra order.
			// If the offer is missing, the click does nothing.
			int OFFER_ID = 239;
			if(!currentState.premiumState.offers.ContainsKey(OFFER_ID))
			{
				return;
			}
			PremiumOffer offer = currentState.premiumState.offers[OFFER_ID];
			this.price = (int)Math.Ceiling(offer.price);
		
			InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("Queueing this additional order will cost %d Golddollar.", price),
		                                                     true, 
		                                                     true, 
		                                                             "ChangeProductionOfProvinceToProductionIfPayable");
		}
		else
		{
			this.ChangeProductionOfProvince(production);
		}
	}
	
	/// <summary>
	/// Maps each production type to its sound. Other values, including -1, play nothing.
	/// </summary>
	private void PlayProductionSound(Province_production_t production)
	{
		switch(production)
		{
		case Province_production_t.PROVINCE_PRODUCTION_FACTORY:
			SoundManager.Instance.PlayFactory();
			break;
		case Province_production_t.PROVINCE_PRODUCTION_FORTRESS:
			SoundManager.Instance.PlayFortress();
			break;
		case Province_production_t.PROVINCE_PRODUCTION_INFANTRY:
			SoundManager.Instance.PlayInfantryTraining();
			break;
		case Province_production_t.PROVINCE_PRODUCTION_TANK:
			SoundManager.Instance.PlayTankBuilding();
			break;
		}
	}

	/// <summary>
	/// Applies the change locally before sending it. A new production resets the times and the
	/// queue and is sent with zero repetitions, and the zero event time makes Update show
	/// "Starting". The same production raises the queue by one and sends the new count. Without a
	/// province state entry nothing happens.
	/// </summary>
	private void ChangeProductionOfProvince(Province_production_t production)
	{
		if(!currentState.mapState._provinceStates.ContainsKey(currentProvModel._uid))
		{
			return;
		}
		ProvinceState provinceState = currentState.mapState._provinceStates[currentProvModel._uid];

		if(provinceState._production != (int)production)
		{
			provinceState._production = (int)production;
			provinceState._productionEventStartTime = 0L;
			provinceState._productionEventTime = 0L;
			provinceState._productionRepetition = 0;

			ArrayList provinceIds = new ArrayList();
			provinceIds.Add(currentProvModel._uid);
			
			Action action = ProvinceAction.ProvinceActionWithProvinces(provinceIds, production, 0);

			ArrayList actionIds = new ArrayList();
			actionIds.Add(GameStateType.STATE_TYPE_PROVINCE_STATE);
			actionIds.Add(GameStateType.STATE_TYPE_INVENTORY);

			ArrayList actionHashs = new ArrayList();
			actionHashs.Add((long)provinceState._locationId);
			actionHashs.Add(currentState.HashForStateId(GameStateType.STATE_TYPE_PREMIUM));

			// The error text is localized with the province name, and the state-type list and hash
			// list are passed along with the action.
			communicationManager.AddUserAction(action, 
			                                   Localization.Instance.Get("Could not set another production in province %@.",
			                                                             currentProvModel._name), 
			                                   actionIds, 
			                                   actionHashs);
		}
		else
		if(HaveRepetitions())
		{	
			int repetitions = provinceState._productionRepetition + 1;
			provinceState._productionRepetition = repetitions;

			ArrayList provinceIds = new ArrayList();
			provinceIds.Add(currentProvModel._uid);
			
			Action action = ProvinceAction.ProvinceActionWithProvinces(provinceIds, production, repetitions);

			ArrayList actionIds = new ArrayList();
			actionIds.Add(GameStateType.STATE_TYPE_PROVINCE_STATE);
			actionIds.Add(GameStateType.STATE_TYPE_INVENTORY);
			
			ArrayList actionHashs = new ArrayList();
			actionHashs.Add((long)provinceState._locationId);
			actionHashs.Add(currentState.HashForStateId(GameStateType.STATE_TYPE_PREMIUM));
			
			communicationManager.AddUserAction(action, 
			                                   Localization.Instance.Get("Could not set another production in province %@.",
			                                                             currentProvModel._name), 
			                                   actionIds, 
			                                   actionHashs);
		}
		else
		{
			TriggerProvinceUpdate(provinceState._locationId);
		}
	}
	
	/// <summary>
	/// Queues a fetch of the province state for the given location id.
	/// </summary>
	private void TriggerProvinceUpdate(int uid)
	{
		this.communicationManager.AddUpdateRequest(new UpdateGameStateAction(GameStateType.STATE_TYPE_PROVINCE_STATE, 
		                                                                     uid), 
		                                           Localization.Instance.Get("Could not trigger update for province uid %d.",
		                                                                  uid));
	}

	/// <summary>
	/// Callback of the "lose effort" confirmation, using the production stored in
	/// AskChangeProductionInProvince.
	/// </summary>
	private void ChangeProductionOfProvinceToProduction()
	{
		ChangeProductionOfProvince(this.selectedProduction);
	}

	/// <summary>
	/// Callback of the paid-queue confirmation, which still checks the balance before changing
	/// anything.
	/// </summary>
	private void ChangeProductionOfProvinceToProductionIfPayable()
	{
		ChangeProductionOfProvinceIfPayable(this.selectedProduction);
	}

	/// <summary>
	/// Reads the price of offer 239 again at confirmation time. With enough goldmarks the order is
	/// queued; otherwise the shop is opened and this dialog closes.
	/// </summary>
	private void ChangeProductionOfProvinceIfPayable(Province_production_t production)
	{
		int OFFER_ID = 239;
		if(!currentState.premiumState.offers.ContainsKey(OFFER_ID))
		{
			return;
		}
		PremiumOffer offer = currentState.premiumState.offers[OFFER_ID];
		this.price = (int)Math.Ceiling(offer.price);
		
		if(UserManager.Instance.goldmarks >= this.price)
		{
			ChangeProductionOfProvince(production);
		}
		else
		{
			OpenStoreOnProvinceView();
		}
	}

	/// <summary>
	/// Returns true unconditionally, so every check of it takes the queueing path.
	/// </summary>
	private bool HaveRepetitions()
	{
		return true;
	}

	/// <summary>
	/// Tile handlers that pass the matching production type to the confirmation logic.
	/// </summary>
	private void OnFortressClicked()
	{
		AskChangeProductionInProvince(Province_production_t.PROVINCE_PRODUCTION_FORTRESS);
	}
	
	private void OnFactoryClicked()
	{
		AskChangeProductionInProvince(Province_production_t.PROVINCE_PRODUCTION_FACTORY);
	}

	private void OnInfantryClicked()
	{
		AskChangeProductionInProvince(Province_production_t.PROVINCE_PRODUCTION_INFANTRY);
	}

	private void OnTankClicked()
	{
		AskChangeProductionInProvince(Province_production_t.PROVINCE_PRODUCTION_TANK);
	}
	
	/// <summary>
	/// Takes the new state and looks up the displayed province again by uid, so the next coroutine
	/// tick paints fresh data.
	/// </summary>
	private void OnStateChanged(GameState state, GameStateType type)
	{
		currentState = state;
		currentProvModel = currentState.map.ProvinceWithId(currentProvModel._uid);
	}

	/// <summary>
	/// Destroys the whole dialog; OnDestroy then releases map input.
	/// </summary>
	void OnClick()
	{
		NGUITools.Destroy(gameObject);
	}
	
	void OnDestroy()
	{
		// DONT_REQUIRE_LISTENER lets the broadcast go out even when nothing is listening.
		Messenger.Broadcast("OnFreeMapInput", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// The epoch is built with the target's Kind, so passing DateTime.UtcNow gives UTC seconds.
	/// Convert.ToInt64 rounds to the nearest value with ties to even, so 1030.5 becomes 1030 and
	/// 1031.5 becomes 1032.
	/// </summary>
	public long ToUnixTimestamp(DateTime target)
	{
		var date = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
		var unixTimestamp = System.Convert.ToInt64((target - date).TotalSeconds);
		
		return unixTimestamp;
	}
	
	/// <summary>
	/// Same as ToUnixTimestamp but in milliseconds, which gives Update its fractional clock.
	/// </summary>
	public long ToUnixTimestampMSec(DateTime target)
	{
		var date = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
		var unixTimestamp = System.Convert.ToInt64((target - date).TotalMilliseconds);
		
		return unixTimestamp;
	}
	
	public DateTime ToDateTime(DateTime target, long timestamp)
	{
		var date = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
		return date.AddSeconds(timestamp);
	}

	/// <summary>
	/// Both production groups choose offer 191. The price is offer.price/100 multiplied by the
	/// hours remaining, rounded up, times 100, with a minimum of 100. For example, a price of 250
	/// with 5400 s left gives 2.5 × 1.5 = 3.75, then 4, then 400. With 600 s left it gives about
	/// 0.42, then 1, then 100.
	/// </summary>
	void UpdatePrice(long remaining)
	{
		if(!currentState.mapState._provinceStates.ContainsKey(currentProvModel._uid))
		{
			return;
		}
		ProvinceState provinceState = currentState.mapState._provinceStates[currentProvModel._uid];
		int OFFER_ID = 0;
		if(provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS || 
			provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY)
		{
			OFFER_ID = 191;
		}
		if(provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY || 
			provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
		{
			OFFER_ID = 191;
		}
		if(OFFER_ID > 0)
		{
			if(!currentState.premiumState.offers.ContainsKey(OFFER_ID))
			{
				return;
			}
			PremiumOffer offer = currentState.premiumState.offers[OFFER_ID];
			double rate = offer.price/100.0;
			rate *= ((double)remaining/3600.0);
			rate = System.Math.Ceiling(rate) * 100.0;
			if(rate < 100.0)
			{
				rate = 100.0;
			}
			int price = (int)(rate + 0.5);
			// The label doubles as storage, since OnSpeedupButtonPressed parses this text back to
			// decide whether the player can pay.
			this.priceLabel.text = price.ToString();
		}
	}

	/// <summary>
	/// Charges the figure currently shown on the label. If the balance is short, an info dialog
	/// offers the shop through the "OpenStoreOnProvinceView" event.
	/// </summary>
	private void OnSpeedupButtonPressed()
	{
		int price = System.Convert.ToInt32(this.priceLabel.text);
		if(UserManager.Instance.goldmarks >= price)
		{
			SpeedupProduction();
		}
		else
		{
			string text = Localization.Instance.Get("You don't have enough Golddollar. Please visit the shop, to buy more Golddollar.");
				InfoDialogViewController.Instance.ShowInfoWindow(text,
				                                                 true, 
				                                                 true, 
				                                                 "OpenStoreOnProvinceView");
		}
	}

	/// <summary>
	/// Buildings use offer 191 with type 179, and units use offer 192 with type 26. With no
	/// production the method returns before anything is sent. The premium sound plays before the
	/// action is queued.
	/// </summary>
	private void SpeedupProduction()
	{
		if(!currentState.mapState._provinceStates.ContainsKey(currentProvModel._uid))
		{
			return;
		}
		ProvinceState provinceState = currentState.mapState._provinceStates[currentProvModel._uid];
		if(provinceState._production == -1)
		{
			return;
		}

		int OFFER_ID = 0;
		int OFFER_TYPE = 0;
		if(provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS || 
			provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY)
		{
			OFFER_ID = 191;
			OFFER_TYPE = 179;
		}
		else
		if(provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY || 
		   provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
		{
			OFFER_ID = 192;
			OFFER_TYPE = 26;
		}
		PremiumAction action = PremiumAction.PremiumActionWithOfferId(OFFER_ID, OFFER_TYPE, currentProvModel._uid);
		
		ArrayList actionIds = new ArrayList();
		actionIds.Add(GameStateType.STATE_TYPE_PROVINCE_STATE);
		actionIds.Add(GameStateType.STATE_TYPE_ARMY);
		actionIds.Add(GameStateType.STATE_TYPE_INVENTORY);
		
		ArrayList actionHashs = new ArrayList();
		actionHashs.Add((long)provinceState._locationId);
		actionHashs.Add(currentState.HashForStateId(GameStateType.STATE_TYPE_ARMY));
		actionHashs.Add(currentState.HashForStateId(GameStateType.STATE_TYPE_PREMIUM));

		SoundManager.Instance.PlayPremiumSound();
		
		communicationManager.AddUserAction(action, 
		                                   Localization.Instance.Get("Could not speed-up production in province %@.", currentProvModel._name), 
		                                   actionIds, 
		                                   actionHashs);
	}

	/// <summary>
	/// Pushes an empty view holding the game menu onto the menu stack, tweens the map in, opens the
	/// shop, and then closes this dialog.
	/// </summary>
	private void OpenStoreOnProvinceView()
	{
		EmptyViewController emptyViewController = 
			GameObject.FindGameObjectWithTag("MapViewController").GetComponent<EmptyViewController>();
		
		emptyViewController.viewObject = ApplicationController.Instance.gameUIMenu;

		MenuView.Instance.menuStack.Push(emptyViewController);
		MenuView.Instance.TweenMapIn();

		ApplicationController.Instance.PushView(ShopViewController.Instance);
		OnClick();
	}
	
	/// <summary>
	/// The question handlers each open the matching info dialog with empty text.
	/// </summary>
	private void OnShowProvinceInfoDialog()
	{
		string text = string.Empty;
		InfoDialogViewController.Instance.ShowProvinceInfoDialog(text);
	}
		
	private void OnInfantryQuestion()
	{
		string text = string.Empty;
		InfoDialogViewController.Instance.ShowProvinceInfantryInfoDialog(text);
	}

	private void OnTankQuestion()
	{
		string text = string.Empty;
		InfoDialogViewController.Instance.ShowProvinceTankInfoDialog(text);
	}

	private void OnFabricQuestion()
	{
		string text = string.Empty;
		InfoDialogViewController.Instance.ShowProvinceFactoryInfoDialog(text);
	}

	private void OnFortressQuestion()
	{
		string text = string.Empty;
		InfoDialogViewController.Instance.ShowProvinceFortressInfoDialog(text);
	}

}
