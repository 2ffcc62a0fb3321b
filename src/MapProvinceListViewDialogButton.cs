/*
 * On an NGUI click, broadcasts "OnProvinceListViewDialogEvent"; a missing listener is allowed.
 */
using UnityEngine;

public class MapProvinceListViewDialogButton : MonoBehaviour {
	
	private void OnClick () {
		Messenger.Broadcast("OnProvinceListViewDialogEvent", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
