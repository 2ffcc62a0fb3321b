/// <summary>
/// What MapStateDecoder reads: the map with its state, or (reducedMap) the state alone.
/// </summary>
public class MapAndMapState : PersistantState {
	public bool reducedMap;
	public Map map;
	public MapState mapState;
}
