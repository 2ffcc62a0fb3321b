// Stand-in for the game's web backend: answers WebServerConnector's actions over HTTP on 127.0.0.1 from in-memory users, games, invitations and inventory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class Backend
{
	public const int INVITATION_ITEM = 276;

	// join error codes as ProcessJoinGameResponse reads them
	public const int JOINGAME_INVALID_PASSWORD = -13;
	public const int JOINGAME_MAX_CONCURRENT_GAMES = -28;
	public const int JOINGAME_GAME_FULL = -39;
	public const int JOINGAME_NO_GOLDDOLLARS = -40;
	public const int JOINGAME_ALREADY_JOINED = -41;

	StandInServer server;
	HttpListener listener;

	public Backend(StandInServer server)
	{
		this.server = server;
		listener = new HttpListener();
		listener.Prefixes.Add(string.Format("http://{0}:{1}/", StandInServer.HOST, server.backendPort));
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (listener.IsListening) {
			HttpListenerContext context = listener.GetContext();
			ThreadPool.QueueUserWorkItem(_ => Handle(context));
		}
	}

	/// <summary>Splits "k=v&amp;k=v" at the first '=' of each pair; a later key wins.</summary>
	static Dictionary<string, string> Pairs(string text)
	{
		Dictionary<string, string> pairs = new Dictionary<string, string>();
		foreach (string pair in text.Split('&')) {
			int eq = pair.IndexOf('=');
			if (eq > 0) {
				pairs[pair.Substring(0, eq)] = pair.Substring(eq + 1);
			}
		}
		return pairs;
	}

	void Handle(HttpListenerContext context)
	{
		JsonObject reply;
		try {
			if (context.Request.Url.AbsolutePath.EndsWith(".json")) {
				// A .json file asked for is the shop's price table: {productId: price}.
				reply = (JsonObject)JsonSerializer.SerializeToNode(Template().prices);
			}
			else {
				// The action's arguments come base64-encoded in "data" as "k=v&k=v" with spaces as %20.
				string raw = context.Request.RawUrl;
				Dictionary<string, string> query = Pairs(raw.Substring(raw.IndexOf('?') + 1));
				string data = query.ContainsKey("data") ? Encoding.UTF8.GetString(Convert.FromBase64String(Uri.UnescapeDataString(query["data"]))) : string.Empty;
				Dictionary<string, string> args = Pairs(data.Replace("%20", " "));
				lock (server.gate) {
					reply = Answer(query.ContainsKey("action") ? query["action"] : string.Empty, args);
				}
			}
		}
		catch (Exception e) {
			reply = Error(-1, e.Message);
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	static JsonObject Ok(JsonNode result)
	{
		return new JsonObject { ["resultCode"] = 0, ["resultMessage"] = "ok", ["result"] = result };
	}

	static JsonObject Error(int code, string message)
	{
		return new JsonObject { ["resultCode"] = code, ["resultMessage"] = message };
	}

	static string Arg(Dictionary<string, string> args, string key)
	{
		string value;
		return args.TryGetValue(key, out value) ? value : null;
	}

	static string NewSecret(int length)
	{
		return Guid.NewGuid().ToString("N").Substring(0, length);
	}

	World Template()
	{
		return World.Load(server.worldPath);
	}

	JsonObject Session(StandInUser user)
	{
		string sessionToken = NewSecret(32);
		string authTstamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		return new JsonObject { ["userID"] = user.id.ToString(), ["username"] = user.name, ["sessionToken"] = sessionToken, ["authTstamp"] = authTstamp };
	}

	JsonObject Answer(string action, Dictionary<string, string> args)
	{
		string csid = Arg(args, "csid");
		StandInUser byDevice = server.users.Values.FirstOrDefault(u => csid != null && u.csid == csid);
		switch (action) {
		case "loginOrRegister": {
			if (csid == null) {
				return Error(-2, "no csid");
			}
			if (byDevice != null && byDevice.password != Arg(args, "pwd")) {
				return Error(-3, "wrong password");
			}
			bool newAccount = byDevice == null;
			if (newAccount) {
				byDevice = new StandInUser { id = server.users.Count + 1, csid = csid, password = Arg(args, "pwd"), golddollars = Template().startGolddollars };
				string name = Arg(args, "username") ?? "Player";
				byDevice.name = Arg(args, "disambiguateUsername") == "1" || Arg(args, "username") == null ? name + byDevice.id : name;
				server.users[byDevice.id] = byDevice;
			}
			if (Arg(args, "facebook_token") != null) {
				byDevice.facebookToken = Arg(args, "facebook_token");
				Console.WriteLine("login: user {0} {1} with facebook_token {2}", byDevice.id, byDevice.name, byDevice.facebookToken);
			}
			JsonObject result = Session(byDevice);
			result["newAccount"] = newAccount;
			result["isFacebookUser"] = byDevice.facebookToken != null;
			result["hideAds"] = false;
			return Ok(result);
		}
		case "getSessionToken":
			if (byDevice == null || byDevice.password != Arg(args, "pwd")) {
				return Error(-3, "unknown user or wrong password");
			}
			return Ok(Session(byDevice));
		case "log":
			Console.WriteLine("log: {0} {1}", Arg(args, "title"), Arg(args, "label"));
			return Ok(new JsonObject());
		}

		StandInUser user;
		int userId;
		if (!int.TryParse(Arg(args, "userID"), out userId) || !server.users.TryGetValue(userId, out user)) {
			return Error(-5, "unknown user");
		}
		int gameId;
		World game = int.TryParse(Arg(args, "gameID"), out gameId) && server.games.ContainsKey(gameId) ? server.games[gameId] : null;
		switch (action) {
		case "getGames":
			return Ok(new JsonArray(user.games.Select(id => (JsonNode)GameEntry(user, server.games[id])).ToArray()));
		case "joinGame":
			return JoinGame(user, Arg(args, "createCustom") == "1", Arg(args, "joinCustom"));
		case "declineInvite":
			if (user.invitations.RemoveAll(i => i.gameId == gameId) == 0) {
				return Error(-7, "no such invitation");
			}
			return Ok(new JsonObject { ["gameID"] = gameId.ToString() });
		case "getInventory":
			return Ok(Inventory(user));
		case "updateUser": {
			string name = (Arg(args, "username") ?? string.Empty).Trim();
			if (name.Length == 0) {
				return Error(-2, "empty username");
			}
			user.name = name;
			return Ok(new JsonObject { ["username"] = name });
		}
		case "processPayment":
			// billing stand-in: no receipt is ever verified
			return Error(-30, "unpaid: the receipt could not be verified");
		case "getGameServer":
			if (game == null || !user.games.Contains(gameId)) {
				return Error(-6, "not in this game");
			}
			return Ok(StandInServer.HOST);
		case "sendInvite": {
			if (game == null || !user.games.Contains(gameId)) {
				return Error(-6, "not in this game");
			}
			// There is no social network here: the ids are the invited users' ids or names, comma-separated.
			int count = 0;
			foreach (string invited in (Arg(args, "fbUserIDs") ?? string.Empty).Split(',')) {
				StandInUser other = server.users.Values.FirstOrDefault(u => u != user && (u.id.ToString() == invited.Trim() || u.name == invited.Trim()));
				if (other != null) {
					other.invitations.RemoveAll(i => i.gameId == gameId);
					other.invitations.Add(new StandInInvitation { gameId = gameId, senderId = user.id, senderName = user.name, password = Arg(args, "password"), timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });
					count++;
				}
			}
			return Ok(new JsonObject { ["invited"] = count });
		}
		}
		return Error(-1, "unknown action " + action);
	}

	/// <summary>
	/// Public: the first open public game with a free nation, else a new one. createCustom: a new private
	/// game with a new password. joinCustom: the private game with that password.
	/// </summary>
	JsonObject JoinGame(StandInUser user, bool createCustom, string password)
	{
		World template = Template();
		World game = null;
		if (!string.IsNullOrEmpty(password)) {
			game = server.games.Values.FirstOrDefault(g => g.isPrivate && g.password == password);
			if (game == null) {
				return Error(JOINGAME_INVALID_PASSWORD, "invalid password");
			}
			if (user.games.Contains(game.gameId)) {
				return Error(JOINGAME_ALREADY_JOINED, "already joined");
			}
			if (game.FreeNation() == null) {
				return Error(JOINGAME_GAME_FULL, "game full");
			}
		}
		if (user.games.Count >= template.maxGames) {
			return Error(JOINGAME_MAX_CONCURRENT_GAMES, "too many games");
		}
		int price = user.games.Count >= template.freeGames ? template.joinPrice : 0;
		if (price > user.golddollars) {
			return Error(JOINGAME_NO_GOLDDOLLARS, "not enough golddollars");
		}
		if (game == null && !createCustom) {
			game = server.games.Values.FirstOrDefault(g => !g.isPrivate && g.FreeNation() != null && !user.games.Contains(g.gameId));
		}
		if (game == null) {
			game = server.NewGame(createCustom, createCustom ? NewSecret(6) : null);
		}
		user.golddollars -= price;
		WorldNation nation = game.FreeNation();
		nation.userId = user.id;
		nation.lastLogin = World.Now();
		user.games.Add(game.gameId);
		user.invitations.RemoveAll(i => i.gameId == game.gameId);
		return Ok(new JsonObject { ["gameID"] = game.gameId.ToString(), ["password"] = game.password ?? string.Empty });
	}

	/// <summary>One game of the user's list, with GameMetaInfo's field names.</summary>
	JsonObject GameEntry(StandInUser user, World game)
	{
		game.Advance(World.Now());
		WorldNation nation = game.NationOfUser(user.id);
		return new JsonObject {
			["gameID"] = game.gameId.ToString(),
			["title"] = "Game " + game.gameId,
			["isPrivate"] = game.isPrivate,
			["password"] = game.password ?? string.Empty,
			["host"] = StandInServer.HOST,
			["port"] = server.gamePort,
			["nationID"] = nation.id,
			["ownNation"] = nation.name,
			["ownColor"] = nation.color,
			["humanPlayers"] = game.nations.Count(n => n.userId != 0) + "/" + game.nations.Count,
			["numOwnProvinces"] = game.provinces.Count(p => p.owner == nation.id),
			["ownPoints"] = game.Points(nation.id),
			["ownRank"] = game.Rank(nation.id),
		};
	}

	/// <summary>Items as InvitationManager reads them: the premium currency item, and item 276 holding the invitations as a JSON string.</summary>
	JsonArray Inventory(StandInUser user)
	{
		JsonArray invitations = new JsonArray(user.invitations.Select(i => (JsonNode)new JsonObject {
			["gameID"] = i.gameId.ToString(),
			["invitingUserID"] = i.senderId,
			["invitingUser"] = i.senderName,
			["password"] = i.password,
			["tstamp"] = i.timestamp,
		}).ToArray());
		return new JsonArray(
			new JsonObject { ["itemID"] = Template().options["premiumCurrencyItem"].ToString(), ["amount"] = user.golddollars },
			new JsonObject { ["itemID"] = INVITATION_ITEM.ToString(), ["amount"] = user.invitations.Count, ["item"] = invitations.ToJsonString() });
	}
}
