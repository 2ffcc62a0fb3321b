using System.Collections.Generic;

/// <summary>
/// The premium offers of the game by offer id.
/// </summary>
public class PremiumState : PersistantState {
	public Dictionary<int, PremiumOffer> offers;

	public PremiumState() {
		offers = new Dictionary<int, PremiumOffer>();
	}
}
