/// <summary>
/// Content: long server hash, long timestamp. GameState keeps nothing of it.
/// </summary>
public class ResourceStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		PersistantState state = new PersistantState();
		state.ConsumeHeader(data);
		return state;
	}
}
