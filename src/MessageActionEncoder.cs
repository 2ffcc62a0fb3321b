/// <summary>
/// Content: int receiver id, string title, string text (an empty string goes as null).
/// </summary>
public class MessageActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		MessageAction messageAction = (MessageAction) action;
		writer.WriteInt(messageAction.receiverId);
		writer.WriteString(messageAction.title);
		writer.WriteString(messageAction.text);
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "MessageAction";
	}
}
