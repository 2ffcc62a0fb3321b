/// <summary>
/// Sends a message with a title and a text to another nation.
/// </summary>
public class MessageAction : Action {
	
	public int receiverId;
	public string title;
	public string text;
	
	public static MessageAction MessageActionWithReceiver(int receiverId, string title, string text) {
		MessageAction action = new MessageAction();
		action.receiverId = receiverId;
		action.title = title;
		action.text = text;
		return action;
	}
}
