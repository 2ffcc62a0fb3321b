/// <summary>
/// Something to buy with golddollars inside a game; price in golddollars.
/// </summary>
public class PremiumOffer {
	public double price;
}
