// Stand-in game server's world: one game's nations, provinces, armies and messages, read from StandInWorld.json and changed by actions over time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

public class WorldNation
{
	public int id;
	public string name;
	public int color;
	public int secondaryColor;	// 0xRRGGBB, behind names and rows
	public bool ai;
	public int userId;		// 0: free for a joining user
	public long lastLogin;	// ms
}

public class WorldProvince
{
	public int id;
	public string name;
	public int[] position;
	public int[] border;	// x,y pairs, the last point repeating the first
	public int owner;
	public int production = -1;
	public long productionStart;	// ms
	public long productionEnd;		// ms
	public int repetitions;
	public int factory;
	public int fortress;
}

public class WorldSeaPoint
{
	public int id;
	public int[] position;
}

public class WorldArmy
{
	public int id;
	public int owner;
	public int location;
	public int infantry;
	public int tanks;
	public int target;		// 0: standing
	public long departure;	// ms
	public long arrival;	// ms
	public bool forced;
}

public class WorldMessage
{
	public long id;
	public int sender;
	public int receiver;
	public string title;
	public string text;
	public long time;	// ms
	public bool read;	// by the receiver
	public HashSet<int> deletedBy = new HashSet<int>();	// the nations that deleted their copy
}

public class WorldOffer
{
	public int id;
	public double price;
}

public class World
{
	public const int PRODUCTION_TANK = 1, PRODUCTION_FACTORY = 143, PRODUCTION_FORTRESS = 144;
	public const int OFFER_SPEEDUP_BUILDING = 191, OFFER_SPEEDUP_UNITS = 192, OFFER_QUEUE = 239, OFFER_FORCED_MARCH = 279;

	public Dictionary<string, int> options;
	public int startGolddollars, freeGames, joinPrice, maxGames;
	public Dictionary<string, double> prices;	// product id -> price in USD, the shop's table
	public Dictionary<string, int> productionSeconds;
	public double armySpeed;
	public int fightSeconds;	// how long a march onto a defended foreign province fights before the battle is settled
	public List<WorldOffer> offers;
	public List<WorldNation> nations;
	public List<WorldProvince> provinces;
	public List<WorldSeaPoint> seaPoints;
	public List<int[]> connections;
	public List<WorldArmy> armies;
	public List<WorldMessage> messages = new List<WorldMessage>();

	public int gameId;
	public bool isPrivate;
	public string password;
	public long startTime;
	public string switchServerTo;	// the host the game moved to: the next request is told to switch there

	public static World Load(string path)
	{
		return JsonSerializer.Deserialize<World>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
	}

	public static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	public WorldNation Nation(int id) { return nations.FirstOrDefault(n => n.id == id); }
	public WorldProvince Province(int id) { return provinces.FirstOrDefault(p => p.id == id); }
	public WorldArmy Army(int id) { return armies.FirstOrDefault(a => a.id == id); }
	public WorldOffer Offer(int id) { return offers.FirstOrDefault(o => o.id == id); }
	public WorldNation FreeNation() { return nations.FirstOrDefault(n => !n.ai && n.userId == 0); }
	public WorldNation NationOfUser(int userId) { return nations.FirstOrDefault(n => n.userId == userId); }

	/// <summary>The standing army of a province: its owner's army there that is not marching.</summary>
	public WorldArmy Garrison(WorldProvince p)
	{
		return armies.FirstOrDefault(a => a.location == p.id && a.owner == p.owner && a.target == 0);
	}

	public int Points(int nationId)
	{
		return provinces.Where(p => p.owner == nationId).Sum(p => 10 + p.factory + p.fortress);
	}

	public int Rank(int nationId)
	{
		return 1 + nations.Count(n => Points(n.id) > Points(nationId));
	}

	/// <summary>Runs every production end and army arrival up to now, in time order.</summary>
	public void Advance(long now)
	{
		while (true) {
			WorldProvince p = provinces.Where(x => x.production != -1 && x.productionEnd <= now).OrderBy(x => x.productionEnd).FirstOrDefault();
			WorldArmy a = armies.Where(x => x.target != 0 && Settles(x) <= now).OrderBy(Settles).FirstOrDefault();
			if (p == null && a == null) {
				return;
			}
			if (p != null && (a == null || p.productionEnd <= Settles(a))) {
				FinishProduction(p);
			}
			else {
				Arrive(a);
			}
		}
	}

