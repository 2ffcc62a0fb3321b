/// <summary>
/// No content: game, player and user travel in the auth block.
/// </summary>
public class LeaveGameActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "LeaveGameAction";
	}
}
