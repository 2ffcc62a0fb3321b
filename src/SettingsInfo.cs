/*
 * Fills a settings info window with three localized title and text pairs when the component
 * starts. Start looks up six UILabel children by fixed paths under Window/WindowContainer. It then
 * writes each title as an upper-cased localized string and each body as a localized paragraph.
 */
using System;

using UnityEngine;

public class SettingsInfo : MonoBehaviour {
	// local
	private UILabel titleLabel1;
	private UILabel textLabel1;
	private string title1 = string.Empty;
	private string text1 = string.Empty;
	
	private UILabel titleLabel2;
	private UILabel textLabel2;
	private string title2 = string.Empty;
	private string text2 = string.Empty;

	private UILabel titleLabel3;
	private UILabel textLabel3;
	private string title3 = string.Empty;
	private string text3 = string.Empty;

	void Start (){
		// Each path must exist under this object; if FindChild returns null, the GetComponent call
		// throws and the labels after it stay unset.
		titleLabel1 = transform.FindChild("Window/WindowContainer/InfoTitel1").GetComponent<UILabel>();
		textLabel1 = transform.FindChild("Window/WindowContainer/InfoText1").GetComponent<UILabel>();
		
		titleLabel2 = transform.FindChild("Window/WindowContainer/InfoTitel2").GetComponent<UILabel>();
		textLabel2 = transform.FindChild("Window/WindowContainer/InfoText2").GetComponent<UILabel>();

		titleLabel3 = transform.FindChild("Window/WindowContainer/InfoTitel3").GetComponent<UILabel>();
		textLabel3 = transform.FindChild("Window/WindowContainer/InfoText3").GetComponent<UILabel>();
		
		titleLabel1.text = Localization.Instance.Get("Username").ToUpper();
		
		// The appended newline ends the first two bodies with a line break, while the third body
		// gets none.
		textLabel1.text = Localization.Instance.Get("Please choose wisely, as your username will be permanent.")+"\n";
		
		titleLabel2.text = Localization.Instance.Get("Connected to Facebook").ToUpper();
		
		textLabel2.text = Localization.Instance.Get("You can connect PanzerWars to your Facebook account, allowing you to connect to your game account on different devices.")+"\n";

		titleLabel3.text = Localization.Instance.Get("Change user").ToUpper();
		
		textLabel3.text = Localization.Instance.Get("Use this button to sign in to another Facebook-connected account or to restore a local, device-bonded account.");
	}
}
