/// <summary>
/// Content: long server hash, long timestamp, int count, then per offer int offer id, double price.
/// </summary>
public class PremiumStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		PremiumState state = new PremiumState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			int offerId = data.ConsumeInt();
			PremiumOffer offer = new PremiumOffer();
			offer.price = data.ConsumeDouble();
			state.offers[offerId] = offer;
		}
		return state;
	}
}
