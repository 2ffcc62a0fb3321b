/*
 * Plays whole game sessions through MapPlay. Each test joins a game and may edit the server's
 * World while holding play.server.gate. It then starts the game, taps screen points or clicks
 * objects by path, and polls with MapPlay.Until until the client view or the server world shows
 * the effect. Edits made under the lock before StartGame, or before the GameListPlay click, shape
 * the state the client first loads. Edits made later reach the client only afterwards, so those
 * waits pass a larger second argument such as 15 or 25. Area gives each province's coloured mesh,
 * and disposing the MapPlay ends each session.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs inside a game, played through the start's scene against the stand-in servers. The world:
/// the player's nation 1 holds Northfield (1: 5 infantry, 1 tank) and Southvale (3: 3 infantry);
/// Eastmarch (2) borders Northfield and belongs to the AI nation 2.
/// </summary>
public class MapTests
{
	/// <summary>
	/// Finds the scene object map.map keeps for the province id and returns its child named "Area",
	/// whose renderer supplies the material colour and bounds the tests compare between provinces.
	/// </summary>
	static Transform Area(MapViewController map, int province)
	{
		return map.map.GetSelectedProvinceObject(province).transform.FindChild("Area");
	}

	[Fact]
	public void EnteringAGameFromTheGameListDrawsTheWholeState()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			// World edits happen under play.server.gate, the lock every test in this class takes
			// whenever it changes play.world.
			lock (play.server.gate)
			{
				play.world.Province(2).factory = 12;
				// Westwood unowned, its army attacking Northfield; Southvale without a garrison, an army
				// marching there from Northfield for an hour.
				play.world.Province(6).owner = 0;
				// Westwood's army (id 6) loses its owner and targets Northfield (1); with
				// departure equal to arrival its march takes no time at all.
				WorldArmy neutral = play.world.Army(6);
				neutral.owner = 0;
				neutral.target = 1;
				neutral.departure = neutral.arrival = World.Now();
				// Removing army 3 is what leaves Southvale without a garrison.
				play.world.armies.Remove(play.world.Army(3));
				// Id 7 is the key this army's marker gets in armyObjs when the spread is measured
				// further down.
				play.world.armies.Add(new WorldArmy { id = 7, owner = 1, location = 1, infantry = 1, target = 3, departure = World.Now(), arrival = World.Now() + 3600000 });
			}
			play.Click("GameListPlay");
			MapPlay.Until(() => MapPlay.Find("ShowStartGameDialog(Clone)") != null);
			// Right after the start dialog appears its OK button is not there yet; the test clicks
			// it only after the title is filled and map.isLoaded is true.
			Assert.Null(MapPlay.Find("ShowStartGameDialog(Clone)/ButtonOK/Background"));
			MapPlay.Until(() => MapPlay.Find("InfoTitel") != null && play.Text("InfoTitel") != "");
			// The title is the localized "Game #%d" with the world's gameId filled in.
			Assert.Equal(Localization.Instance.Get("Game #%d", play.world.gameId), play.Text("InfoTitel"));
			MapPlay.Until(() => play.map.isLoaded);
			play.Click("ShowStartGameDialog(Clone)/ButtonOK/Background");

			MapViewController map = play.map;
			// The blocking pipe, the action connection and the update connection must all be open
			// once the game is shown.
			Assert.True(map.communicationManager.directBlockingPipe.IsConnected() && map.communicationManager.actionConnection.IsConnected() && map.communicationManager.updateConnection.IsConnected());
			// The client's state holds all six provinces and the three players of the world.
			Assert.Equal(6, map.gameState.map._provinces.Count);
			Assert.Equal(3, map.gameState.playerState._players.Count);
			// Provinces in their owners' colours.
			Assert.Equal(Area(map, 2).renderer.material.color, Area(map, 4).renderer.material.color);
			// Southvale differs from Eastmarch, and Westwood, made ownerless above, differs from
			// province 5.
			Assert.NotEqual(Area(map, 3).renderer.material.color, Area(map, 2).renderer.material.color);
			Assert.NotEqual(Area(map, 5).renderer.material.color, Area(map, 6).renderer.material.color);
			// Counts border objects anywhere under Map, land and sea borders alike; this world's
			// layout yields nine.
			Assert.Equal(9, MapPlay.Find("Map").GetComponentsInChildren<Transform>().Count(t => t.name == "LandLine" || t.name == "SeaLine"));
			// Army 1's Count label shows Northfield's garrison of 5 infantry and 1 tank as "1/5".
			Assert.Equal("1/5", map.map.armyObjs[1].transform.FindChild("Count").GetComponent<TextMesh>().text);
			Assert.NotNull(MapPlay.Find("Factory(Clone)"));
			// The marching army's marker is spread from its garrison's by more than the least distance.
			float spread = ((Vector2)map.map.armyObjs[1].transform.position - (Vector2)map.map.armyObjs[7].transform.position).magnitude;
			// The least distance scales with the camera: with, say, min 2, orthographicSize 50 and
			// scaleFactor 2 the bound is 2 × √100 = 20; the measured spread is passed as the
			// failure message.
			Assert.True(spread > map.map.min * Mathf.Sqrt(Camera.main.orthographicSize * map.map.scaleFactor), spread.ToString());
			// The arrow bobs over Northfield, the own province with the largest garrison, selected.
			Vector3 arrow = GameObject.FindGameObjectWithTag("Arrow").transform.position;
			// x may be off by up to 30 units because the arrow bobs sideways, while y must match
			// Northfield's area centre exactly.
			Assert.True(Mathf.Abs(Area(map, 1).renderer.bounds.center.x - arrow.x) <= 30 && Area(map, 1).renderer.bounds.center.y == arrow.y);
			// Northfield is also the selected province when the map opens.
			Assert.Equal(1, map.uiState.selectedProvince._uid);
		}
	}

	[Fact]
	public void ATapSelectsAProvinceWhoseViewShowsProductionLevelsAndTheOtherOwnProvinces()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			lock (play.server.gate)
			{
				// Southvale's factory level 4 is what the province view's LevelCount label later
				// shows.
				play.world.Province(3).factory = 4;
			}
			play.StartGame();
			// Screen point (50, -150) lands on Southvale, as the selection check confirms.
			play.Tap(50, -150);
			Assert.Equal(3, play.map.uiState.selectedProvince._uid);

			play.Click("ProvinceButton");
			// A fifth of a second of frames lets the province view open before its labels are
			// read.
			MapPlay.Frames(0.2f);
			Assert.Equal("Southvale", play.Text("ProvinceName"));
			Assert.Equal("4", play.Text("FactoryWindow/LevelCount"));
			// No StatusProgressBar exists because nothing is being produced in Southvale yet.
			Assert.False(MapPlay.Find("StatusProgressBar") != null);

			// Next and Previous step between the player's own provinces: from Southvale (3) to
			// Northfield (1) and back.
			play.Click("NextButton");
			Assert.Equal(1, play.map.uiState.selectedProvince._uid);
			play.Click("PreviousButton");
			Assert.Equal(3, play.map.uiState.selectedProvince._uid);
		}
	}

	[Fact]
	public void ChangingProductionAsksWhenSwitchingAndPaysForQueuedOrdersAndSpeedUps()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			play.StartGame();
			// The server-side record of the logged-in user, looked up by the client's site user
			// id, so balances can be checked where they are charged.
			StandInUser user = play.server.users[UserManager.Instance.userCredentials.SiteUserIdAsInt()];
			play.Tap(50, -150);
			play.Click("ProvinceButton");
			// Starting factory production on an idle Southvale needs no confirmation and sets
			// production 143.
			play.Click("FactoryWindow/Front");
			MapPlay.Idle();
			Assert.Equal(143, play.world.Province(3).production);

			play.Click("FortressWindow/Front");
			// Switching from the running factory order to a fortress first warns that the spent
			// effort is lost.
			Assert.Equal(Localization.Instance.Get("You will lose the effort already spent on the ongoing production."), play.Text("InfoText"));
			play.Click("ButtonOK");
			MapPlay.Idle();
			// A further click on the same fortress window leaves production 144 with one
			// repetition.
			play.Click("FortressWindow/Front");
			MapPlay.Idle();
			Assert.Equal(144, play.world.Province(3).production);
			Assert.Equal(1, play.world.Province(3).repetitions);
			int golddollars = user.golddollars;
			// Each additional queued fortress order costs 200 Golddollar; the price is asked first
			// and charged only after OK.
			play.Click("FortressWindow/Front");
			Assert.Equal(Localization.Instance.Get("Queueing this additional order will cost %d Golddollar.", 200), play.Text("InfoText"));
			play.Click("ButtonOK");
			MapPlay.Idle();
			Assert.Equal(2, play.world.Province(3).repetitions);
			Assert.Equal(golddollars - 200, user.golddollars);

			// The speed-up price of 100 appears on the progress bar; paying it brings the total
			// charge to 200 + 100 = 300 and finishes the fortress at level 10.
			MapPlay.Until(() => play.Text("StatusProgressBar/PremiumButton/Price") == "100");
			play.Click("PremiumButton");
			MapPlay.Idle();
			Assert.Equal(golddollars - 300, user.golddollars);
			Assert.Equal(10, play.world.Province(3).fortress);

			// Only the client's balance is emptied, not the server's, so the refusal below comes
			// from the client's own check.
			UserManager.Instance.goldmarks = 0;
			play.Click("PremiumButton");
			Assert.Equal(Localization.Instance.Get("You don't have enough Golddollar. Please visit the shop, to buy more Golddollar."), play.Text("InfoText"));
			play.Click("ButtonOK");
			Assert.Same(ShopViewController.Instance, ApplicationController.Instance.currentViewController);
		}
	}

	[Fact]
	public void TheProvinceListsOwnProvincesWhoseRowsProduceSpeedUpAndOpenTheProvince()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			lock (play.server.gate)
			{
				// Northfield's tank order, its factory now below the tanks' level: a locked order.
				WorldProvince north = play.world.Province(1);
				north.factory = 10;
				north.production = World.PRODUCTION_TANK;
				north.productionStart = World.Now();
				// 120000 ms gives the locked order two minutes of production time.
				north.productionEnd = north.productionStart + 120000;
			}
			play.StartGame();
			StandInUser user = play.server.users[UserManager.Instance.userCredentials.SiteUserIdAsInt()];
			play.Click("ProvinceListButton");
			// Rows are named by index from 000000; waiting for row 000001 and the menu's tween end
			// ensures the list is built.
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && MapPlay.Find("Table/000001/Name") != null);
			// Only two rows exist, one per own province: Northfield is row 000000 and Southvale
			// row 000001.
			Assert.Null(MapPlay.Find("Table/000002"));
			MapPlay.Frames(0.2f);
			Assert.Equal("Southvale", play.Text("Table/000001/Name"));
			// Northfield's row has its speed-up button's collider disabled because its order is
			// locked.
			Assert.False(MapPlay.Find("Table/000000/ButtonContainer/Button").GetComponent<Collider>().enabled);
			play.Click("ProvinceList/InfoButton");
			// The info button opens a ProvinceListInfo dialog titled PROVINCES, which its OK
			// closes.
			Assert.Equal("PROVINCES", play.Text("ProvinceListInfo(Clone)/Window/WindowContainer/InfoTitel1"));
			play.Click("ProvinceListInfo(Clone)/ButtonOK/Background");
			Assert.Null(MapPlay.Find("ProvinceListInfo(Clone)"));

			// Starting factory production from Southvale's row works as in the province view and
			// makes that row's speed-up button appear.
			play.Click("Table/000001/FactoryContainer/FactoryWindow/Front");
			MapPlay.Until(() => play.world.Province(3).production == 143);
			MapPlay.Until(() => MapPlay.Find("Table/000001/ButtonContainer/Button") != null);
			int golddollars = user.golddollars;
			play.Click("Table/000001/ButtonContainer/Button");
			// The speed-up is charged to the server-side balance.
			MapPlay.Until(() => user.golddollars < golddollars);

			// Tapping the row's cell leaves the list for the map, with Southvale selected and its
			// ProvinceViewDialog open.
			play.Click("Table/000001/ProvinceCell");
			MapPlay.Until(() => ApplicationController.Instance.currentViewController == GameListViewController.Instance);
			Assert.NotNull(MapPlay.Find("ProvinceViewDialog(Clone)"));
			Assert.Equal(3, play.map.uiState.selectedProvince._uid);
		}
	}

	[Fact]
	public void ArmiesAttackAndMoveWithChosenTroopsAndTheirMarkersCountDownToArrival()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			lock (play.server.gate)
			{
				// armySpeed 40 is set before the client loads the game, so the moves below arrive
				// within the waits' timeouts.
				play.world.armySpeed = 40;
			}
			play.StartGame();
			StandInUser user = play.server.users[UserManager.Instance.userCredentials.SiteUserIdAsInt()];

			// (150, -250) hits Eastmarch, which becomes the target while Northfield stays
			// selected.
			play.Tap(150, -250);
			Assert.Equal(2, play.map.uiState.targetProvince._uid);
			play.Click("AttackButton");
			// Two left clicks lower the infantry slider from 5 to 3 while the tank stays, which
			// the wait matches on the server as 3 infantry, 1 tank, target 2.
			play.Click("SliderInfantry/LeftButton");
			play.Click("SliderInfantry/LeftButton");
			play.Click("ButtonAttack");
			MapPlay.Until(() => play.world.armies.Any(a => a.owner == 1 && a.target == 2 && a.infantry == 3 && a.tanks == 1));

			play.Tap(50, -250);
			// Tapping (50, -250) selects the province whose own army has size 2, the 5 − 3
			// infantry left behind in Northfield.
			MapPlay.Until(() => play.map.OwnArmy(play.map.uiState.selectedProvince)._size == 2);
			int golddollars = user.golddollars;
			// Tapping Southvale now makes it the move target.
			play.Tap(50, -150);
			play.Click("MoveButton");
			play.Click("SliderInfantry/LeftButton");
			// One slider step sends 1 of the 2 infantry; the premium move costs 10 Golddollar once
			// confirmed with OK.
			play.Click("ButtonPremium");
			play.Click("ButtonOK");
			MapPlay.Until(() => user.golddollars == golddollars - 10);
			MapPlay.Until(() => play.map.gameState.armyState._armies.Values.Any(a => a.isMoving() && a._ownerId == 1 && a._size == 1));
			// The marching army is taken from the client's state so its unit id can key its
			// marker.
			Army moving = play.map.gameState.armyState._armies.Values.First(a => a.isMoving() && a._size == 1);
			TextMesh countdown = null;
			// The wait both finds the marker and keeps its Time label, once that label has text.
			MapPlay.Until(() => play.map.map.armyObjs.ContainsKey(moving._unitId) && (countdown = play.map.map.armyObjs[moving._unitId].transform.FindChild("Time").GetComponent<TextMesh>()).text != "");
			// "00:00:0" means fewer than ten seconds remain.
			Assert.StartsWith("00:00:0", countdown.text);

			// Southvale's 3 infantry plus the arriving 1 make 4.
			MapPlay.Until(() => play.map.gameState.mapState.ProvinceStateWithId(3)._garrison._size == 4, 15);
			// The marker is removed once the army has arrived.
			MapPlay.Until(() => !play.map.map.armyObjs.ContainsKey(moving._unitId));

			// The attack on the garrison of Eastmarch fights past its arrival: a fire over the province.
			GameObject fire = null;
			MapPlay.Until(() => (fire = MapPlay.Find("Map_battlefire(Clone)")) != null, 25);
			// The fire sits at the same (150, -250) that was tapped to target Eastmarch.
			Assert.Equal(new Vector2(150, -250), (Vector2)fire.transform.position);
		}
	}

	[Fact]
	public void DiplomacyListsTheNationsAndCarriesMessagesBothWays()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			lock (play.server.gate)
			{
				WorldNation league = play.world.Nation(2);
				// With a user id and a last login, nation 2's cell shows a login line in its
				// description.
				league.userId = 999;
				// lastLogin is held as Unix milliseconds in UTC.
				league.lastLogin = new System.DateTimeOffset(2026, 12, 1, 12, 0, 0, System.TimeSpan.Zero).ToUnixTimeMilliseconds();
				// Nation 2's message to the player is the newer of the two received ones.
				play.world.Send(2, 1, "Hello", "How are you?", World.Now());
				// From a nation the player table doesn't hold.
				play.world.Send(9, 1, "Old news", "", World.Now() - 60000);
			}
			play.StartGame();

			play.Click("DiplomacyButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd);
			var cells = ApplicationController.Instance.diplomacyMenu.GetComponent<DiplomacyViewController>().cells;
			// Cells follow the player table's order: Eastern League, then the player's own nation
			// marked " (You)", then Island Union marked " (AI)" with no send button.
			Assert.Equal("Eastern League", cells[0].titleLabel.text);
			// The description nests one localized string in another: the province count 2 and the
			// last login in year-month-day form.
			Assert.Equal(Localization.Instance.Get("Owns %1$d provinces.\\n%2$@", 2, Localization.Instance.Get("Last login: %@. ", "2026-12-01")), cells[0].descriptionLabel.text);
			Assert.EndsWith(Localization.Instance.Get(" (You)"), cells[1].titleLabel.text);
			Assert.Equal("Island Union" + Localization.Instance.Get(" (AI)"), cells[2].titleLabel.text);
			Assert.False(cells[2].sendMessageButton.gameObject.activeSelf);

			// This click opens a composer addressed to nation 2, as the server check on the
			// receiver shows.
			play.Click("DiplomacyCell(Clone)/ButtonMessageContainer/Background");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd);
			MapPlay.Find("ComposeMessage/BackgroundPanel/TitleInput").GetComponent<UIInput>().value = "Peace?";
			play.Click("ComposeMessage/BackgroundPanel/SendButton");
			MapPlay.Until(() => play.world.messages.Any(m => m.sender == 1 && m.receiver == 2 && m.title == "Peace?"));
			// The client's diplomacy state then holds three messages: the two received and the one
			// sent.
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && play.map.gameState.diplomacyState._messages.Count == 3);

			play.Click("OutboxButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && MapPlay.Find("Outbox/Table/000000") != null);
			Assert.Equal("Peace?", play.Text("Outbox/Table/000000/Discription"));
			play.Click("Outbox/BackButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && MapPlay.Find("InboxButton") != null);

			play.Click("InboxButton");
			// Inbox rows run newest first: 000000 is "Hello" and 000001 the older "Old news".
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && MapPlay.Find("Inbox/Table/000001") != null);
			Assert.Equal("Old news", play.Text("Inbox/Table/000001/Discription"));
			play.Click("Inbox/Table/000000/DiplomacyCell");
			// Opening a message marks it read on the server and fills the compose view with its
			// text.
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && play.world.messages[0].read);
			Assert.Equal("How are you?", MapPlay.Find("ComposeMessage/BackgroundPanel/TextInput").GetComponent<UIInput>().value);
			// A reply keeps the original title "Hello" and goes back to its sender, nation 2.
			play.Click("ComposeMessage/BackgroundPanel/ReplyButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd);
			MapPlay.Find("ReplyComposeMessage/BackgroundPanel/TextInput").GetComponent<UIInput>().value = "Fine.";
			play.Click("ReplyComposeMessage/BackgroundPanel/SendButton");
			MapPlay.Until(() => play.world.messages.Any(m => m.receiver == 2 && m.title == "Hello" && m.text == "Fine."));

			MapPlay.Until(() => MenuView.Instance.isTweenEnd);
			play.Click("ComposeMessage/BackButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && MapPlay.Find("Inbox/Table/000000") != null);
			// The row's message button deletes here, marking the message deleted by nation 1; the
			// row vanishes while 000001 keeps its name.
			play.Click("Inbox/Table/000000/ButtonMessageContainer/Background");
			MapPlay.Until(() => play.world.messages[0].deletedBy.Contains(1));
			Assert.Null(MapPlay.Find("Inbox/Table/000000"));
			// The message from nation 9, which the player table lacks, still opens with its title.
			play.Click("Inbox/Table/000001/DiplomacyCell");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd && play.world.messages[1].read);
			Assert.Equal("Old news", MapPlay.Find("ComposeMessage/BackgroundPanel/TitleInput").GetComponent<UIInput>().value);
		}
	}

	[Fact]
	public void AnActionIsSentOnceAcrossAPauseAndALateAnswer_ItsUpdateAnswersUnderItsOwnMessage()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			play.StartGame();
			CommunicationManager communication = play.map.communicationManager;
			communication.SetAutoUpdateState(false);
			int loaded = 0, updated = 0;
			Callback<GameState> onLoaded = state => loaded++, onUpdate = state => updated++;
			Messenger<GameState>.AddListener("OnGameStateLoaded", onLoaded);
			Messenger<GameState>.AddListener("OnActionUpdate", onUpdate);
			// send queues a diplomacy message action while the test holds play.server.gate, runs
			// whileHeld, then checks that the world got the message exactly once, with no resend
			// adding a second copy.
			System.Action<string, System.Action> send = (title, whileHeld) => {
				MapPlay.Idle();
				// The server holds its answer meanwhile.
				lock (play.server.gate)
				{
					communication.AddUserAction(MessageAction.MessageActionWithReceiver(2, title, "?"), "Could not send message.", new System.Collections.ArrayList { GameStateType.STATE_TYPE_DIPLOMACY }, new System.Collections.ArrayList { 0L });
					MapPlay.Frames(0.2f);
					whileHeld();
				}
				MapPlay.Until(() => play.world.messages.Any(m => m.title == title));
				MapPlay.Idle();
				Assert.Single(play.world.messages, m => m.title == title);
			};
			// Pauses and resumes the engine while the answer is still pending.
			send("Paused", () => { Engine.Pause(true); Engine.Pause(false); });
			// 21 seconds of frames make the answer late.
			send("Late", () => MapPlay.Frames(21));
			Messenger<GameState>.RemoveListener("OnGameStateLoaded", onLoaded);
			Messenger<GameState>.RemoveListener("OnActionUpdate", onUpdate);
			// Answers came as action updates, and a full game-state load never fired.
			Assert.True(updated > 0 && loaded == 0);
		}
	}

	[Fact]
	public void TheHelpButtonShowsTheMapTutorialSlidesInTurn()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			play.StartGame();
			play.Click("GameUI/HelpButton");
			// Slides 1 to 5 each have a NextButton; Next on slide 5 brings back slide 1, whose OK
			// closes the help.
			for (int slide = 1; slide <= 5; slide++)
			{
				play.Click("MapTutorial" + slide + "(Clone)/NextButton");
			}
			play.Click("MapTutorial1(Clone)/OKButton");
			Assert.Null(MapPlay.Find("MapTutorial1(Clone)"));
		}
	}

	[Fact]
	public void TheGameOverDialogShowsWhenTheGameInfoSaysTheGameHasEnded()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			play.StartGame();
			lock (play.server.gate)
			{
				// Provinces 4 and 6 and their armies go to the player after the start, so the
				// client sees this only later, hence the wait of 15.
				foreach (int id in new[] { 4, 6 })
				{
					play.world.Province(id).owner = 1;
					play.world.Army(id).owner = 1;
				}
			}
			MapPlay.Until(() => MapPlay.Find("GameOverDialog(Clone)") != null, 15);
			Assert.Equal("The game is over.", play.Text("GameOverDialog(Clone)/InfoText"));
			play.Click("GameOverDialog(Clone)/ButtonOK");
			Assert.Null(MapPlay.Find("GameOverDialog(Clone)"));
		}
	}

	[Fact]
	public void TheMapRefreshesItselfFollowsAServerSwitchAndLeavesForTheGameList()
	{
		using (var play = new MapPlay())
		{
			play.JoinGame();
			lock (play.server.gate)
			{
				// Southvale loses its army, and province 4's army gets 10 infantry, more than
				// Northfield's 5 infantry and 1 tank.
				play.world.armies.Remove(play.world.Army(3));
				play.world.Army(4).infantry = 10;
			}
			play.StartGame();
			MapViewController map = play.map;
			// (150, -140) selects province 4 before it changes owner.
			play.Tap(150, -140);
			lock (play.server.gate)
			{
				play.world.Province(4).owner = 1;
				play.world.Army(4).owner = 1;
			}
			MapPlay.Until(() => map.gameState.mapState.ProvinceStateWithId(4)._ownerId == 1, 15);
			// The arrow over the own province with the largest garrison, Southvale having none.
			Assert.Equal(Area(map, 4).renderer.bounds.center.y, GameObject.FindGameObjectWithTag("Arrow").transform.position.y);

			SocketConnection updates = map.communicationManager.updateConnection;
			lock (play.server.gate)
			{
				// A server switch is requested under the lock; the update connection held in
				// updates is compared against later.
				play.world.switchServerTo = "127.0.0.1";
			}
			play.Tap(50, -150);
			// Conquered while selected: in the owner's colour once another province is selected.
			Assert.Equal(Area(map, 1).renderer.material.color, Area(map, 4).renderer.material.color);
			play.Click("ProvinceButton");
			// An infantry order is given while the switch is pending; the wait then needs a
			// different, connected update connection.
			play.Click("InfantryWindow/Front");
			MapPlay.Until(() => map.communicationManager.updateConnection != updates && map.communicationManager.updateConnection.IsConnected());
			play.Click("GameUI/BackButton");
			MapPlay.Until(() => MenuView.Instance.isTweenEnd);
			// Going back removes Map, closes the update connection and shows the game list.
			Assert.Null(MapPlay.Find("Map"));
			Assert.False(map.communicationManager.updateConnection.IsConnected());
			Assert.Same(GameListViewController.Instance, ApplicationController.Instance.currentViewController);
			Assert.True(GameListViewController.Instance.viewObject.activeSelf);
		}
	}
}
