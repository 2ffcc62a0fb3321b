/*
 * Acts as the scene-wide controller. Awake publishes the static Instance and starts an
 * asynchronous download of a product price table, and Start builds the menu panels from prefabs
 * and makes the main menu the current view. Navigation methods push and pop view controllers on
 * MenuView's stack and keep currentViewController equal to the view on top. After login it caches
 * ads, starts offer tracking and presents the first tutorial topic. Each frame it watches network
 * reachability and shows a no-connection dialog when the device goes offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ApplicationController : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the live component. Other classes such as MobileAppTrackerIntegration read
	/// prices through it, so it stays null until this object has awoken.
	/// </summary>
	public static ApplicationController Instance;
	
	/// <summary>
	/// Where LoadJson asks for the price table. The request starts in Awake, so a host sets it before.
	/// </summary>
	public static string pricesUrl = "http://shop-prices.example/com.dorvora.panzerwars.googleplay.json";
	
	/// <summary>
	/// Kept equal to the view on top of MenuView's stack, because every push and pop below
	/// reassigns it. PopToIDCoroutine and GoToGameList compare its instanceID to decide when to
	/// stop popping.
	/// </summary>
	public ViewController currentViewController;
	
	/// <summary>
	/// Maps a product ID to its price as an invariant-culture string such as "1.79". LoadJson fills
	/// it only after the download finishes, so it can still be empty when a purchase is tracked
	/// early.
	/// </summary>
	public Dictionary<string, string> prices;

	/// <summary>
	/// Panel instances created in CreateMenu; each one is also handed to its view controller's
	/// viewObject.
	/// </summary>
	private UnityEngine.GameObject mainMenu;
	private UnityEngine.GameObject gameList;
	private UnityEngine.GameObject settingsMenu;
	private UnityEngine.GameObject rankingMenu;
	private UnityEngine.GameObject creditsMenu;
	private UnityEngine.GameObject shopMenu;
	
	public UnityEngine.GameObject gameUIMenu;
	public UnityEngine.GameObject provinceListMenu;
	public UnityEngine.GameObject diplomacyMenu;
	
	public UnityEngine.GameObject inboxMenu;
	public UnityEngine.GameObject outboxMenu;
	public UnityEngine.GameObject messageMenu;
	public UnityEngine.GameObject composeMessageMenu;
	public UnityEngine.GameObject replyComposeMessageMenu;
	
	private UnityEngine.GameObject uiParent;
	
	private WebServerConnector webServer;
	private UserCredentials credentials;
	
	private List<string> ls;
	
	/// <summary>
	/// Last reachability seen; Update compares against it so OnReachabilityChanged runs once per
	/// change rather than on every frame.
	/// </summary>
	private UnityEngine.NetworkReachability currentReachability;
	
	
	
	void Awake ()
	{
		Instance = this;
		// Reachability is captured here, so a device that starts offline shows no dialog until the
		// status changes after startup.
		currentReachability = UnityEngine.Application.internetReachability;
		// Must exist before LoadSKUDorvora starts the coroutine that adds to it.
		prices = new Dictionary<string, string>() ;
		LoadSKUDorvora();
	}


	void Start ()
	{
		// Init the menu (used for refreshing)
		CreateMenu();
		
		currentViewController = MainMenuViewController.Instance;
		Messenger.Broadcast ("OnBlockRaycast", MessengerMode.DONT_REQUIRE_LISTENER);
		MobileAppTrackerIntegration.Instance.TrackInstall();
		Chartboost.CBBinding.init();
		Chartboost.CBBinding.cacheInterstitial("Main menu");
        Chartboost.CBBinding.cacheMoreApps();
	}

	void OnEnable ()
	{
		// Handles the "OnSupportButton" message, which the no-connection dialog in
		// OnReachabilityChanged names for one of its buttons. OnDisable removes the listener, so a
		// disabled controller receives nothing.
		Messenger.AddListener ("OnSupportButton", OnSupportButton);
	}
	
	void OnDisable ()
	{
		Messenger.RemoveListener ("OnSupportButton", OnSupportButton);
	}
	
	/// <summary>
	/// Throws a plain Exception when condition is false; RunTests relies on this to stop at the
	/// first mismatch.
	/// </summary>
	void Assert(bool condition, string message)
	{
		if (!condition)
			throw new Exception();
	}
	
	/// <summary>
	/// Round-trips a double, a float, a PointD and a PointI through the binary writer and reads
	/// them back in the order they were written. Each value must come back exactly equal or Assert
	/// throws.
	/// </summary>
	void RunTests ()
	{
		BinaryMelmeraWriter lWriter = new BinaryMelmeraWriter();
		double d = 0.9;
		float f = 0.9f;
		PointD ptd = new PointD(0.3, 2.0);
		PointI pti = new PointI(2, -1);
		
		lWriter.WriteDouble(d);
		lWriter.WriteFloat(f);
		lWriter.WritePoint2D(ptd);
		lWriter.WritePoint(pti);
		byte[] buffer = lWriter.GetBuffer();
		System.IO.Stream stream = new System.IO.MemoryStream(buffer);
		
		BinaryMelmeraReader lReader = new BinaryMelmeraReader(stream);
		
		double dOut = lReader.ConsumeDouble();
		Assert(dOut == d, "encoding and decoding did change the value of double");
		
		float fOut = lReader.ConsumeFloat();
		Assert(fOut == f, "encoding and decoding did change the value of float");
		
		PointD ptdOut = lReader.ConsumePoint2D();
		Assert(ptdOut.X == ptd.X && ptdOut.Y == ptd.Y, "encoding and decoding did change the value of pointd");
		
		PointI ptiOut = lReader.ConsumePoint();
		Assert(ptiOut.X == pti.X && ptiOut.Y == pti.Y, "encoding and decoding did change the value of pointi");		
	}
	
	/// <summary>
	/// Instantiates each menu prefab from Resources under the object tagged UIParent and binds it
	/// to its view controller. Both that tagged object and UserManager's credentials must already
	/// exist, because the main menu shows the username.
	/// </summary>
	private void CreateMenu ()
	{
		uiParent = UnityEngine.GameObject.FindGameObjectWithTag("UIParent");
		
		mainMenu = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/MainMenuPanel");
		mainMenu = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(mainMenu);
		mainMenu.transform.parent = uiParent.transform;
		// The main menu sits at x = 0 so it is visible, and the prefab's own y and z are kept.
		mainMenu.transform.localPosition = new UnityEngine.Vector3(0, mainMenu.transform.localPosition.y, mainMenu.transform.localPosition.z);
		mainMenu.transform.localScale = UnityEngine.Vector3.one;
		MainMenuViewController.Instance.viewObject = mainMenu;
		UILabel usernameLabel = MainMenuViewController.Instance.viewObject.transform.FindChild("Username").GetComponent<UILabel>();
		MainMenuViewController.Instance.InitCoins();
		usernameLabel.text = UserManager.Instance.userCredentials.username;
		MainMenuViewController.Instance.InitSoundButton();
		credentials = UserManager.Instance.userCredentials;
		
		
		gameList = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/GameListPanel");
		gameList = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(gameList);
		gameList.transform.parent = uiParent.transform;
		// Secondary panels start one Screen.width to the right and inactive until navigation
		// pushes them. For example, on a 1280-pixel-wide screen x is 1280.
		gameList.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Screen.width, gameList.transform.localPosition.y, gameList.transform.localPosition.z);
		gameList.transform.localScale = UnityEngine.Vector3.one;
		GameListViewController.Instance.viewObject = gameList;
		NGUITools.SetActive(gameList, false);
		
		settingsMenu = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/SettingsPanel");
		settingsMenu = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(settingsMenu);
		settingsMenu.transform.parent = uiParent.transform;
		settingsMenu.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Screen.width, settingsMenu.transform.localPosition.y, settingsMenu.transform.localPosition.z);
		settingsMenu.transform.localScale = UnityEngine.Vector3.one;
		SettingsViewController.Instance.viewObject = settingsMenu;
		NGUITools.SetActive(settingsMenu, false);

		rankingMenu = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/RankingPanel");
		rankingMenu = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(rankingMenu);
		rankingMenu.transform.parent = uiParent.transform;
		rankingMenu.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Screen.width, rankingMenu.transform.localPosition.y, rankingMenu.transform.localPosition.z);
		rankingMenu.transform.localScale = UnityEngine.Vector3.one;
		RankingViewController.Instance.viewObject = rankingMenu;
		NGUITools.SetActive(rankingMenu, false);

		creditsMenu = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/CreditsPanel");
		creditsMenu = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(creditsMenu);
		creditsMenu.transform.parent = uiParent.transform;
		creditsMenu.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Screen.width, creditsMenu.transform.localPosition.y, creditsMenu.transform.localPosition.z);
		creditsMenu.transform.localScale = UnityEngine.Vector3.one;
		CreditsViewController.Instance.viewObject = creditsMenu;
		NGUITools.SetActive(creditsMenu, false);
		
		shopMenu = (UnityEngine.GameObject)UnityEngine.Resources.Load("Prefabs/Menu/Shop/PanzerWarsShopV2");
		shopMenu = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(shopMenu);
		shopMenu.transform.parent = uiParent.transform;
		shopMenu.transform.localPosition = new UnityEngine.Vector3(UnityEngine.Screen.width, shopMenu.transform.localPosition.y, shopMenu.transform.localPosition.z);
		shopMenu.transform.localScale = UnityEngine.Vector3.one;
		ShopViewController.Instance.viewObject = shopMenu;
		NGUITools.SetActive(shopMenu, false);
	}
		
	public void requestGamesCompleted(JSONNode data) {
		
	}
	
	/// <summary>
	/// Ignores null and any call made while MenuView's tween is still running, so a tap during an
	/// animation is dropped rather than queued.
	/// </summary>
	public void PushView(ViewController view)
	{
		if(view != null && MenuView.Instance.isTweenEnd)
		{
			currentViewController = view;
			MenuView.Instance.PushMenu(view);
		}
	}
	/// <summary>
	/// Uses the same tween guard as PushView; after the pop, Peek supplies the new top as the
	/// current view.
	/// </summary>
	public void PopView()
	{
		if(MenuView.Instance.isTweenEnd)
		{
			MenuView.Instance.PopMenu();
			currentViewController = MenuView.Instance.Peek();
		}
	}
	public void PopToID(int id, System.Action ActionAfterStop)
	{
		// Both arguments travel in one object array because starting a coroutine by name passes a
		// single parameter. Starting it by name is also what lets the coroutine stop itself with
		// StopCoroutine.
		object[] param = {id, ActionAfterStop};
		StartCoroutine("PopToIDCoroutine", param);
	}
	/// <summary>
	/// Pops one level per frame, skipping frames while a tween runs, until the view with instanceID
	/// id is on top or only the root remains. An id that is never found ends at the root. It then
	/// waits one second and calls ActionAfterStop, which has no null check.
	/// </summary>
	IEnumerator PopToIDCoroutine(object[] param)
	{
		int id = (int)param[0];
		System.Action ActionAfterStop = (System.Action)param[1];
		while(MenuView.Instance.menuStack.Count > 1 && currentViewController.instanceID != id)
		{
			if(MenuView.Instance.isTweenEnd)
			{
				MenuView.Instance.PopMenu();
				currentViewController = MenuView.Instance.Peek();
			}
			yield return new UnityEngine.WaitForEndOfFrame();
		}
		
		while(true)
		{
			// Fixes OnScroll Bug after popstuff of popstuff
			yield return new UnityEngine.WaitForSeconds(1);
			break;
		}
		ActionAfterStop();
		StopCoroutine("PopToIDCoroutine");
	}
	/// <summary>
	/// Pops synchronously without checking isTweenEnd, leaving only the root view.
	/// </summary>
	public void PopToRoot()
	{
		while(MenuView.Instance.menuStack.Count > 1)
		{
			MenuView.Instance.PopMenu();
			currentViewController = MenuView.Instance.Peek();
		}
	}
	
	/// <summary>
	/// Pops until the game list is current and then returns without pushing; if only the root
	/// remains, it pushes the game list. For example, the stack [main, game list, settings] pops
	/// settings and stops, while [main, settings] pops back to main and then pushes the game list.
	/// </summary>
	public void GoToGameList()
	{
		while(MenuView.Instance.menuStack.Count > 1)
		{
			if(currentViewController.instanceID == GameListViewController.Instance.instanceID)
				return;
				
			MenuView.Instance.PopMenu();
			currentViewController = MenuView.Instance.Peek();
			
		}

		currentViewController = GameListViewController.Instance;
		MenuView.Instance.PushMenu(currentViewController);

	}
	
	public void LoginResponseApplicationController(UserCredentials user)
	{
		// The gold balance is requested before the null check, so the request runs even when login
		// failed and user is null.
		UserManager.Instance.RequestGoldmarks();
		if(user == null)
		{
			return;
		}
		// Credentials are re-read from UserManager rather than taken from user, while the ad and
		// offer-wall calls below read user directly.
		credentials = UserManager.Instance.userCredentials;
		
		GlobalAppState.Instance.StartTrackingWithNewSession(credentials.isNewAccount);
		// Interstitials are cached only for users whose hideAds flag is false.
		if(!user.hideAds)
		{
			Chartboost.CBBinding.cacheInterstitial("Enter Game");
			Chartboost.CBBinding.cacheInterstitial("Gamelist");
			Chartboost.CBBinding.cacheInterstitial("Diplomacy");
		}
		
		SponsorPayPluginMonoBehaviour.PluginInstance.Start("YOUR_SPONSORPAY_APP_ID", user.siteUserId, UserManager.Instance.sponsorpayCredentialsToken);
		ShopViewController.Instance.InitSponsorpay();
		
		string siteUserIdString = credentials.siteUserId;
		int siteUserId = 0;
		// A non-numeric ID becomes 0, so "12345" gives 12345 and "abc" gives 0.
		if (! int.TryParse(siteUserIdString, out siteUserId))
		{	// siteUserId was not a valid integer were we should have one
			siteUserId = 0;
		}
		string tutorialUsername = credentials.username;
		// Tutorial topics appear only while the main menu is the current view. A new account that
		// hasn't started the tutorial and hasn't seen the notice gets "newtutorialnotice";
		// otherwise "welcome" is presented if it hasn't been shown yet.
		if(Instance.currentViewController.instanceID == MainMenuViewController.Instance.instanceID) {
			TutorialController.Instance.tutorial = new Tutorial( siteUserId, credentials.username, credentials.isNewAccount );
			if ( credentials.isNewAccount && !TutorialController.Instance.TutorialHasBeenStarted() && !TutorialController.Instance.HaveShownTopic("newtutorialnotice") ) {
				TutorialController.Instance.PresentTopic("newtutorialnotice");
			} else if (!TutorialController.Instance.HaveShownTopic ("welcome")) {
				TutorialController.Instance.PresentTopic ("welcome");
			}
		}
	}

	void Update () {
		// Reachability is polled every frame, and the stored value is updated only after the
		// handler has run.
		UnityEngine.NetworkReachability reachability = UnityEngine.Application.internetReachability;
		if (reachability != currentReachability)
		{
			OnReachabilityChanged(reachability);
			currentReachability = reachability;
		}
	}
	
	void OnReachabilityChanged (UnityEngine.NetworkReachability reachability)
	{
		// Only a change to NotReachable shows the dialog; regaining a connection does nothing
		// here. The dialog's buttons name the "OnTryLogin" and "OnSupportButton" messages.
		if (reachability == UnityEngine.NetworkReachability.NotReachable)
		{
			InfoDialogViewController.Instance.ShowActivityView(Localization.Instance.Get("No connection to Game Server. Please check your internet connection or try again later."), false, false, true, true, string.Empty, string.Empty, "OnTryLogin", "OnSupportButton");
		}
	}
	
	void OnSupportButton ()
	{
		// Opens the support page outside the app.
		UnityEngine.Application.OpenURL("http://support.example");
	}
	
	void LoadSKUDorvora()
	{
		// Started by name; LoadJson fills prices once the download finishes.
		StartCoroutine("LoadJson");
	}
	
	System.Collections.IEnumerator LoadJson()
	{
		UnityEngine.WWW data = new UnityEngine.WWW(pricesUrl);
		// Yielding the request suspends the coroutine until the download completes or fails.
		yield return data;
		// On success each top-level key becomes an entry, its number parsed as float and written
		// back with the invariant culture. A JSON value of 1.79 is therefore stored as "1.79"
		// whatever the device locale. Add throws on a key that is already present.
		if(string.IsNullOrEmpty(data.error)) {
			var response = JSON.Parse(data.text);
			var obj = response.AsObject;
			foreach(var id in obj.Keys)
			{
				prices.Add(id, obj[id].AsFloat.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		else
		{
			// On any request error the table is cleared and refilled with five fixed product
			// prices, so purchase tracking can still find a price.
			prices.Clear();
			prices.Add("googleplay.panzerwars.v2.golddollar.4000", "1.79");
			prices.Add("googleplay.panzerwars.v2.golddollar.11000", "4.49");
			prices.Add("googleplay.panzerwars.v2.golddollar.25000", "9.99");
			prices.Add("googleplay.panzerwars.v3.golddollar.65000", "24.99");
			prices.Add("googleplay.panzerwars.v3.golddollar.140000", "49.99");
		}
	}

}
