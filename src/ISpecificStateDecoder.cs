/// <summary>
/// Reads the content of one kind of state; GameStateDecoder keeps one for each GameStateType.
/// </summary>
public interface ISpecificStateDecoder {
	PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion);
}
