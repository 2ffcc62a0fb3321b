/// <summary>
/// A nation of the game and the user who plays it; colours as 0xRRGGBB.
/// </summary>
public class PlayerProfile {
	public int _playerId;
	public string _name;
	public string _userName;
	public int _primaryColor;
	public int _secondaryColor;
	public bool _ai;
	public long _lastLogin; // ms since 1970, 0: never
	public int _siteUserId;
}
