/// <summary>
/// Marks a message as read.
/// </summary>
public class ReadMessageAction : Action {
	
	public long messageId;
	
	public static ReadMessageAction ActionWithMessage(long messageId) {
		ReadMessageAction action = new ReadMessageAction();
		action.messageId = messageId;
		return action;
	}
}
