/// <summary>
/// Content: int count, then per state int state type and long hash.
/// </summary>
public class UpdateGameStateActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		UpdateGameStateAction updateAction = (UpdateGameStateAction) action;
		writer.WriteInt(updateAction.stateTypes.Count);
		for (int i = 0; i < updateAction.stateTypes.Count; i++) {
			writer.WriteInt((int) updateAction.stateTypes[i]);
			writer.WriteLong((long) updateAction.stateHashes[i]);
		}
	}
	
	public ActionType MessageType() {
		return ActionType.UPDATE;
	}
	
	public string ActionName() {
		return "UpdateGameStateAction";
	}
}
