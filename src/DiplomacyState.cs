using System.Collections;

/// <summary>
/// The messages the nation sent and received (Message items).
/// </summary>
public class DiplomacyState : PersistantState {
	public ArrayList _messages;

	public DiplomacyState() {
		_messages = new ArrayList();
	}
}
