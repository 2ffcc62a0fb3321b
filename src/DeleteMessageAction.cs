/// <summary>
/// Deletes a message of the player's inbox or outbox.
/// </summary>
public class DeleteMessageAction : Action {
	
	public long messageId;
	
	public static DeleteMessageAction ActionWithMessage(long messageId) {
		DeleteMessageAction action = new DeleteMessageAction();
		action.messageId = messageId;
		return action;
	}
}
