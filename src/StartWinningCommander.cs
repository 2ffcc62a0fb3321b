/*
 * On start, writes a localized title into "InfoTitel" and three localized sentences, each on its
 * own line, into "InfoText2". The sentences are collected in a StringBuilder and assigned to the
 * label in one step.
 */
using UnityEngine;
using System.Text;

public class StartWinningCommander : MonoBehaviour {

	private UILabel titel;
	private UILabel text2;

	private string titelString = string.Empty;
	private string text1String = string.Empty;
	private string text2String = string.Empty;
	private string text3String = string.Empty;
	
	private void Start () {
		
		StringBuilder stringBuilder = new StringBuilder();
		
		titelString = "Start winning!";
		
		text1String = "You best continue improving your factories to build units quicker."; 
		text2String = "Use your armies to conquer some neutral provinces."; 
		text3String = "The player with more than 50 provinces at midnight wins the game."; 
		
		titel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		titel.text = Localization.Instance.Get(titelString);
		
		
		// Each line after the first is prefixed with its newline, so the text has no trailing line
		// break.
		stringBuilder.Append(Localization.Instance.Get(text1String));
		stringBuilder.Append("\n"+Localization.Instance.Get(text2String));
		// Only this lookup calls the two-argument overload of Localization.Instance.Get.
		stringBuilder.Append("\n"+Localization.Instance.Get(text3String, 68));
		
		string text = stringBuilder.ToString();
		text2.text = text;
	}
}
