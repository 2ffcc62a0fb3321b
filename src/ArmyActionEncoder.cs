/// <summary>
/// Content: int army id, int target province id, int infantry, int tanks, bool forced march.
/// </summary>
public class ArmyActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		ArmyAction armyAction = (ArmyAction) action;
		writer.WriteInt(armyAction.armyId);
		writer.WriteInt(armyAction.targetProvinceId);
		writer.WriteInt(armyAction.infantry);
		writer.WriteInt(armyAction.tanks);
		writer.WriteBool(armyAction.forcedMarch);
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "ArmyAction";
	}
}