	void FinishProduction(WorldProvince p)
	{
		long end = p.productionEnd;
		if (p.production == PRODUCTION_FACTORY) {
			p.factory += 10;
		}
		else if (p.production == PRODUCTION_FORTRESS) {
			p.fortress += 10;
		}
		else {
			WorldArmy g = Garrison(p);
			if (g == null) {
				g = new WorldArmy { id = armies.Count == 0 ? 1 : armies.Max(x => x.id) + 1, owner = p.owner, location = p.id };
				armies.Add(g);
			}
			if (p.production == PRODUCTION_TANK) {
				g.tanks++;
			}
			else {
				g.infantry += 1 + p.factory / 10;
			}
		}
		if (p.repetitions > 0) {
			p.repetitions--;
			StartProduction(p, p.production, end);
		}
		else {
			p.production = -1;
			p.productionStart = p.productionEnd = 0;
		}
	}

	void StartProduction(WorldProvince p, int production, long start)
	{
		p.production = production;
		p.productionStart = start;
		p.productionEnd = start + 1000L * productionSeconds[production.ToString()];
	}

	static int Strength(WorldArmy a)
	{
		return a == null ? 0 : a.infantry + 3 * a.tanks;
	}

	static void Reduce(WorldArmy a, double keep)
	{
		a.infantry = (int)(a.infantry * keep);
		a.tanks = (int)(a.tanks * keep);
		if (a.infantry + a.tanks == 0) {
			a.infantry = 1;
		}
	}

	/// <summary>The garrison with troops that a marching army fights for its foreign target, if any.</summary>
	public WorldArmy Defender(WorldArmy a)
	{
		WorldProvince target = Province(a.target);
		WorldArmy g = target.owner == a.owner ? null : Garrison(target);
		return Strength(g) > 0 ? g : null;
	}

	/// <summary>When a marching army's move is settled: at its arrival, or after a fight there against a defender.</summary>
	long Settles(WorldArmy a)
	{
		return a.arrival + (Defender(a) == null ? 0 : 1000L * fightSeconds);
	}

	/// <summary>An army reaching its target joins the garrison of an own province or fights for a foreign one.</summary>
	void Arrive(WorldArmy a)
	{
		WorldProvince p = Province(a.target);
		a.location = p.id;
		a.target = 0;
		a.forced = false;
		WorldArmy g = armies.FirstOrDefault(x => x != a && x.location == p.id && x.owner == p.owner && x.target == 0);
		if (p.owner == a.owner) {
			if (g != null) {
				g.infantry += a.infantry;
				g.tanks += a.tanks;
				armies.Remove(a);
			}
			return;
		}
		double attack = Strength(a);
		double defence = Strength(g) * (1 + 0.025 * p.fortress);
		if (attack > defence) {
			if (g != null) {
				armies.Remove(g);
			}
			Reduce(a, 1 - defence / attack);
			p.owner = a.owner;
			p.production = -1;
			p.repetitions = 0;
			p.productionStart = p.productionEnd = 0;
		}
		else {
			armies.Remove(a);
			if (g != null) {
				Reduce(g, 1 - attack / Math.Max(defence, 1));
			}
		}
	}

	static double Distance(int[] from, int[] to)
	{
		double dx = to[0] - from[0], dy = to[1] - from[1];
		return Math.Sqrt(dx * dx + dy * dy);
	}

	/// <summary>Golddollars a forced march of these units costs.</summary>
	public int ForcedMarchPrice(int units)
	{
		WorldOffer o = Offer(OFFER_FORCED_MARCH);
		return (int)Math.Ceiling(o.price) * units;
	}

