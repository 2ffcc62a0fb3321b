/// <summary>
/// Content: long server hash, long timestamp, int count, then per message long message id,
/// int sender id, int receiver id, string title, string text, long time sent (ms), bool read,
/// bool deleted.
/// </summary>
public class DiplomacyStateDecoder : ISpecificStateDecoder {
	public PersistantState ConsumeState(BinaryMelmeraReader data, int protocolMajorVersion, int protocolMinorVersion) {
		DiplomacyState state = new DiplomacyState();
		state.ConsumeHeader(data);
		int count = data.ConsumeInt();
		for (int i = 0; i < count; i++) {
			Message message = new Message();
			message._messageId = data.ConsumeLong();
			message._senderId = data.ConsumeInt();
			message._receiverId = data.ConsumeInt();
			message._title = data.ConsumeString();
			message._text = data.ConsumeString();
			message.timestamp = data.ConsumeLong();
			message._read = data.ConsumeBool();
			message._deleted = data.ConsumeBool();
			state._messages.Add(message);
		}
		return state;
	}
}
