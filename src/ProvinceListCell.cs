/*
 * Shows one province's production state as a cell in a province list and forwards clicks on the
 * cell's buttons to the list controller. Start finds child widgets by path, labels each
 * ClickButton with a message name that ends in the province uid, and builds the owner colour.
 * InitButtons and RemoveButtons register and unregister Messenger handlers under those same names,
 * so selectedProvince must be set before any of the three run. UpdateView and UpdateViewWhenIdle
 * read the province's state from gameState and pass it, with the seconds left on production, to
 * SimpleUpdate. SimpleUpdate then sets button availability, production highlights, upgrade levels
 * and the speedup price.
 */
using UnityEngine;
using System.Collections;


public class ProvinceListCell : MonoBehaviour 
{
	/// <summary>
	/// Set from outside before Start runs; every message name and state lookup in this class is
	/// built from its _uid.
	/// </summary>
	public Province selectedProvince;
	public GameState gameState;

	public UIButton fortressButton;
	public UIButton factoryButton;
	public UIButton tankButton;
	public UIButton infantryButton;
	public UIButton speedupButton;
	public UILabel speedupLabel;
	/// <summary>
	/// Holds the last price SimpleUpdate computed and is sent with a speedup click; it keeps its
	/// old value whenever SimpleUpdate returns before pricing.
	/// </summary>
	public int speedupPrice;
	public GameObject background;
	/// <summary>
	/// Replaced in Start by the owner's secondary colour.
	/// </summary>
	public Color ownerColor = Color.green;
	public UILabel nameLabel;
	public UILabel ownerLabel;
	public GameObject provinceView;
	public UIButton backgroundButton;
	public CommunicationManager communicationManager;

	public GameObject emptyButton;

	private GameObject cell;

	private UISprite activeImageFortress;
	private UISprite activeImageFactory;
	private UISprite activeImageTank;
	private UISprite activeImageInfantry;

	private UILabel repetitionsFortress;
	private UILabel repetitionsFactory;
	private UILabel repetitionsTank;
	private UILabel repetitionsInfantry;

	private UISprite factoryStatus;
	private UISprite fortressStatus;
	private UISprite tankStatus;
	private UISprite infantryStatus;

	private UILabel conditionsFortress;
	private UILabel conditionsFactory;

	/// <summary>
	/// The names built here must match the ClickButton messages set in Start; for uid 7 both sides
	/// use "FortressButtonPressed7", so each cell reacts only to its own buttons.
	/// </summary>
	public void InitButtons()
	{
		Messenger.AddListener("FortressButtonPressed" + selectedProvince._uid, FortressButtonPressed);
		Messenger.AddListener("FactoryButtonPressed" + selectedProvince._uid, FactoryButtonPressed);
		Messenger.AddListener("TankButtonPressed" + selectedProvince._uid, TankButtonPressed);
		Messenger.AddListener("InfantryButtonPressed" + selectedProvince._uid, InfantryButtonPressed);
		Messenger.AddListener("BackgroundButtonPressed" + selectedProvince._uid, BackgroundButtonPressed);
		Messenger.AddListener("SpeedupButtonPressed" + selectedProvince._uid, SpeedupButtonPressed);
	}

	/// <summary>
	/// The names are rebuilt from the current uid, so selectedProvince must still hold the province
	/// it held when InitButtons ran, or these removals will not match the registered handlers.
	/// </summary>
	public void RemoveButtons()
	{
		Messenger.RemoveListener("FortressButtonPressed" + selectedProvince._uid, FortressButtonPressed);
		Messenger.RemoveListener("FactoryButtonPressed" + selectedProvince._uid, FactoryButtonPressed);
		Messenger.RemoveListener("TankButtonPressed" + selectedProvince._uid, TankButtonPressed);
		Messenger.RemoveListener("InfantryButtonPressed" + selectedProvince._uid, InfantryButtonPressed);
		Messenger.RemoveListener("BackgroundButtonPressed" + selectedProvince._uid, BackgroundButtonPressed);
		Messenger.RemoveListener("SpeedupButtonPressed" + selectedProvince._uid, SpeedupButtonPressed);

	}