	/// <summary>Sends units of an own standing army to a province; returns the golddollars spent, or throws with the reason.</summary>
	public int Move(int nationId, int armyId, int targetId, int infantry, int tanks, bool forced, int golddollars, long now)
	{
		WorldArmy a = Army(armyId);
		WorldProvince target = Province(targetId);
		if (a == null || a.owner != nationId || a.target != 0) {
			throw new InvalidOperationException("no such army of yours standing");
		}
		if (target == null || target.id == a.location) {
			throw new InvalidOperationException("no such target province");
		}
		if (infantry < 0 || tanks < 0 || infantry + tanks == 0 || infantry > a.infantry || tanks > a.tanks) {
			throw new InvalidOperationException("the army has not that many units");
		}
		int price = forced ? ForcedMarchPrice(infantry + tanks) : 0;
		if (price > golddollars) {
			throw new InvalidOperationException("not enough golddollars for a forced march");
		}
		// The marching units split off, so the province keeps its garrison, empty when all of them leave:
		// the map reads a garrison in every own province.
		a.infantry -= infantry;
		a.tanks -= tanks;
		WorldArmy moving = new WorldArmy { id = armies.Max(x => x.id) + 1, owner = nationId, location = a.location, infantry = infantry, tanks = tanks };
		armies.Add(moving);
		double seconds = Distance(Province(a.location).position, target.position) / armySpeed;
		moving.target = targetId;
		moving.forced = forced;
		moving.departure = now;
		moving.arrival = now + (long)(1000 * (forced ? seconds / 2 : seconds));
		return price;
	}

	/// <summary>Sets or queues production in own provinces; returns the golddollars spent, or throws with the reason.</summary>
	public int Produce(int nationId, List<int> provinceIds, int production, int repetitions, int golddollars, long now)
	{
		if (!productionSeconds.ContainsKey(production.ToString())) {
			throw new InvalidOperationException("unknown production");
		}
		int price = 0;
		foreach (int id in provinceIds) {
			WorldProvince p = Province(id);
			if (p == null || p.owner != nationId) {
				throw new InvalidOperationException("not your province");
			}
			if (production == PRODUCTION_TANK && p.factory < options["factoryLevelTanks"]) {
				throw new InvalidOperationException("the factory level is too low for tanks");
			}
			// The first queued order is free: the client asks to pay only for those after it.
			if (p.production == production && repetitions > Math.Max(p.repetitions, 1)) {
				price += (int)Math.Ceiling(Offer(OFFER_QUEUE).price) * (repetitions - Math.Max(p.repetitions, 1));
			}
		}
		if (price > golddollars) {
			throw new InvalidOperationException("not enough golddollars to queue the order");
		}
		foreach (int id in provinceIds) {
			WorldProvince p = Province(id);
			if (p.production != production) {
				StartProduction(p, production, now);
			}
			p.repetitions = Math.Max(repetitions, 0);
		}
		return price;
	}

	/// <summary>Golddollars to finish a province's production now: the offer's price per hour left, in hundreds, at least 100.</summary>
	public int SpeedupPrice(WorldProvince p, long now)
	{
		int offerId = p.production == PRODUCTION_FACTORY || p.production == PRODUCTION_FORTRESS ? OFFER_SPEEDUP_BUILDING : OFFER_SPEEDUP_UNITS;
		double price = Math.Ceiling(Offer(offerId).price / 100 * ((p.productionEnd - now) / 1000) / 3600) * 100;
		return (int)Math.Max(price, 100);
	}

	/// <summary>Finishes a province's production now; returns the golddollars spent, or throws with the reason.</summary>
	public int Speedup(int nationId, int offerId, int provinceId, int golddollars, long now)
	{
		WorldProvince p = Province(provinceId);
		if (p == null || p.owner != nationId || p.production == -1) {
			throw new InvalidOperationException("nothing to speed up in that province");
		}
		if (Offer(offerId) == null) {
			throw new InvalidOperationException("unknown offer");
		}
		int price = SpeedupPrice(p, now);
		if (price > golddollars) {
			throw new InvalidOperationException("not enough golddollars to speed up");
		}
		p.productionEnd = now;
		Advance(now);
		return price;
	}

	public void Send(int sender, int receiver, string title, string text, long now)
	{
		if (Nation(receiver) == null) {
			throw new InvalidOperationException("no such nation");
		}
		long id = messages.Count == 0 ? 1 : messages.Max(m => m.id) + 1;
		messages.Add(new WorldMessage { id = id, sender = sender, receiver = receiver, title = title, text = text, time = now });
	}

	public WorldMessage OwnMessage(int nationId, long id)
	{
		WorldMessage m = messages.FirstOrDefault(x => x.id == id && (x.receiver == nationId || x.sender == nationId));
		if (m == null) {
			throw new InvalidOperationException("no such message");
		}
		return m;
	}
}
