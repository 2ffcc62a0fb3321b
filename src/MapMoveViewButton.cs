/*
 * Stores an NGUI click and broadcasts "OnUnitMoveViewEvent" once from the next Update; re-enabling
 * the object drops a pending click.
 */
using UnityEngine;


public class MapMoveViewButton : MonoBehaviour {

	private bool isClick;
	
	private void OnClick () {
		isClick = true;
	}
	
	private void OnEnable () {
		isClick = false;
	}
	
	private void Update () {
		if (isClick){
			isClick = false;
			Messenger.Broadcast("OnUnitMoveViewEvent", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
