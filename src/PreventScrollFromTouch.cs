/*
 * Keeps the attached UIInput deselected during a drag and for two seconds after it ends. While
 * input is blocked, Update clears isSelected every frame.
 */
using UnityEngine;
using System.Collections;

public class PreventScrollFromTouch : MonoBehaviour {

	private bool isInput = true;

	private void OnDragStart () {
		isInput = false;
		// Stopping a pending timer keeps an earlier drag's coroutine from unblocking input in the
		// middle of this drag.
		StopCoroutine("FreeInputField");
	}
	
	private void OnDragEnd () {
		StartCoroutine("FreeInputField");
	}
	
	public IEnumerator FreeInputField () {
		yield return new WaitForSeconds(2.0f);
		isInput = true;
	}
	
	private void OnDrag () {
	}
	
	private void OnPress(bool isPressed){
	}
	
	private void Update () {
		if(!isInput){
			gameObject.GetComponent<UIInput>().isSelected = false;
		}
	}
}
