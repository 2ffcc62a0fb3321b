using UnityEngine;
using System.Collections.Generic;

public class LocationState {
	
	public LocationState(){
		
	}
}

public static class Province_upgrade_t {
  /// <summary>
  /// Item ids used for the factory and fortress upgrades.
  /// </summary>
  public static int PROVINCE_UPGRADE_FACTORY() {return 143;}
  public static int PROVINCE_UPGRADE_FORTRESS() {return 144;}
  public const int PROVINCE_UPGRADE_FACTORY_LEVEL = 143;
  public const int PROVINCE_UPGRADE_FORTRESS_LEVEL = 144;
}

public class ProvinceUpgrade {
	
	public int _itemId;
  	public PointI _relativePosition;
  	public int _condition;
	
	public ProvinceUpgrade(){
		
	}
	
	public override string ToString () {
	    return string.Format ("< {0}: id: {1}, pos: {2}, {3}, condition: {4} .>", GetType (), _itemId, _relativePosition.X, _relativePosition.Y, _condition);
	}
}

public class SpecialUnit {
	
	public int _unitType;
  	public int _unitId;
  	public float _moral;
  	public int _size;
  	public int _numKills;
	
	public SpecialUnit(){
	
	}
	
	public override string ToString () {
	    return string.Format ("<{0}: id: {1}, moral: {2}, size: {3} kills: {4} >", GetType (), _unitId, _moral, _size, _numKills);
	}
}

public class SeapointState {
	public int _uid;
  	public bool _visible;
	
	public SeapointState(int id) {
		_uid = id;
		_visible = false;
  }

}

public class ProvinceState {
	
	public int _locationId;
  	public int _ownerId;
  	public Dictionary<int, ProvinceUpgrade> _upgrades;
  	public int _production;
	public long _productionEventId;
	public long _productionEventTime;
	public long _productionEventStartTime;
	public int _productionSpeedUp;
	public int _productionRepetition;
	public int _lastBattle;
	public int _stationaryArmyId;
	public Army _garrison;
  	public bool _visible;

  	public System.DateTime _dateOfLastUpdateRequest;

	
	/// <summary>
	/// Starts with no upgrades and no garrison; the garrison is linked later by
	/// RecalcGarrisonArmies.
	/// </summary>
	public ProvinceState(int locationId) {
		_locationId = locationId;
		_upgrades = new Dictionary<int, ProvinceUpgrade>();
		_garrison = null;
		_productionRepetition = 0;
	}
	
	public override string ToString () {
	    return string.Format ("<{0}: id: {1}, onwerId: {2}  production: {3}  start: {4}   end: {5} >", base.GetType (), _locationId, _ownerId, _production, _productionEventStartTime, _productionEventTime);
	}
}

/// <summary>
/// The state of each province by province id. Visibility is not sent by the server: the client
/// derives it (RecalcVisibilityForPlayer).
/// </summary>
public class MapState : PersistantState {
	public Dictionary<int, ProvinceState> _provinceStates;
	// Seconds added to the server's production times; left 0, as they are compared with the
	// client's clock less the estimated lag.
	public double serverLag;

	public MapState() {
		_provinceStates = new Dictionary<int, ProvinceState>();
	}

	/// <summary>
	/// null for an id without a state.
	/// </summary>
	public ProvinceState ProvinceStateWithId(int id) {
		ProvinceState state;
		_provinceStates.TryGetValue(id, out state);
		return state;
	}

	public void SetProvinceState(ProvinceState state, int id) {
		_provinceStates[id] = state;
	}

	/// <summary>
	/// A nation sees its own provinces and their neighbours (Province.NeighbouringProvinces, across
	/// land or one sea point); without a map only its own.
	/// </summary>
	public void RecalcVisibilityForPlayer(int nation, Map map) {
		foreach (ProvinceState state in _provinceStates.Values) {
			state._visible = state._ownerId == nation;
		}
		if (map == null) {
			return;
		}
		foreach (ProvinceState state in _provinceStates.Values) {
			Province province = map.ProvinceWithId(state._locationId);
			if (state._ownerId != nation || province == null) {
				continue;
			}
			foreach (Province neighbour in province.NeighbouringProvinces()) {
				ProvinceState neighbourState = ProvinceStateWithId(neighbour._uid);
				if (neighbourState != null) {
					neighbourState._visible = true;
				}
			}
		}
	}
}
