/*
 * Fills the tank help window once, on Start: it caches one title and one text label by child path
 * and writes a localized, upper-cased name and a two-line description.
 */
using System;
using UnityEngine;

public class ProvinceTankInfo : MonoBehaviour
{
	private UILabel titleLabel1;
	
	private UILabel textLabel1;
	
	
	private string title1 = string.Empty;
	
	private string text1 = string.Empty;

	void Start ()
	{
		titleLabel1 = transform.FindChild("Window/WindowContainer/InfoTitel1").GetComponent<UILabel>();
		textLabel1 = transform.FindChild("Window/WindowContainer/InfoText1").GetComponent<UILabel>();
		
		titleLabel1.text = Localization.Instance.Get("Tank").ToUpper();		
		textLabel1.text = Localization.Instance.Get("Advanced combat unit.") + "\n";
		// The newline appended above puts the strength line below the description.
		textLabel1.text += Localization.Instance.Get("Attack Strength: 4");
	}
}
