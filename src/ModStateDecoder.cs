/// <summary>
/// Content: long server hash, long timestamp, int count, then per option string name, int value.
/// </summary>
public class ModStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		ModState state = new ModState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			string name = data.ConsumeString();
			state._options[name] = data.ConsumeInt();
		}
		return state;
	}
}
