/// <summary>
/// Writes the content of one action class; the header carries its message type and action name.
/// </summary>
public interface ISpecificActionEncoder {
	void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion);
	ActionType MessageType();
	string ActionName();
}
