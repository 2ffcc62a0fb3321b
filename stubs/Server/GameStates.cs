// Stand-in game server's state replies: each game state written from the world in the order its decoder in src/ reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

public static class GameStates
{
	/// <summary>What a complete request gets after the wrapper; the mod options come before the inventory that needs them.</summary>
	static readonly GameStateType[] ALL = {
		GameStateType.STATE_TYPE_MOD, GameStateType.STATE_TYPE_PREMIUM, GameStateType.STATE_TYPE_GAME_INFO,
		GameStateType.STATE_TYPE_PLAYER, GameStateType.STATE_TYPE_NEWSPAPER, GameStateType.STATE_TYPE_MAP,
		GameStateType.STATE_TYPE_ARMY, GameStateType.STATE_TYPE_DIPLOMACY, GameStateType.STATE_TYPE_INVENTORY,
		GameStateType.STATE_TYPE_USER_OTPIONS, GameStateType.STATE_TYPE_SPY,
	};

	static string ClassName(GameStateType type)
	{
		return PersistantState.GetAllStateTypes().First(entry => entry.Value == type).Key;
	}

	/// <summary>A state's hash: taken from its content, so an unchanged state keeps it; never 0 (the client's "none held").</summary>
	static long Hash(byte[] content)
	{
		return (BitConverter.ToInt64(SHA256.HashData(content), 0) & long.MaxValue) | 1;
	}

	/// <summary>
	/// States for an UpdateGameStateAction. One province (its id in the hash) comes alone as UltProvince; the
	/// complete wrapper brings every state; otherwise each state asked for whose hash changed. Nothing
	/// changed: a message.
	/// </summary>
	public static byte[] Reply(StandInServer server, World world, StandInUser user, int nationId, List<KeyValuePair<GameStateType, long>> requested, long now)
	{
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter();
		if (requested.Count == 1 && requested[0].Key == GameStateType.STATE_TYPE_PROVINCE_STATE) {
			WorldProvince province = world.Province((int)requested[0].Value);
			if (province == null) {
				return GameServer.Error("no such province");
			}
			writer.WriteString(ClassName(GameStateType.STATE_TYPE_PROVINCE_STATE));
			writer.WriteInt(0);
			WriteProvinceState(writer, world, province);
			return writer.GetBuffer();
		}
		bool complete = requested.Any(r => r.Key == GameStateType.STATE_TYPE_COMPLETE_WRAPPER);
		IEnumerable<KeyValuePair<GameStateType, long>> types = complete
			? new[] { GameStateType.STATE_TYPE_COMPLETE_WRAPPER }.Concat(ALL).Select(t => new KeyValuePair<GameStateType, long>(t, 0))
			: requested;
		bool any = false;
		foreach (KeyValuePair<GameStateType, long> entry in types) {
			BinaryMelmeraWriter content = new BinaryMelmeraWriter();
			if (!WriteContent(content, entry.Key, server, world, user, nationId, now, false)) {
				continue;
			}
			byte[] bytes = content.GetBuffer();
			long hash = Hash(bytes);
			if (hash == entry.Value) {
				continue;
			}
			// The map never changes: a client holding none (hash 0) gets it with the state.
			if (entry.Key == GameStateType.STATE_TYPE_MAP && entry.Value == 0) {
				content = new BinaryMelmeraWriter();
				WriteContent(content, entry.Key, server, world, user, nationId, now, true);
				bytes = content.GetBuffer();
			}
			// class name, length of what follows it (type, hash, timestamp, content), type, hash, timestamp, content
			writer.WriteString(ClassName(entry.Key));
			writer.WriteInt(4 + 8 + 8 + bytes.Length);
			writer.WriteInt((int)entry.Key);
			writer.WriteLong(hash);
			writer.WriteLong(now);
			writer.WriteBytes(bytes);
			any = true;
		}
		return any ? writer.GetBuffer() : GameServer.Message("unchanged");
	}

