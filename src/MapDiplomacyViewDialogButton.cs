/*
 * On an NGUI click, broadcasts "OnDiplomacyViewDialogEvent"; a missing listener is allowed.
 */
using UnityEngine;

public class MapDiplomacyViewDialogButton : MonoBehaviour {
	
	private void OnClick () {
		Messenger.Broadcast("OnDiplomacyViewDialogEvent", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
