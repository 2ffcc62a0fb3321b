/*
 * Stores an NGUI click and broadcasts "OnUnitAttackViewEvent" once from the next Update;
 * re-enabling the object drops a pending click.
 */
using UnityEngine;

public class MapAttackViewButton : MonoBehaviour {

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
			Messenger.Broadcast("OnUnitAttackViewEvent", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
