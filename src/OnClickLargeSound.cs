/*
 * Plays the large button sound once per press, rearming when the click completes.
 */
using UnityEngine;

public class OnClickLargeSound : MonoBehaviour {
	
	bool isClicked = false;
	
	void OnPress(){
		if (!isClicked)
		{
			SoundManager.Instance.PlayOnButtonLargeClick();
			// Blocks repeated OnPress calls from replaying the sound until OnClick resets it.
			isClicked = true;
		}	
	}
	
	void OnClick()
	{
		isClicked = false;
	}	
}
