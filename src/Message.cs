using System;

/// <summary>
/// A message between two nations.
/// </summary>
public class Message {
	public long _messageId;
	public int _senderId;
	public int _receiverId;
	public string _title;
	public string _text;
	public bool _read;
	public bool _deleted;
	public long timestamp; // ms since 1970, when it was sent

	public DateTime date() {
		return TimeExtensions.ToDateTime(timestamp / 1000);
	}
}
