using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Content: long server hash, long timestamp, bool reduced (true: no map, the state alone); unless
/// reduced the map: int province count, per province (int id, string name, point position,
/// polygon border), int sea point count, per sea point (int id, point position), int connection
/// count, per connection (int node id, int node id; provinces and sea points share the ids; a sea
/// connection where either end is a sea point, else a land connection in the first province);
/// then int province state count, per province state its fields as DecodeProvinceState reads them.
/// </summary>
public class MapStateDecoder : ISpecificStateDecoder {

	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		MapAndMapState wrapper = new MapAndMapState();
		wrapper.ConsumeHeader(data);
		wrapper.reducedMap = data.ConsumeBool();
		if (!wrapper.reducedMap) {
			wrapper.map = ConsumeMap(data);
		}
		MapState mapState = new MapState();
		mapState.serverHash = wrapper.serverHash;
		mapState.timestamp = wrapper.timestamp;
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			ProvinceState state = DecodeProvinceState(data, protocolMajorVersion, protocolMinorVersion);
			mapState.SetProvinceState(state, state._locationId);
		}
		wrapper.mapState = mapState;
		return wrapper;
	}

	private Map ConsumeMap(BinaryMelmeraReader data) {
		Map map = new Map();
		Dictionary<int, Node> nodes = new Dictionary<int, Node>();
		int numProvinces = data.ConsumeInt();
		for (int i = 0; i < numProvinces; i++) {
			Province province = new Province(data.ConsumeInt());
			province._name = data.ConsumeString();
			province._position = ConsumePosition(data);
			province._border = data.ConsumePolygon();
			province.InitVertices();
			map._provinces[province._uid] = province;
			nodes[province._uid] = province;
		}
		int numSeaPoints = data.ConsumeInt();
		for (int i = 0; i < numSeaPoints; i++) {
			int uid = data.ConsumeInt();
			nodes[uid] = new SeaPoint(uid, ConsumePosition(data));
		}
		int numConnections = data.ConsumeInt();
		for (int i = 0; i < numConnections; i++) {
			Node from = nodes[data.ConsumeInt()];
			Node to = nodes[data.ConsumeInt()];
			if (from is SeaPoint || to is SeaPoint) {
				map._connections.Add(new SeaConnection(i, from, to));
			} else {
				map._connections.Add(new LandConnection(i, from, to, (Province)from));
			}
		}
		return map;
	}

	private Vector2 ConsumePosition(BinaryMelmeraReader data) {
		PointI point = data.ConsumePoint();
		return new Vector2(point.X, point.Y);
	}

	/// <summary>
	/// Content of a province's state (also a whole "ultshared.UltProvince" reply after its class name
	/// and int): int province id, int owner id, int production (Province_production_t, -1: none),
	/// long production start (ms), long production end (ms), int queued repetitions, int id of the
	/// army stationed there (0: none), int upgrade count, per upgrade (int item id, int level).
	/// </summary>
	public ProvinceState DecodeProvinceState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		ProvinceState state = new ProvinceState(data.ConsumeInt());
		state._ownerId = data.ConsumeInt();
		state._production = data.ConsumeInt();
		state._productionEventStartTime = data.ConsumeLong();
		state._productionEventTime = data.ConsumeLong();
		state._productionRepetition = data.ConsumeInt();
		state._stationaryArmyId = data.ConsumeInt();
		int numUpgrades = data.ConsumeInt();
		for (int i = 0; i < numUpgrades; i++) {
			ProvinceUpgrade upgrade = new ProvinceUpgrade();
			upgrade._itemId = data.ConsumeInt();
			upgrade._condition = data.ConsumeInt();
			state._upgrades[upgrade._itemId] = upgrade;
		}
		return state;
	}
}
