/// <summary>
/// What a game server reply holds (GameServerResponse.payload).
/// </summary>
public enum ResponseType {
	ERROR,
	SWITCH_SERVER,
	INTEGER,
	MESSAGE,
	PROVINCE,
	PERSISTANT_STATES
}
