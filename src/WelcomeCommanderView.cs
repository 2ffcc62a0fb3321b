/*
 * On start, fills the title label and a two-line body that greets the signed-in user.
 */
using UnityEngine;
using System;
using System.Text;

public class WelcomeCommanderView : MonoBehaviour {

	private UILabel titel;
	private UILabel text2;

	private string titelString = string.Empty;
	private string text1String = string.Empty;
	private string text2String = string.Empty;
	
	private void Start () {
		
		StringBuilder stringBuilder = new StringBuilder();
		
		titelString = "Welcome to Panzerwars";
		
		text1String = "Welcome General $user!"; 
		text2String = "Panzerwars is an <b>online</b>, real-time strategy game that you play against <b>real human opponents</b>."; 
		
		titel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		titel.text = Localization.Instance.Get(titelString);
		
		stringBuilder.Append(Localization.Instance.Get(text1String));
		stringBuilder.Append("\n"+Localization.Instance.Get(text2String));
		
		string text = stringBuilder.ToString();
		
		// The placeholder is replaced after localization, so a translated string must keep the
		// literal "$user" for the username to appear.
		text = text.Replace("$user", UserManager.Instance.userCredentials.username);
		
		// HTML-style bold tags are rewritten to the [b]…[/b] form that NGUI labels render. This
		// runs after localization, so a translated string that uses either form ends up in the
		// NGUI form.
		text = text.Replace("<b>","[b]");
		text = text.Replace("</b>","[/b]");
		
		text2.text = text;
	}
}