	private void Start ()
	{
		// Needs an object tagged MapViewController in the scene; without one the lookup returns
		// null and the next line throws.
		GameObject mapViewController = GameObject.FindGameObjectWithTag("MapViewController");
		MapViewController controller = mapViewController.GetComponent<MapViewController>();

		communicationManager = controller.communicationManager;

		gameState = controller.gameState;

		cell = gameObject;

		// The child paths are relative to this cell; if a prefab child is renamed, FindChild
		// returns null and GetComponent throws.
		fortressButton = cell.transform.FindChild("FortressContainer/FortressWindow/Front").GetComponent<UIButton>();
		factoryButton = cell.transform.FindChild("FactoryContainer/FactoryWindow/Front").GetComponent<UIButton>();
		tankButton = cell.transform.FindChild("TankContainer/TankWindow/Front").GetComponent<UIButton>();
		infantryButton = cell.transform.FindChild("InfantryContainer/InfantryWindow/Front").GetComponent<UIButton>();
		speedupButton = cell.transform.FindChild("ButtonContainer/Button").GetComponent<UIButton>();

		fortressButton.GetComponent<ClickButton>().message = "FortressButtonPressed" + selectedProvince._uid;
		factoryButton.GetComponent<ClickButton>().message = "FactoryButtonPressed" + selectedProvince._uid;
		tankButton.GetComponent<ClickButton>().message = "TankButtonPressed" + selectedProvince._uid;
		infantryButton.GetComponent<ClickButton>().message = "InfantryButtonPressed" + selectedProvince._uid;
		speedupButton.GetComponent<ClickButton>().message = "SpeedupButtonPressed" + selectedProvince._uid;

		backgroundButton = transform.FindChild("ProvinceCell").GetComponent<UIButton>();
		backgroundButton.gameObject.GetComponent<ClickButton>().message = "BackgroundButtonPressed" + selectedProvince._uid;

		speedupLabel = cell.transform.FindChild("ButtonContainer/Gold").GetComponent<UILabel>();

		// The speedup container starts hidden, and SimpleUpdate decides later whether to show it.
		NGUITools.SetActive(speedupButton.gameObject.transform.parent.gameObject,false);

		// Highlights and queue labels start hidden and status sprites start not active, the same
		// state SetAllProductionsNotActive restores later.
		activeImageFortress = cell.transform.FindChild("FortressContainer/FortressWindow/ActiveBackground").GetComponent<UISprite>();
		NGUITools.SetActive(activeImageFortress.gameObject,false);

		activeImageFactory = cell.transform.FindChild("FactoryContainer/FactoryWindow/ActiveBackground").GetComponent<UISprite>();
		NGUITools.SetActive(activeImageFactory.gameObject,false);

		activeImageTank = cell.transform.FindChild("TankContainer/TankWindow/ActiveBackground").GetComponent<UISprite>();
		NGUITools.SetActive(activeImageTank.gameObject,false);

		activeImageInfantry = cell.transform.FindChild("InfantryContainer/InfantryWindow/ActiveBackground").GetComponent<UISprite>();
		NGUITools.SetActive(activeImageInfantry.gameObject,false);


		repetitionsFortress = cell.transform.FindChild("FortressContainer/FortressWindow/Queue").GetComponent<UILabel>();
		NGUITools.SetActive(repetitionsFortress.gameObject,false);

		repetitionsFactory = cell.transform.FindChild("FactoryContainer/FactoryWindow/Queue").GetComponent<UILabel>();
		NGUITools.SetActive(repetitionsFactory.gameObject,false);	

		repetitionsTank = cell.transform.FindChild("TankContainer/TankWindow/Queue").GetComponent<UILabel>();
		NGUITools.SetActive(repetitionsTank.gameObject,false);

		repetitionsInfantry = cell.transform.FindChild("InfantryContainer/InfantryWindow/Queue").GetComponent<UILabel>();
		NGUITools.SetActive(repetitionsInfantry.gameObject,false);



		factoryStatus = cell.transform.FindChild("FactoryContainer/FactoryWindow/Status").GetComponent<UISprite>();
		factoryStatus.spriteName = "Province_button_production_not_active";

		fortressStatus = cell.transform.FindChild("FortressContainer/FortressWindow/Status").GetComponent<UISprite>();
		fortressStatus.spriteName = "Province_button_production_not_active";
		
		tankStatus = cell.transform.FindChild("TankContainer/TankWindow/Status").GetComponent<UISprite>();
		tankStatus.spriteName = "Province_button_production_not_active";

		infantryStatus = cell.transform.FindChild("InfantryContainer/InfantryWindow/Status").GetComponent<UISprite>();
		infantryStatus.spriteName = "Province_button_production_not_active";
		

		conditionsFortress = cell.transform.FindChild("FortressContainer/FortressWindow/LevelCountContainer/LevelCount").GetComponent<UILabel>();

		conditionsFactory = cell.transform.FindChild("FactoryContainer/FactoryWindow/LevelCountContainer/LevelCount").GetComponent<UILabel>();

		PlayerProfile playerprofile = gameState.playerState._players[selectedProvince._provinceState._ownerId];

		int secondarycolor = playerprofile._secondaryColor;
		// Unpacks a packed 0xRRGGBB integer: bits 16–23 are red, 8–15 green and 0–7 blue, each
		// divided by 255. For 0x336699 that gives red 51/255 = 0.2, green 0.4 and blue 0.6, with
		// alpha 1.
		Color c = new Color(((int)((uint)secondarycolor>>16 & 255))/255f, (int)((uint)secondarycolor>>8 & 255)/255f, (int)((uint)secondarycolor & 255)/255f,1);
		ownerColor = c;

	}

