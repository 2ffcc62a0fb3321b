/// <summary>
/// Content: int offer id, int offer type, int province id.
/// </summary>
public class PremiumActionEncoder : ISpecificActionEncoder {
	
	public void WriteContentForAction(BinaryMelmeraWriter writer, Action action, int protocolMajorVersion, int protocolMinorVersion) {
		PremiumAction premiumAction = (PremiumAction) action;
		writer.WriteInt(premiumAction.offerId);
		writer.WriteInt(premiumAction.offerType);
		writer.WriteInt(premiumAction.provinceId);
	}
	
	public ActionType MessageType() {
		return ActionType.ACTION;
	}
	
	public string ActionName() {
		return "PremiumAction";
	}
}
