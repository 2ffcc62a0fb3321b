using UnityEngine;

/// <summary>
/// App-wide session state: a login starts a tracked session, logged to the web backend.
/// </summary>
public class GlobalAppState : MonoBehaviour {

	public static GlobalAppState Instance;

	void Awake() {
		Instance = this;
	}

	public void StartTrackingWithNewSession(bool isNewAccount) {
		WebServerConnector.Instance.TrackEventWithTitle("session", isNewAccount ? "newaccount" : "login", UserManager.Instance.userCredentials);
	}
}
