/// <summary>
/// Told by a SocketConnection of its events; may be called from a socket thread.
/// </summary>
public interface ISocketConnectionDelegate {
	void ConnectedToServer(SocketConnection connection);
	void ReceivedData(byte[] data, SocketConnection connection);
	void ReconnectToServer(SocketConnection connection);
	void SetProtocolVersion(int major, int minor);
	void ConnectionClosed(SocketConnection connection);
	void ConnectionError(SocketConnection connection);
}
