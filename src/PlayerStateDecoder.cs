/// <summary>
/// Content: long server hash, long timestamp, int count, then per player int player id, string name,
/// string user name, int primary colour, int secondary colour, bool ai, long last login (ms),
/// int site user id.
/// </summary>
public class PlayerStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		PlayerState state = new PlayerState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			PlayerProfile player = new PlayerProfile();
			player._playerId = data.ConsumeInt();
			player._name = data.ConsumeString();
			player._userName = data.ConsumeString();
			player._primaryColor = data.ConsumeInt();
			player._secondaryColor = data.ConsumeInt();
			player._ai = data.ConsumeBool();
			player._lastLogin = data.ConsumeLong();
			player._siteUserId = data.ConsumeInt();
			state._players[player._playerId] = player;
		}
		return state;
	}
}
