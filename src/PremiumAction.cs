/// <summary>
/// Buys a premium offer with golddollars for a province, e.g. speeding up its production.
/// </summary>
public class PremiumAction : Action {
	
	public int offerId;
	public int offerType;
	public int provinceId;
	
	public static PremiumAction PremiumActionWithOfferId(int offerId, int offerType, int provinceId) {
		PremiumAction action = new PremiumAction();
		action.offerId = offerId;
		action.offerType = offerType;
		action.provinceId = provinceId;
		return action;
	}
}
