/*
 * Shows the arrow sprite only while it is awake and the camera is zoomed out far enough,
 * rechecking every frame.
 */
using UnityEngine;

public class ScaleArrow : MonoBehaviour {
	
	private	SpriteRenderer	rend;
	private	bool	sleeping = true;
	
	void Awake () {
		rend = GetComponent<SpriteRenderer> ();
	}
	
	void Update () {
		
		// An orthographic size of 200 gives 1.5 and hides it; a size of 600 gives 0.5 and shows
		// it.
		float camSize = 300 / Camera.main.orthographicSize;
		if (camSize > 1f && !sleeping) {
			HideArrow();
		}
		else if (!sleeping)  {
			ShowArrow();
		}
		else if(sleeping){
			HideArrow();
		}
	}
	private	void ShowArrow(){
		if(!rend.enabled){
			rend.enabled	= true;
		}
	}
	private	void HideArrow(){
		if(rend.enabled){
			rend.enabled = false;
		}
	}
	public void GoSleep(){
		sleeping = true;
	}
	public	void WakeUp(){
		sleeping	= false;
	}
}
