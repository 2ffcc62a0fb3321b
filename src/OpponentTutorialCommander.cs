/*
 * On start, passes one fixed English sentence about opponent provinces through
 * Localization.Instance.Get and writes the result into the "InfoText2" label.
 */
using UnityEngine;

public class OpponentTutorialCommander : MonoBehaviour {

	private UILabel text2;

	private string titelString = string.Empty;
	private string text1String = string.Empty;
	
	private void Start () {
		text1String = "This is one of your opponent's provinces. Here, you can only see the things your opponent has built in this province by using the 'province' button on the right.";
		
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		text2.text = Localization.Instance.Get(text1String);
	}
}
