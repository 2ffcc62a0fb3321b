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