	/// <summary>Writes the content after hash and timestamp; false for a type the stand-in does not hold.</summary>
	static bool WriteContent(BinaryMelmeraWriter w, GameStateType type, StandInServer server, World world, StandInUser user, int nationId, long now, bool fullMap)
	{
		switch (type) {
		case GameStateType.STATE_TYPE_MOD:
			w.WriteInt(world.options.Count);
			foreach (KeyValuePair<string, int> option in world.options) {
				w.WriteString(option.Key);
				w.WriteInt(option.Value);
			}
			return true;
		case GameStateType.STATE_TYPE_PREMIUM:
			w.WriteInt(world.offers.Count);
			foreach (WorldOffer offer in world.offers) {
				w.WriteInt(offer.id);
				w.WriteDouble(offer.price);
			}
			return true;
		case GameStateType.STATE_TYPE_INVENTORY:
			w.WriteInt(1);
			w.WriteInt(world.options["premiumCurrencyItem"]);
			w.WriteInt(user.golddollars);
			return true;
		case GameStateType.STATE_TYPE_GAME_INFO: {
			const long DAY = 24L * 3600 * 1000;
			int day = (int)((now - world.startTime) / DAY);
			// Victory points as the client reads them: 1000 asks for a majority of the provinces.
			const int VICTORY_POINTS = 1000;
			w.WriteInt(day + 1);
			w.WriteLong(world.startTime + (day + 1) * DAY);
			w.WriteBool(false);
			w.WriteBool(false);
			w.WriteBool(world.nations.Any(n => world.provinces.Count(p => p.owner == n.id) > VICTORY_POINTS * world.provinces.Count / 2000));
			w.WriteString(world.password);
			w.WriteInt(world.nations.Count(n => !n.ai && n.userId == 0));
			w.WriteInt(VICTORY_POINTS);
			w.WriteByte(0);
			w.WriteByte(0);
			w.WriteInt(0);
			w.WriteInt(world.nations.Count);
			w.WriteByte(1);
			w.WriteByte(0);
			w.WriteNull();	// no feature list object
			w.WriteInt(0);
			w.WriteLong(world.startTime);
			return true;
		}
		case GameStateType.STATE_TYPE_PLAYER:
			w.WriteInt(world.nations.Count);
			foreach (WorldNation n in world.nations) {
				StandInUser player = server.UserOfNation(world, n.id);
				w.WriteInt(n.id);
				w.WriteString(n.name);
				w.WriteString(player == null ? null : player.name);
				w.WriteInt(n.color);
				w.WriteInt(n.secondaryColor);
				w.WriteBool(n.ai);
				w.WriteLong(n.lastLogin);
				w.WriteInt(n.userId);
			}
			return true;
		case GameStateType.STATE_TYPE_NEWSPAPER:
			w.WriteInt(world.nations.Count);
			foreach (WorldNation n in world.nations.OrderByDescending(n => world.Points(n.id)).ThenBy(n => n.id)) {
				w.WriteInt(n.id);
			}
			return true;
		case GameStateType.STATE_TYPE_ARMY:
			w.WriteInt(world.armies.Count);
			foreach (WorldArmy a in world.armies) {
				int[] at = world.Province(a.location).position;
				WorldProvince target = a.target == 0 ? null : world.Province(a.target);
				WorldArmy defender = target == null ? null : world.Defender(a);
				w.WriteInt(a.id);
				w.WriteInt(a.owner);
				w.WriteInt(a.location);
				w.WritePoint(new PointI(at[0], at[1]));
				w.WriteInt(a.forced ? 2 : 0);
				w.WriteInt(defender == null ? 0 : defender.id);
				// Still marching after its arrival: it fights until Advance settles the battle.
				w.WriteInt(defender != null && a.arrival <= now ? Unit_fightstatus_t.UNIT_FIGHTSTATUS_ATTACK : Unit_fightstatus_t.UNIT_FIGHTSTATUS_NONE);
				w.WriteLong(target == null ? 0 : a.arrival);
				int[][] units = new[] { new[] { Unit_t.UNIT_INFANTRY(), a.infantry }, new[] { Unit_t.UNIT_ARMOR(), a.tanks } }.Where(u => u[1] > 0).ToArray();
				w.WriteInt(units.Length);
				foreach (int[] unit in units) {
					w.WriteInt(unit[0]);
					w.WriteInt(unit[1]);
				}
				w.WriteInt(target == null ? 0 : 1);
				if (target != null) {
					w.WritePoint(new PointI(target.position[0], target.position[1]));
					w.WriteLong(a.departure);
				}
			}
			return true;
		case GameStateType.STATE_TYPE_DIPLOMACY: {
			// What a nation deleted is left out of its state; the other side keeps its copy.
			List<WorldMessage> own = world.messages.Where(m => (m.sender == nationId || m.receiver == nationId) && !m.deletedBy.Contains(nationId)).ToList();
			w.WriteInt(own.Count);
			foreach (WorldMessage m in own) {
				w.WriteLong(m.id);
				w.WriteInt(m.sender);
				w.WriteInt(m.receiver);
				w.WriteString(m.title);
				w.WriteString(m.text);
				w.WriteLong(m.time);
				w.WriteBool(m.read);
				w.WriteBool(false);	// deleted: left out above
			}
			return true;
		}
		case GameStateType.STATE_TYPE_MAP:
			// reduced (the state alone) unless the full map is asked for
			w.WriteBool(!fullMap);
			if (fullMap) {
				w.WriteInt(world.provinces.Count);
				foreach (WorldProvince p in world.provinces) {
					w.WriteInt(p.id);
					w.WriteString(p.name);
					w.WritePoint(new PointI(p.position[0], p.position[1]));
					w.WriteByte((byte)MelmeraMagicBytes.EXT_POLYGON);
					w.WriteInt(p.border.Length / 2);
					foreach (int coord in p.border) {
						w.WriteInt(coord);
					}
				}
				w.WriteInt(world.seaPoints.Count);
				foreach (WorldSeaPoint sea in world.seaPoints) {
					w.WriteInt(sea.id);
					w.WritePoint(new PointI(sea.position[0], sea.position[1]));
				}
				w.WriteInt(world.connections.Count);
				foreach (int[] connection in world.connections) {
					w.WriteInt(connection[0]);
					w.WriteInt(connection[1]);
				}
			}
			w.WriteInt(world.provinces.Count);
			foreach (WorldProvince p in world.provinces) {
				WriteProvinceState(w, world, p);
			}
			return true;
		case GameStateType.STATE_TYPE_COMPLETE_WRAPPER:
		case GameStateType.STATE_TYPE_USER_OTPIONS:
		case GameStateType.STATE_TYPE_SPY:
		case GameStateType.STATE_TYPE_MAP_INFO:
		case GameStateType.STATE_TYPE_STATISTIC:
		case GameStateType.STATE_TYPE_TUTORIAL_STATE:
		case GameStateType.STATE_TYPE_RESOURCE:
		case GameStateType.STATE_TYPE_SMS_OPTIONS:
			// header only
			return true;
		}
		return false;
	}

	/// <summary>As MapStateDecoder.DecodeProvinceState reads it.</summary>
	static void WriteProvinceState(BinaryMelmeraWriter w, World world, WorldProvince p)
	{
		WorldArmy garrison = world.Garrison(p);
		w.WriteInt(p.id);
		w.WriteInt(p.owner);
		w.WriteInt(p.production);
		w.WriteLong(p.productionStart);
		w.WriteLong(p.productionEnd);
		w.WriteInt(p.repetitions);
		w.WriteInt(garrison == null ? 0 : garrison.id);
		w.WriteInt(2);
		w.WriteInt(World.PRODUCTION_FACTORY);
		w.WriteInt(p.factory);
		w.WriteInt(World.PRODUCTION_FORTRESS);
		w.WriteInt(p.fortress);
	}
}
