/// <summary>
/// The message composer, in its smallest form so far: what the diplomacy and mail cells call.
/// </summary>
public class ComposeMessageViewController : ViewController {
	public void SettingOnInit(PlayerProfile receiver, PlayerProfile sender, CommunicationManager communicationManager, GameState gameState) {
	}

	public void InitWriteMessage(string title) {
	}

	public void InitReadMessage(Message message, bool canReply, long messageID) {
	}
}
