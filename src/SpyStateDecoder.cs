/// <summary>
/// Content: long server hash, long timestamp.
/// </summary>
public class SpyStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		SpyState state = new SpyState();
		state.ConsumeHeader(data);
		return state;
	}
}
