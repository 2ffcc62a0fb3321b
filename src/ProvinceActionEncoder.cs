/// <summary>
/// Content: int count, the province ids as ints, int production, int repetitions.
/// </summary>
public class ProvinceActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		ProvinceAction provinceAction = (ProvinceAction) action;
		writer.WriteInt(provinceAction.provinceIds.Count);
		foreach (int provinceId in provinceAction.provinceIds) {
			writer.WriteInt(provinceId);
		}
		writer.WriteInt((int) provinceAction.production);
		writer.WriteInt(provinceAction.repetitions);
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "ProvinceAction";
	}
}
