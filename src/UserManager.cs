using UnityEngine;

/// <summary>
/// Holds the user: the credentials kept in PlayerPrefs and the golddollars.
/// </summary>
public class UserManager : MonoBehaviour {

	public static UserManager Instance;

	public UserCredentials userCredentials;
	public int goldmarks;
	public string sponsorpayCredentialsToken = string.Empty;

	void Awake() {
		Instance = this;
		// Loaded here, as ApplicationController.Start shows the saved name before the login ends.
		userCredentials = new UserCredentials();
		userCredentials.Load();
	}
}
