/// <summary>
/// Content: long server hash, long timestamp.
/// </summary>
public class StatisticStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		StatisticState state = new StatisticState();
		state.ConsumeHeader(data);
		return state;
	}
}
