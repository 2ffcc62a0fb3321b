/// <summary>
/// Content: long server hash, long timestamp.
/// </summary>
public class UserOptionsDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		UserOptions state = new UserOptions();
		state.ConsumeHeader(data);
		return state;
	}
}
