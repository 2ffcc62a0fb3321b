// Stand-in for the game's web backend and game server: starts both on 127.0.0.1 and holds their in-memory users and games.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

public class StandInUser
{
	public int id;
	public string csid;
	public string password;
	public string name;
	public string facebookToken;	// linked by a login that carries one
	public int golddollars;
	public List<int> games = new List<int>();
	public List<StandInInvitation> invitations = new List<StandInInvitation>();
}

public class StandInInvitation
{
	public int gameId;
	public int senderId;
	public string senderName;
	public string password;
	public long timestamp;	// s
}

public class StandInServer
{
	public const int DEFAULT_BACKEND_PORT = 18080;
	public const int DEFAULT_GAME_PORT = 18081;
	public const string HOST = "127.0.0.1";

	/// <summary>Held by every request while it reads or changes the state below.</summary>
	public readonly object gate = new object();
	public readonly Dictionary<int, StandInUser> users = new Dictionary<int, StandInUser>();
	public readonly Dictionary<int, World> games = new Dictionary<int, World>();
	public readonly int backendPort;
	public readonly int gamePort;
	public readonly string worldPath;

	StandInServer(int backendPort, int gamePort, string worldPath)
	{
		this.backendPort = backendPort;
		this.gamePort = gamePort;
		this.worldPath = worldPath;
	}

	/// <summary>
	/// Starts the backend (HTTP, base URL http://127.0.0.1:backendPort/) and the game server (TCP on
	/// gamePort) in this process and returns; both serve on background threads.
	/// </summary>
	public static StandInServer Start(int backendPort, int gamePort)
	{
		StandInServer server = new StandInServer(backendPort, gamePort, Path.Combine(AppContext.BaseDirectory, "StandInWorld.json"));
		new GameServer(server);
		new Backend(server);
		return server;
	}

	public static void Main(string[] args)
	{
		int backendPort = args.Length > 0 ? int.Parse(args[0]) : DEFAULT_BACKEND_PORT;
		int gamePort = args.Length > 1 ? int.Parse(args[1]) : DEFAULT_GAME_PORT;
		StandInServer server = Start(backendPort, gamePort);
		Console.WriteLine("backend http://{0}:{1}/  game server {0}:{2}", HOST, backendPort, gamePort);
		new Thread(server.ReadCommands) { IsBackground = true }.Start();
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>
	/// Reads the terminal's lines: "switch &lt;game id&gt;" moves a game, so its next request is told to
	/// switch to this host. The end of input changes nothing; the servers go on.
	/// </summary>
	void ReadCommands()
	{
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int gameId;
			lock (gate) {
				if (words.Length == 2 && words[0] == "switch" && int.TryParse(words[1], out gameId) && games.ContainsKey(gameId)) {
					games[gameId].switchServerTo = HOST;
					Console.WriteLine("game {0}: its next request switches to {1}", gameId, HOST);
				}
				else {
					Console.WriteLine("switch <game id> (games: {0})", string.Join(" ", games.Keys));
				}
			}
		}
	}

	public World NewGame(bool isPrivate, string password)
	{
		World world = World.Load(worldPath);
		world.gameId = games.Count == 0 ? 1 : games.Keys.Max() + 1;
		world.isPrivate = isPrivate;
		world.password = password;
		world.startTime = World.Now();
		games[world.gameId] = world;
		return world;
	}

	/// <summary>The nation's user in a game, if a user plays it.</summary>
	public StandInUser UserOfNation(World world, int nationId)
	{
		WorldNation nation = world.Nation(nationId);
		StandInUser user;
		return nation != null && users.TryGetValue(nation.userId, out user) ? user : null;
	}

	/// <summary>Frees the user's nation in a game and drops the game from the user's list.</summary>
	public void Leave(StandInUser user, World world)
	{
		WorldNation nation = world.NationOfUser(user.id);
		if (nation != null) {
			nation.userId = 0;
		}
		user.games.Remove(world.gameId);
	}
}
