/// <summary>
/// Receiver of a web backend request's outcome (Connection.wdelegate). The replies travel as
/// Messenger broadcasts, so it asks nothing of its implementers.
/// </summary>
public interface WebServerDelegate {
}
