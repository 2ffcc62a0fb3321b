/*
 * Builds game-server replies byte by byte with BinaryMelmeraWriter and runs them through
 * ResponseDecoder, GameStateDecoder and the GameState imports. Replies writes the RPC header, the
 * length-prefixed state records, and sample mod, inventory, map and army states. Its Decode method
 * checks that a reply holds persistent states and decodes them at protocol V5. The three test
 * classes that put a collection attribute on GameStateDecoder share that collection, and xUnit
 * runs tests in one collection one after another. ArmyMovementTests checks the position of a
 * moving army.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Writes replies of the game server as the state decoders read them.
/// </summary>
static class Replies
{
	/// <summary>
	/// Writes one part of a reply into the given writer; used both for whole states and for the
	/// bodies of states.
	/// </summary>
	public delegate void Content (BinaryMelmeraWriter w);

	/// <summary>
	/// Layout: the class name, an int 0, a type byte from MelmeraMagicBytes, then the value. For
	/// example, EXT_INT is followed by WriteInt(42).
	/// </summary>
	public static byte[] Rpc (MelmeraMagicBytes type, Content value)
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		w.WriteString ("ultshared.rpc.UltRpcResponse");
		w.WriteInt (0);
		w.WriteByte ((byte)type);
		value (w);
		return w.GetBuffer ();
	}

	/// <summary>
	/// Each state: class name, int length (of the type and content), int state type, content.
	/// </summary>
	public static void State (BinaryMelmeraWriter w, string className, GameStateType type, Content content)
	{
		// The body goes into its own writer so its length is known before anything is written to
		// w. That length lets the decoder skip a state class it does not know, as
		// UnknownStateClassIsSkippedByItsLength shows.
		BinaryMelmeraWriter body = new BinaryMelmeraWriter ();
		body.WriteInt ((int)type);
		content (body);
		w.WriteString (className);
		w.WriteInt ((int)body.Length ());
		w.WriteBytes (body.GetBuffer ());
	}

	/// <summary>
	/// States are written back to back with no count in front, so the end of the buffer ends the
	/// list.
	/// </summary>
	public static byte[] States (params Content[] states)
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		foreach (Content state in states)
			state (w);
		return w.GetBuffer ();
	}

	public static Dictionary<GameStateType, PersistantState> Decode (byte[] reply)
	{
		GameServerResponse response = new ResponseDecoder ().decodeResponse (reply);
		Assert.Equal (ResponseType.PERSISTANT_STATES, response.responseType);
		return new GameStateDecoder ().DecodeGameStates ((BinaryMelmeraReader)response.payload, (int)ProtocolVersion.V5, 0);
	}

	/// <summary>
	/// Each sample state starts with two longs, and the first differs per state: 11 mod, 12
	/// inventory, 13 map, 14 army. For the map it is read back as serverHash. Here it is followed
	/// by an option count of 1, the name and the value.
	/// </summary>
	public static Content Mod (string option, int value)
	{
		return w => State (w, "ultshared.UltModState", GameStateType.STATE_TYPE_MOD, b => {
			b.WriteLong (11); b.WriteLong (1000);
			b.WriteInt (1); b.WriteString (option); b.WriteInt (value);
		});
	}

	/// <summary>
	/// Same shape as Mod, with item id and amount in place of option name and value.
	/// </summary>
	public static Content Inventory (int item, int amount)
	{
		return w => State (w, "ultshared.UltInventory", GameStateType.STATE_TYPE_INVENTORY, b => {
			b.WriteLong (12); b.WriteLong (1000);
			b.WriteInt (1); b.WriteInt (item); b.WriteInt (amount);
		});
	}

	/// <summary>
	/// Fields: id, owner, production 0, production event start 5000 and time 65000, repetition 2,
	/// then the stationary army id. After them comes one upgrade entry whose 3 is read back as the
	/// factory-level condition.
	/// </summary>
	public static void Province (BinaryMelmeraWriter b, int id, int owner, int army)
	{
		b.WriteInt (id); b.WriteInt (owner);
		b.WriteInt (0); b.WriteLong (5000); b.WriteLong (65000); b.WriteInt (2);
		b.WriteInt (army);
		b.WriteInt (1); b.WriteInt (Province_upgrade_t.PROVINCE_UPGRADE_FACTORY ()); b.WriteInt (3);
	}

	/// <summary>
	/// Provinces 1 (nation 1), 2 and 3 (nation 2) in a row by land; 1 to 4 (nation 3) across sea
	/// point 100. Army 10 stands in 1, 11 in 3.
	/// </summary>
	public static Content Map ()
	{
		// After the two longs comes a false flag, read back as reducedMap. Then 4 provinces
		// follow, each with id, name, centre point and a closed 5-point square.
		return w => State (w, "ultshared.UltMapState", GameStateType.STATE_TYPE_MAP, b => {
			b.WriteLong (13); b.WriteLong (1000);
			b.WriteBool (false);
			b.WriteInt (4);
			for (int id = 1; id <= 4; id++) {
				b.WriteInt (id); b.WriteString ("P" + id); b.WritePoint (new PointI (id * 100 + 50, 50));
				b.WriteByte ((byte)MelmeraMagicBytes.EXT_POLYGON); b.WriteInt (5);
				int[] square = { 0, 0, 100, 0, 100, 100, 0, 100, 0, 0 };
				// Even indices are x, so each square is shifted right by id*100. Province 2 spans
				// x 200 to 300 and y 0 to 100, with centre (250,50).
				for (int i = 0; i < square.Length; i++)
					b.WriteInt (square [i] + (i % 2 == 0 ? id * 100 : 0));
			}
			// One sea point follows, id 100 at (150,300), then 4 connections written as id pairs.
			// The decoder test sees the first as a LandConnection and the fourth as a
			// SeaConnection.
			b.WriteInt (1); b.WriteInt (100); b.WritePoint (new PointI (150, 300));
			b.WriteInt (4);
			foreach (int[] c in new int[][] { new[] { 1, 2 }, new[] { 2, 3 }, new[] { 1, 100 }, new[] { 100, 4 } }) {
				b.WriteInt (c [0]); b.WriteInt (c [1]);
			}
			b.WriteInt (4);
			// One province state per province: army 10 stationed in 1 and army 11 in 3.
			Province (b, 1, 1, 10); Province (b, 2, 2, 0); Province (b, 3, 2, 11); Province (b, 4, 3, 0);
		});
	}

	/// <summary>
	/// Fields: id, owner, location, then the position at the province centre. Then come two zero
	/// ints, fight status none, the arrival time, and two unit kinds with counts. Last is a flag,
	/// followed by the target and start time only when the army moves.
	/// </summary>
	public static void Army (BinaryMelmeraWriter b, int id, int owner, int location, int infantry, int tanks, int target, long start, long arrival)
	{
		b.WriteInt (id); b.WriteInt (owner); b.WriteInt (location); b.WritePoint (new PointI (location * 100 + 50, 50));
		b.WriteInt (0); b.WriteInt (0); b.WriteInt (Unit_fightstatus_t.UNIT_FIGHTSTATUS_NONE); b.WriteLong (arrival);
		b.WriteInt (2);
		b.WriteInt (Unit_t.UNIT_INFANTRY ()); b.WriteInt (infantry);
		b.WriteInt (Unit_t.UNIT_ARMOR ()); b.WriteInt (tanks);
		// A target of 0 writes only the 0 flag. Otherwise the target is a province centre: target
		// 3 gives (350,50).
		b.WriteInt (target == 0 ? 0 : 1);
		if (target != 0) {
			b.WritePoint (new PointI (target * 100 + 50, 50)); b.WriteLong (start);
		}
	}

	/// <summary>
	/// Army 10 of nation 1 in province 1, 11 of nation 2 in 3, 12 of nation 1 marching from 2 to 3.
	/// </summary>
	public static Content Armies ()
	{
		return w => State (w, "ultshared.UltArmyState", GameStateType.STATE_TYPE_ARMY, b => {
			b.WriteLong (14); b.WriteLong (1000);
			b.WriteInt (3);
			Army (b, 10, 1, 1, 5, 1, 0, 0, 0);
			Army (b, 11, 2, 3, 4, 0, 0, 0, 0);
			// Army 12 has 2 infantry and 2 tanks. It moves to province 3 from time 10000 and
			// arrives at 70000.
			Army (b, 12, 1, 2, 2, 2, 3, 10000, 70000);
		});
	}
}

// GameStateDecoder registers its decoders in a static table on first use.
[Collection ("GameStateDecoder")]
public class ResponseDecoderTests
{
	[Fact]
	public void RpcRepliesGiveIntegerMessageOrErrorWithoutItsPrefix ()
	{
		ResponseDecoder decoder = new ResponseDecoder ();
		// The type byte after the header picks the response: EXT_INT gives INTEGER with an int
		// payload, EXT_STRING a MESSAGE, and EXT_STRING_ERROR an ERROR.
		GameServerResponse integer = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_INT, w => w.WriteInt (42)));
		Assert.Equal (ResponseType.INTEGER, integer.responseType);
		Assert.Equal (42, integer.payload);
		Assert.True (integer.IsOk ());

		GameServerResponse message = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_STRING, w => w.WriteString ("ok")));
		Assert.Equal (ResponseType.MESSAGE, message.responseType);
		Assert.Equal ("ok", message.payload);

		GameServerResponse error = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_STRING_ERROR, w => w.WriteString ("ultshared.UltException: Not enough golddollars")));
		Assert.Equal (ResponseType.ERROR, error.responseType);
		// The error text loses the exception class prefix, up to and including the ": ".
		Assert.Equal ("Not enough golddollars", error.payload);
		Assert.False (error.IsOk ());
	}

	[Fact]
	public void SwitchServerExceptionNamesTheNewHost ()
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		// This reply has no type byte: the class name alone marks it, and the string after the int
		// 0 is the new host.
		w.WriteString ("ultshared.rpc.UltSwitchServerException");
		w.WriteInt (0);
		w.WriteString ("127.0.0.1");
		GameServerResponse response = new ResponseDecoder ().decodeResponse (w.GetBuffer ());
		Assert.Equal (ResponseType.SWITCH_SERVER, response.responseType);
		Assert.Equal ("127.0.0.1", response.payload);
		Assert.False (response.IsOk ());
	}

	[Fact]
	public void ProvinceReplyIsReadByDecodeProvinceStateAndStateReplyByTheStateDecoder ()
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		w.WriteString ("ultshared.UltProvince");
		w.WriteInt (0);
		Replies.Province (w, 7, 2, 11);
		GameServerResponse province = new ResponseDecoder ().decodeResponse (w.GetBuffer ());
		Assert.Equal (ResponseType.PROVINCE, province.responseType);
		// A province reply keeps its payload as a reader, which the caller hands to
		// MapStateDecoder.
		ProvinceState state = new MapStateDecoder ().DecodeProvinceState ((BinaryMelmeraReader)province.payload, (int)ProtocolVersion.V5, 0);
		// The order follows Replies.Province. The production times are longs, so 5000L and 65000L
		// are needed for the boxed values to compare equal.
		Assert.Equal (new object[] { 7, 2, 0, 5000L, 65000L, 2, 11 },
			new object[] { state._locationId, state._ownerId, state._production, state._productionEventStartTime, state._productionEventTime, state._productionRepetition, state._stationaryArmyId });
		Assert.Equal (3, state._upgrades [Province_upgrade_t.PROVINCE_UPGRADE_FACTORY_LEVEL]._condition);
	}

	[Fact]
	public void EmptyPacketIsInvalid ()
	{
		// An empty buffer does not throw; it gives a response that is invalid and not OK.
		GameServerResponse response = new ResponseDecoder ().decodeResponse (new byte[0]);
		Assert.False (response.Valid);
		Assert.False (response.IsOk ());
	}
}

[Collection ("GameStateDecoder")]
public class GameStateDecoderTests
{
	[Fact]
	public void SeveralStatesInARowAreAllDecoded ()
	{
		Dictionary<GameStateType, PersistantState> states = Replies.Decode (Replies.States (
			Replies.Mod ("premiumCurrencyItem", 1), Replies.Map (), Replies.Armies (), Replies.Inventory (1, 250)));
		Assert.Equal (4, states.Count);
		Assert.Equal (1, ((ModState)states [GameStateType.STATE_TYPE_MOD])._options ["premiumCurrencyItem"]);
		Assert.Equal (250, ((Inventory)states [GameStateType.STATE_TYPE_INVENTORY]).GetAmountOfItem (1));

		MapAndMapState map = (MapAndMapState)states [GameStateType.STATE_TYPE_MAP];
		Assert.False (map.reducedMap);
		Assert.Equal (13, map.mapState.serverHash);
		Assert.Equal ("P2", map.map.ProvinceWithId (2)._name);
		// The 5 points include the closing point that repeats the first.
		Assert.Equal (5, map.map.ProvinceWithId (2)._border.NumPoints);
		Assert.Equal (4, map.map._connections.Count);
		Assert.IsType<LandConnection> (map.map._connections [0]);
		Assert.IsType<SeaConnection> (map.map._connections [3]);
		Assert.Equal (4, map.mapState._provinceStates.Count);

		Army army = ((ArmyState)states [GameStateType.STATE_TYPE_ARMY])._armies [12];
		// _size adds up all units: 2 infantry + 2 tanks = 4.
		Assert.Equal (4, army._size);
		Assert.Equal (2, army._units [Unit_t.UNIT_ARMOR ()]._size);
		Assert.True (army.isMoving ());
		// Province 3's centre is at x 3*100+50 = 350.
		Assert.Equal (350, ((MoveCommand)army._commands [0])._targetPos.X);
		Assert.Equal (70000, army._targetArrivalTime);
	}

	[Fact]
	public void UnknownStateClassIsSkippedByItsLength ()
	{
		// The state with type 99 has no known class and is skipped by its length prefix, so the
		// inventory after it is still read.
		Dictionary<GameStateType, PersistantState> states = Replies.Decode (Replies.States (
			Replies.Mod ("factoryLevelTanks", 2),
			w => Replies.State (w, "ultshared.UltWeatherState", (GameStateType)99, b => { b.WriteLong (1); b.WriteString ("rain"); }),
			Replies.Inventory (1, 250)));
		Assert.Equal (new[] { GameStateType.STATE_TYPE_MOD, GameStateType.STATE_TYPE_INVENTORY }, states.Keys);
	}

	[Fact]
	public void StateWithoutDecoderOrCutShortClearsTheWholeResult ()
	{
		// STATE_TYPE_ADMIN has no decoder, and the valid mod state before it is discarded too.
		byte[] noDecoder = Replies.States (Replies.Mod ("a", 1),
			w => Replies.State (w, "ultshared.UltAdminState", GameStateType.STATE_TYPE_ADMIN, b => { b.WriteLong (1); b.WriteLong (2); }));
		Assert.Empty (Replies.Decode (noDecoder));

		byte[] whole = Replies.States (Replies.Mod ("a", 1), Replies.Armies ());
		// Dropping the last 3 bytes cuts the army state short, and again nothing is returned.
		byte[] cut = new byte[whole.Length - 3];
		System.Array.Copy (whole, cut, cut.Length);
		Assert.Empty (Replies.Decode (cut));
	}
}

public class ArmyMovementTests
{
	[Fact]
	public void PositionRunsFromTheMoveStartToTheTargetUntilArrival ()
	{
		Army army = new Army ();
		army._position = new Vector2 (100, 50);
		army._targetArrivalTime = 70000;
		// With no move command, CalcPositionAt returns _position at any time.
		Assert.Equal (new Vector2 (100, 50), army.CalcPositionAt (30, 0));
		MoveCommand move = new MoveCommand ();
		move._targetPos = new PointI (400, 350);
		move._startTime = 10000;
		army._commands.Add (move);

		// Times passed in are seconds, while start and arrival are milliseconds. Before 10 s the
		// army stands at its start. At 30 s it is a third of the way between 10 s and 70 s:
		// (100,50) + (300,300)/3 = (200,150). After 70 s it stands at the target.
		Assert.Equal (new Vector2 (100, 50), army.CalcPositionAt (5, 0));
		Assert.Equal (new Vector2 (200, 150), army.CalcPositionAt (30, 0));
		// The client's clock runs lag seconds ahead of the server's.
		Assert.Equal (new Vector2 (200, 150), army.CalcPositionAt (35, 5));
		Assert.Equal (new Vector2 (400, 350), army.CalcPositionAt (90, 0));
	}
}

[Collection ("GameStateDecoder")]
public class GameStateImportTests
{
	static GameState Loaded ()
	{
		// Map and armies are imported in one update. Nation id 1 in GameMetaInfo makes province 1
		// the own province in the visibility checks.
		GameState game = new GameState (new GameMetaInfo (1, 1, "127.0.0.1"));
		game.ImportUpdate (Replies.Decode (Replies.States (Replies.Map (), Replies.Armies ())));
		return game;
	}

	static bool[] Visible (GameState game)
	{
		bool[] visible = new bool[4];
		for (int id = 1; id <= 4; id++)
			visible [id - 1] = game.mapState.ProvinceStateWithId (id)._visible;
		return visible;
	}

	/// <summary>
	/// Decodes a single province reply through ResponseDecoder and MapStateDecoder, as in
	/// ProvinceReplyIsReadByDecodeProvinceStateAndStateReplyByTheStateDecoder.
	/// </summary>
	static ProvinceState ProvinceReply (int id, int owner, int army)
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		w.WriteString ("ultshared.UltProvince");
		w.WriteInt (0);
		Replies.Province (w, id, owner, army);
		GameServerResponse response = new ResponseDecoder ().decodeResponse (w.GetBuffer ());
		return new MapStateDecoder ().DecodeProvinceState ((BinaryMelmeraReader)response.payload, (int)ProtocolVersion.V5, 0);
	}

	[Fact]
	public void MapAndArmiesGiveVisibilityAndGarrisons ()
	{
		List<GameStateType> changes = new List<GameStateType> ();
		Callback<GameState, GameStateType> onChanged = (state, type) => changes.Add (type);
		Messenger<GameState, GameStateType>.AddListener ("OnStateChanged", onChanged);
		try {
			GameState game = Loaded ();
			// One OnStateChanged broadcast per imported state type, MAP before ARMY.
			Assert.Equal (new[] { GameStateType.STATE_TYPE_MAP, GameStateType.STATE_TYPE_ARMY }, changes);
			// Own province 1, its land neighbour 2 and province 4 across one sea point.
			Assert.Equal (new[] { true, true, false, true }, Visible (game));
			// The map's province points to the very state object held in mapState.
			Assert.Same (game.mapState.ProvinceStateWithId (1), game.map.ProvinceWithId (1)._provinceState);
			Dictionary<int, Army> armies = game.armyState._armies;
			// The stationary army id in province 1's state links army 10 as garrison. Army 12 is
			// on the march and is not a garrison.
			Assert.Same (armies [10], game.mapState.ProvinceStateWithId (1)._garrison);
			Assert.True (armies [11]._isGarrison);
			Assert.False (armies [12]._isGarrison);
		} finally {
			Messenger<GameState, GameStateType>.RemoveListener ("OnStateChanged", onChanged);
		}
	}

	[Fact]
	public void ProvinceStateWithNewOwnerRecalculatesVisibilityAndRelinksGarrisons ()
	{
		Callback<GameState, GameStateType> onChanged = (state, type) => { };
		Messenger<GameState, GameStateType>.AddListener ("OnStateChanged", onChanged);
		try {
			GameState game = Loaded ();
			// Nation 1 takes province 3 with army 12 stationed there. Visibility is recalculated,
			// so all four provinces are visible. The garrison flag moves from army 11 to army 12.
			ProvinceState conquered = ProvinceReply (3, 1, 12);
			game.ImportProvinceState (conquered);
			Assert.Equal (new[] { true, true, true, true }, Visible (game));
			Assert.Same (conquered, game.map.ProvinceWithId (3)._provinceState);
			Assert.Same (game.armyState._armies [12], conquered._garrison);
			Assert.True (game.armyState._armies [12]._isGarrison);
			Assert.False (game.armyState._armies [11]._isGarrison);

			// Same owner: the visibility held is kept, not the one decoded.
			ProvinceState same = ProvinceReply (2, 2, 0);
			game.ImportProvinceState (same);
			// The decoded object is stored, with the visibility of the state it replaces carried
			// over into it.
			Assert.True (same._visible);
		} finally {
			Messenger<GameState, GameStateType>.RemoveListener ("OnStateChanged", onChanged);
		}
	}

	[Fact]
	public void InventoryGivesGolddollarsFromTheItemModStateNames ()
	{
		List<string> golddollars = new List<string> ();
		Callback<GameState, GameStateType> onChanged = (state, type) => { };
		Callback<string> onGolddollars = amount => golddollars.Add (amount);
		Messenger<GameState, GameStateType>.AddListener ("OnStateChanged", onChanged);
		Messenger<string>.AddListener ("OnGoldDollarsChanged", onGolddollars);
		UserManager.Instance = new UserManager ();
		try {
			// Starts at 5 to show that the first import leaves goldmarks alone: no mod state has
			// yet named item 7 as premiumCurrencyItem.
			UserManager.Instance.goldmarks = 5;
			GameState game = new GameState (new GameMetaInfo (1, 1, "127.0.0.1"));
			game.ImportUpdate (Replies.Decode (Replies.States (Replies.Inventory (7, 250))));
			Assert.Equal (5, UserManager.Instance.goldmarks);

			// Once the mod state sets premiumCurrencyItem to 7, item 7's amount becomes goldmarks
			// and is broadcast as a string. The next import carries no mod state, yet still
			// applies, so the option stays known from before.
			game.ImportUpdate (Replies.Decode (Replies.States (Replies.Mod ("premiumCurrencyItem", 7), Replies.Inventory (7, 250))));
			Assert.Equal (250, UserManager.Instance.goldmarks);
			game.ImportUpdate (Replies.Decode (Replies.States (Replies.Inventory (7, 0))));
			Assert.Equal (0, UserManager.Instance.goldmarks);
			// Only two broadcasts, and none for the first import.
			Assert.Equal (new[] { "250", "0" }, golddollars);
		} finally {
			// UserManager.Instance is static, so it is cleared for the other tests.
			UserManager.Instance = null;
			Messenger<string>.RemoveListener ("OnGoldDollarsChanged", onGolddollars);
			Messenger<GameState, GameStateType>.RemoveListener ("OnStateChanged", onChanged);
		}
	}
}