	void Update () 
	{
	}

	/// <summary>
	/// Redraws only after the production event time has passed, when remaining is negative.
	/// Provinces missing from the map state, and those with an event time of 0, are skipped.
	/// </summary>
	public void UpdateViewWhenIdle()
	{
		if(!gameState.mapState._provinceStates.ContainsKey(selectedProvince._uid))
		{
			return;
		}
		ProvinceState state = gameState.mapState._provinceStates[selectedProvince._uid];

		if(state._productionEventTime!=0 )
		{
			// The integer division applies to the lag, so milliseconds are
			// converted to whole seconds. now is the estimated server time in seconds.
			long now = System.DateTime.UtcNow.ToUnixTimestamp() - DateExtension.EstimatedLag()/1000;
			// The event time is in milliseconds. An event at 1700000060000 ms becomes 1700000060
			// s, so if now is 1700000061, remaining is -1 and the cell redraws.
			long endTime = state._productionEventTime/1000;
			long remaining = endTime - now;
			if(remaining < 0)
				SimpleUpdate(state, remaining);
		}
	}

	/// <summary>
	/// Redraws whatever the time, using the same server-time estimate; remaining may be positive
	/// here, which drives the speedup price. Unlike the idle version, the indexer throws if the uid
	/// is missing from the map state.
	/// </summary>
	public void UpdateView()
	{
		ProvinceState state = gameState.mapState._provinceStates[selectedProvince._uid];
		long now = System.DateTime.UtcNow.ToUnixTimestamp() - DateExtension.EstimatedLag()/1000;
		long endTime = state._productionEventTime/1000;
		long remaining = endTime - now;

		SimpleUpdate(state, remaining);
	}

	/// <summary>
	/// Both labels are reset to "0" first, so a level only shows when an upgrade with a positive
	/// condition exists. Note that this reads selectedProvince._provinceState, not the state passed
	/// into SimpleUpdate.
	/// </summary>
	private void SetUpgradesLevels()
	{
		conditionsFactory.text = "0";
		conditionsFortress.text = "0";

		foreach(System.Collections.Generic.KeyValuePair<int, ProvinceUpgrade> keyValue in selectedProvince._provinceState._upgrades)
		{
			if(keyValue.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FACTORY())
			{
			
				if(keyValue.Value._condition > 0)
				{
					conditionsFactory.text = keyValue.Value._condition.ToString();
					float factoryLevel = keyValue.Value._condition;
				}
			}
			else if(keyValue.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS())
			{
				if(keyValue.Value._condition > 0)
				{
					conditionsFortress.text = keyValue.Value._condition.ToString();
					float fortressLevel = keyValue.Value._condition;
				}
			}
		}
	}

	/// <summary>
	/// Puts all four production slots back to their idle look: highlight hidden, not-active sprite
	/// and queue label hidden.
	/// </summary>
	private void SetAllProductionsNotActive()
	{
		NGUITools.SetActive(activeImageFactory.gameObject,false);
		NGUITools.SetActive(activeImageFortress.gameObject,false);
		NGUITools.SetActive(activeImageInfantry.gameObject,false);
		NGUITools.SetActive(activeImageTank.gameObject,false);

		factoryStatus.spriteName = "Province_button_production_not_active";
		fortressStatus.spriteName = "Province_button_production_not_active";
		infantryStatus.spriteName = "Province_button_production_not_active";
		tankStatus.spriteName = "Province_button_production_not_active";

		NGUITools.SetActive(repetitionsFactory.gameObject,false);
		NGUITools.SetActive(repetitionsFortress.gameObject,false);
		NGUITools.SetActive(repetitionsInfantry.gameObject,false);
		NGUITools.SetActive(repetitionsTank.gameObject,false);

	
	}

