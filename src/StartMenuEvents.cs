/*
 * Turns start-menu button callbacks into messenger broadcasts, so listeners need no reference to
 * the buttons, and each broadcast is allowed to have no listener. Awake publishes the component
 * through the static Instance field.
 */
using UnityEngine;

public class StartMenuEvents : MonoBehaviour {

	public static StartMenuEvents Instance;

	private void Awake()
	{
		Instance = this;
	}
	
	public void OnStartButtonEvent () {
		Messenger.Broadcast("OnStartButton", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void OnInfoButtonEvent () {
		Messenger.Broadcast("OnInfoButton", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void OnRankingButtonEvent () {
		Messenger.Broadcast("OnRankingButton", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void OnMainMenuFacebook () {
		Messenger.Broadcast("OnFacebookAccountLogin", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
