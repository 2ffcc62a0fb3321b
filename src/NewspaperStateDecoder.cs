/// <summary>
/// Content: long server hash, long timestamp, int count, then per place (first place first) int player id.
/// </summary>
public class NewspaperStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		NewspaperState state = new NewspaperState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			RankingInfo info = new RankingInfo();
			info._playerId = data.ConsumeInt();
			state._standings._ranking.Add(info);
		}
		return state;
	}
}
