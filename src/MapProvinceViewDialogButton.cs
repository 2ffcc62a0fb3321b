/*
 * On an NGUI click, broadcasts "OnProvinceViewDialogEvent"; a missing listener is allowed.
 */
using UnityEngine;

public class MapProvinceViewDialogButton : MonoBehaviour {
	
	private void OnClick () {
		Messenger.Broadcast("OnProvinceViewDialogEvent", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
