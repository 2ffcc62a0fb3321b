/// <summary>
/// Content: long server hash, long timestamp.
/// </summary>
public class TutorialStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		TutorialState state = new TutorialState();
		state.ConsumeHeader(data);
		return state;
	}
}