	/// <summary>
	/// Clears every slot, then lights at most one slot whose type matches _production; any other
	/// value, such as -1, leaves all four idle. The queue shows repetition + 1, so a repetition of
	/// 0 reads "x1" and a repetition of 2 reads "x3".
	/// </summary>
	private void SetProduction()
	{
		SetAllProductionsNotActive();
		if(selectedProvince._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS)
		{
			NGUITools.SetActive(activeImageFortress.gameObject,true);
			NGUITools.SetActive(repetitionsFortress.gameObject,true);

			repetitionsFortress.text = string.Format("x{0:D1}", selectedProvince._provinceState._productionRepetition+1 );
			fortressStatus.spriteName = "Province_button_production_active";

		}
		else if(selectedProvince._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY)
		{
			NGUITools.SetActive(activeImageFactory.gameObject,true);
			NGUITools.SetActive(repetitionsFactory.gameObject,true);

			repetitionsFactory.text = string.Format("x{0:D1}", selectedProvince._provinceState._productionRepetition+1 );
			factoryStatus.spriteName = "Province_button_production_active";
		}
		else if(selectedProvince._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY)
		{
			NGUITools.SetActive(activeImageInfantry.gameObject,true);
			NGUITools.SetActive(repetitionsInfantry.gameObject,true);

			repetitionsInfantry.text = string.Format("x{0:D1}", selectedProvince._provinceState._productionRepetition+1 );
			infantryStatus.spriteName = "Province_button_production_active";
		}
		else if(selectedProvince._provinceState._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
		{
			NGUITools.SetActive(activeImageTank.gameObject,true);
			NGUITools.SetActive(repetitionsTank.gameObject,true);

			repetitionsTank.text = string.Format("x{0:D1}", selectedProvince._provinceState._productionRepetition+1 );
			tankStatus.spriteName = "Province_button_production_active";
		}
	}

	/// <summary>
	/// Order matters: button availability comes first, then the production and level display, and
	/// then the speedup section. The speedup section returns early for provinces the player does
	/// not own, for idle provinces and for a missing offer.
	/// </summary>
	private void SimpleUpdate(ProvinceState state, long remaining)
	{
		// Without a factory upgrade the level stays 0. This level gates infantry (it needs more
		// than 0) and tanks (they need at least the mod option "factoryLevelTanks").
		int factoryLevel = 0;
		if(state._upgrades.ContainsKey(Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()))
			factoryLevel = state._upgrades[Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()]._condition;

		

		nameLabel.text = selectedProvince._name;


		// Buttons on a province the player does not own lose their collider and dim to half alpha.
		// The infantry state set here is then overwritten in either branch below.
		ActivateButton(fortressButton, state._ownerId == gameState.gameMetaInfo.nationID);
		ActivateButton(factoryButton, state._ownerId == gameState.gameMetaInfo.nationID);
		ActivateButton(infantryButton, state._ownerId == gameState.gameMetaInfo.nationID);
		if(state._ownerId != gameState.gameMetaInfo.nationID)
		{
			ActivateButton(infantryButton, false);
			ActivateButton(tankButton, false);
		}
		else
		{
			ActivateButton(infantryButton, factoryLevel>0);
			// Without the "factoryLevelTanks" option, tanks stay unavailable even for the owner.
			// With the option set to 3, a factory at level 2 disables the button and level 3
			// enables it.
			if(gameState.modState._options.ContainsKey("factoryLevelTanks") == false)
			{
				ActivateButton(tankButton, false);
			}
			else
			{
				ActivateButton(tankButton, factoryLevel>=gameState.modState._options["factoryLevelTanks"]);
			}
			
		}

		

		bool repetions = HaveRepetitions();
		int cantRep = state._productionRepetition + 1;
		SetProduction();

		SetUpgradesLevels();

		// A province the player does not own, or a production value of -1, hides the speedup and
		// skips pricing.
		if(state._ownerId != gameState.gameMetaInfo.nationID || state._production == -1)
		{
			NGUITools.SetActive(speedupButton.transform.parent.gameObject,false);
			return;
		}

		
		

		// Locks the speedup for infantry without a factory, or for tanks below the option level.
		// When the option is missing, tank production is not locked here.
		bool locked = false;
		if(state._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY)
		{
			locked = factoryLevel <=0;
		}
		else if(state._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
		{
			if(gameState.modState._options.ContainsKey("factoryLevelTanks") == false)
			{
				locked = false;
			}
			else
			{
				locked = factoryLevel < gameState.modState._options["factoryLevelTanks"];
			}
		}

		bool isTankOrInfantry = (state._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK || state._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY);

		// Past the early return, the first conjunct is always false, so this is false before the
		// negation below and the container is shown.
		bool activeSpeedup = ((state._production == -1 || state._ownerId != gameState.gameMetaInfo.nationID) && (isTankOrInfantry && locked == true) == false);

		activeSpeedup = !activeSpeedup;

		NGUITools.SetActive(speedupButton.transform.parent.gameObject,activeSpeedup);

		// A locked tank or infantry production leaves the speedup visible but unclickable, because
		// both the button and its collider are disabled.
		speedupButton.enabled = !(isTankOrInfantry && locked == true);
		speedupButton.collider.enabled = speedupButton.enabled;
		
	
		// Any of the four known production types is priced from offer key 191; any other value
		// leaves itemId at 0 and skips pricing.
		int itemId = 0;
		if(state._production == (int)Province_production_t.PROVINCE_PRODUCTION_FORTRESS || state._production == (int)Province_production_t.PROVINCE_PRODUCTION_FACTORY || state._production == (int)Province_production_t.PROVINCE_PRODUCTION_INFANTRY || state._production == (int)Province_production_t.PROVINCE_PRODUCTION_TANK)
			itemId = 191;

		
		
		
		
		if(itemId > 0 )
		{
			// With no matching offer, the label and speedupPrice keep their previous values.
			if(gameState.premiumState.offers.ContainsKey(itemId) == false)
				return;
			PremiumOffer premiumOffer = gameState.premiumState.offers[itemId];
			
			
			// The price is scaled by the hours left, rounded up to a whole unit, multiplied back
			// by 100 and floored at 100. An offer price of 500 with 5400 s left gives 5 × 1.5 =
			// 7.5, which rounds up to 8 and yields 800. With 600 s left, 0.83 rounds up to 1 and
			// yields 100. A negative remaining also ends at 100.
			double price = premiumOffer.price / 100;
			price *= (double)remaining / 3600;
			
			price = System.Math	.Ceiling(price)*100;
			if(price < 100)
			{
				price = 100;
			}
			// The price is already whole at this point, so adding 0.5 before the cast only guards
			// against floating-point error.
			int intPrice = (int)(price+0.5);
			speedupPrice = intPrice;
			speedupLabel.text = string.Format("{0}", intPrice);
		}

		

		
	}

	private bool HaveRepetitions()
	{
		return true;
	}

	/// <summary>
	/// Disabling the collider stops clicks. The alpha is applied to the button's grandparent, for
	/// example FortressContainer for FortressContainer/FortressWindow/Front, so the whole slot
	/// dims.
	/// </summary>
	private void ActivateButton(UIButton button, bool isActiveButton)
	{
		if(isActiveButton)
		{
			button.collider.enabled = true;
			button.transform.parent.transform.parent.GetComponent<UIWidget>().alpha = 1;
		}
		else
		{
			button.collider.enabled = false;
			button.transform.parent.transform.parent.GetComponent<UIWidget>().alpha = 0.5f;
		}
	}

	/// <summary>
	/// Each handler expects ProvinceListViewController three parents above this cell; with a
	/// different hierarchy GetComponent returns null and the call throws.
	/// </summary>
	private void FortressButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().FortressButtonPressedOfProvince(selectedProvince);
	}

	private void FactoryButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().FactoryButtonPressedOfProvince(selectedProvince);
	}

	private void TankButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().TankButtonPressedOfProvince(selectedProvince);
	}

	private void InfantryButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().InfantryButtonPressedOfProvince(selectedProvince);
	}

	/// <summary>
	/// Sends the price last shown on the label, which may be out of date if the timer has moved
	/// since the last update.
	/// </summary>
	private void SpeedupButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().SpeedupButtonPressedOfProvince(selectedProvince, speedupPrice);
	}

	/// <summary>
	/// A click on the cell background opens the province's own view.
	/// </summary>
	private void BackgroundButtonPressed()
	{
		transform.parent.transform.parent.transform.parent.GetComponent<ProvinceListViewController>().PushProvinceViewController(selectedProvince);
	}
}
