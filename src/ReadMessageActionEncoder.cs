/// <summary>
/// Content: long message id.
/// </summary>
public class ReadMessageActionEncoder : ISpecificActionEncoder {
	
	/// <summary>
	/// Writes only the id as a long; the cast throws InvalidCastException for any other kind of
	/// action.
	/// </summary>
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		writer.WriteLong(((ReadMessageAction) action).messageId);
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	/// <summary>
	/// Matches the class name of ReadMessageAction.
	/// </summary>
	public string ActionName() {
		return "ReadMessageAction";
	}
}
