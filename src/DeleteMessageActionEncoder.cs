/// <summary>
/// Content: long message id.
/// </summary>
public class DeleteMessageActionEncoder : ISpecificActionEncoder {
	
	/// <summary>
	/// Writes only the message id as a long; the cast throws if a different Action is passed.
	/// </summary>
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		writer.WriteLong(((DeleteMessageAction) action).messageId);
	}
	
	/// <summary>
	/// Sent as ACTION, since deleting changes the game.
	/// </summary>
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "DeleteMessageAction";
	}
}
