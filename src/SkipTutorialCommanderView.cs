/*
 * On start, fills the "InfoTitel" label with a localized title and the "InfoText2" label with one
 * localized welcome sentence, both from fixed English strings.
 */
using UnityEngine;

public class SkipTutorialCommanderView : MonoBehaviour {

	private UILabel titel;
	private UILabel text2;

	private string titelString = string.Empty;
	private string text1String = string.Empty;
	
	private void Start () {
		
		titelString = "Skip tutorial?";
		text1String = "Welcome to the Tutorial! Would you like to start?"; 
		
		titel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		titel.text = Localization.Instance.Get(titelString);
		text2.text = Localization.Instance.Get(text1String);
	}
}
