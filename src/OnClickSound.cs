/*
 * Plays the small button sound once per press, rearming when the click completes.
 */
using UnityEngine;

public class OnClickSound : MonoBehaviour {
	
	bool isClicked = false;
	
	private void OnPress(){
		if (!isClicked)
		{
			SoundManager.Instance.PlayOnButtonSmallClick();
			// Repeated presses stay silent until OnClick clears this flag.
			isClicked = true;
		}	
	}
	
	private void OnClick()
	{
		isClicked = false;
	}	
}
