using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps a stack of menus that slide horizontally via SpringPosition. The bottom main menu is never
/// popped, and the map camera pans sideways between menu and map.
/// </summary>
public class MenuView : MonoBehaviour {
	
	public static MenuView Instance;
	
	public GameObject mapCam;
	
	private ViewController currentTweenOut;
	private ViewController currentTweenIn;
	
	public Stack<ViewController> menuStack;
	
	public bool isTweenCameraIn = false;
	
	private float posTweenEpsilon = 0.01f;
	public bool isTweenEnd = true;
	
	private Vector3 mapPos = Vector3.zero;
	
	
	private void Start () {
		
		Instance = this;
		
		//initialize the camera on the menu position
		mapCam.transform.position = new Vector3(1800.0f, -630.0f,-800.0f);
		
		//save the map position and move the camera in the menu position
		mapPos = mapCam.transform.position;
		// mapPos keeps the map position; the camera then starts one screen width to the left, over
		// the menus.
		mapCam.transform.position = new Vector3(mapCam.transform.position.x - Screen.width, mapCam.transform.position.y, mapCam.transform.position.z);
		
		menuStack = new Stack<ViewController>();
		
		// The first menu gets both OnPreAppear and OnAppear at once because it does not tween in.
		menuStack.Push(MainMenuViewController.Instance);
		Messenger.Broadcast("OnPreAppear"+MainMenuViewController.Instance.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnAppear"+MainMenuViewController.Instance.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private void Init () {
		
	}
	
	private void Update () {
		//Test if the current menu is out of the screen to remove it
		if (currentTweenOut != null){
			Vector3 v = currentTweenOut.viewObject.transform.localPosition;
			if (v.x > Screen.width-posTweenEpsilon || v.x < -Screen.width+posTweenEpsilon){
				isTweenEnd = true;
				// This is the only broadcast without DONT_REQUIRE_LISTENER.
				Messenger.Broadcast("OnDisappear"+currentTweenOut.instanceID.ToString());
				NGUITools.SetActive(currentTweenOut.viewObject, false);
				currentTweenOut = null;
			}
		}
		
		//Test is the new menu come in the center of the screen to call OnAppear event
		if (currentTweenIn != null){
			Vector3 v = currentTweenIn.viewObject.transform.localPosition;
			// OnAppear fires only when the incoming menu is within 0.01 of x = 0.
			if (v.x < posTweenEpsilon && v.x > -posTweenEpsilon){
				Messenger.Broadcast("OnAppear"+currentTweenIn.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
				currentTweenIn = null;
			}
		}
	}
	
	/// <summary>
	/// Peek assumes a non-empty stack, which Start ensures. Starting another push before a tween
	/// ends overwrites currentTweenOut/In, and the earlier menu's OnDisappear/OnAppear is then
	/// never sent.
	/// </summary>
	public void PushMenu(ViewController menu){
		ViewController v = menuStack.Peek();
		Messenger.Broadcast("OnPreDisappear"+v.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
		currentTweenOut = v;
		
		//tween the previous menu
		TweenOut(v.viewObject, false);
		
		currentTweenIn = menu;
		
		//tween the new menu
		TweenIn(menu.viewObject);
		
		//add to the stack
		menuStack.Push(menu);
		
		Messenger.Broadcast("OnPreAppear"+menu.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	public void PopMenu(){
		// The root menu stays, so a pop with a single entry does nothing.
		if (menuStack.Count > 1){
			ViewController v = menuStack.Pop();
			Messenger.Broadcast("OnPreDisappear"+v.instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
			currentTweenOut = v;
			
			//tween the menu with back state
			TweenOut(v.viewObject, true);
			
			currentTweenIn = menuStack.Peek();
			
			//tween the new menu
			TweenIn(menuStack.Peek().viewObject);
			
			Messenger.Broadcast("OnPreAppear"+menuStack.Peek().instanceID.ToString(), MessengerMode.DONT_REQUIRE_LISTENER);
		}
			
	}
	
	public ViewController Peek (){
		if (menuStack.Count >= 1){
			return menuStack.Peek();
		}
		return null;
	}
	
	/// <summary>
	/// Tweens the out.
	/// </summary>
	/// <param name='obj'>
	/// is the menu to tween out
	/// </param>
	/// <param name='isBack'>
	/// if the menu's tween is the back button
	/// </param>
	private void TweenOut(GameObject obj, bool isBack){
		SpringPosition spring = obj.GetComponent<SpringPosition>();
		// Forward navigation slides the old menu left and back navigation slides it right, so
		// motion matches the direction.
		if (!isBack){
			spring.target = new Vector3(-Screen.width, obj.transform.localPosition.y, obj.transform.localPosition.z);
		}else{
			spring.target = new Vector3(Screen.width, obj.transform.localPosition.y, obj.transform.localPosition.z);
		}
		
		spring.enabled = true;
		isTweenEnd = false;
	}
	
	/// <summary>
	/// Tweens the in.
	/// </summary>
	/// <param name='obj'>
	/// is the menu to tween in
	/// </param>
	private void TweenIn(GameObject obj){
		// Activated before the spring starts, or the spring would not run.
		NGUITools.SetActive(obj, true);
		SpringPosition spring = obj.GetComponent<SpringPosition>();
		spring.target = new Vector3(0, obj.transform.localPosition.y, obj.transform.localPosition.z);
		spring.enabled = true;
	}
	
	public void TweenMapIn () {
		// Clamping is lifted during the pan so the camera can move outside the map limits.
		Camera.main.GetComponent<MapInput>().isCameraClamp = false;
		float viewHeight = 2.0f * Camera.main.orthographicSize;
		// The pan distance is one orthographic view width. For example, size 5 and aspect 1.6 give
		// 2*5*1.6 = 16 units.
		float viewWidth = viewHeight * Camera.main.aspect;
		
		SpringPosition spring = mapCam.GetComponent<SpringPosition>();
		// Unsubscribes so the finish handler fires only for the outward pan. Clamping is therefore
		// not restored after TweenMapIn.
		spring.onFinished -= this.OnFinishedMapTween;
		
		spring.target = new Vector3(mapCam.transform.position.x+viewWidth, mapCam.transform.position.y, mapCam.transform.position.z);
		spring.enabled = true;
		
		isTweenCameraIn = true;
		
	}
	
	public void TweenMapOut () {
		Camera.main.GetComponent<MapInput>().isCameraClamp = false;
		float viewHeight = 2.0f * Camera.main.orthographicSize;
		float viewWidth = viewHeight * Camera.main.aspect;
		
		SpringPosition spring = mapCam.GetComponent<SpringPosition>();
		// Subscribes each call; the handler's -= in TweenMapIn keeps repeated handlers from piling
		// up.
		spring.onFinished += this.OnFinishedMapTween;
		
		mapPos = mapCam.transform.position;
		
		spring.target = new Vector3(mapCam.transform.position.x-viewWidth, mapCam.transform.position.y, mapCam.transform.position.z);
		spring.enabled = true;
		
		isTweenCameraIn = false;
		isTweenEnd = false;
	}
	
	private void OnFinishedMapTween (SpringPosition tween) {
		isTweenEnd = true;
		Camera.main.GetComponent<MapInput>().isCameraClamp = true;
	}
}
