/// <summary>
/// Content: long server hash, long timestamp.
/// </summary>
public class MapInfoStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		MapInfoState state = new MapInfoState();
		state.ConsumeHeader(data);
		return state;
	}
}
