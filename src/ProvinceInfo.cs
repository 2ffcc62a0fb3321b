/*
 * Fills a province help window's two title and text label pairs with localized copy once, when
 * Unity calls Start. Labels are found by fixed child paths under this object's transform, so
 * moving or renaming those children breaks the lookup.
 */
using System;
using UnityEngine;

public class ProvinceInfo : MonoBehaviour
{
	private UILabel titleLabel1;
	
	private UILabel textLabel1;
	
	private UILabel titleLabel2;
	
	private UILabel textLabel2;
	
	
	private string title1 = string.Empty;
	
	private string text1 = string.Empty;
	
	
	private string title2 = string.Empty;
	
	private string text2 = string.Empty;
	
	
	void Start ()
	{
		// Each path is relative to this transform; if a child is missing, the lookup yields null
		// and the GetComponent call on it throws.
		titleLabel1 = transform.FindChild("Window/WindowContainer/InfoTitel1").GetComponent<UILabel>();
		textLabel1 = transform.FindChild("Window/WindowContainer/InfoText1").GetComponent<UILabel>();
		
		titleLabel2 = transform.FindChild("Window/WindowContainer/InfoTitel2").GetComponent<UILabel>();
		textLabel2 = transform.FindChild("Window/WindowContainer/InfoText2").GetComponent<UILabel>();

		// The title is upper-cased after translation, so the localization key keeps its mixed-case
		// form.
		titleLabel1.text = Localization.Instance.Get("Province Production").ToUpper();		
		textLabel1.text = Localization.Instance.Get("Choose what to produce in the province. You can only build one thing at a time. Switching production early will cancel an ongoing production task. You can finish an ongoing production immediately or queue another production order with the help of Golddollars.") + "\n";
		
		titleLabel2.text = Localization.Instance.Get("Production Options").ToUpper();		
		// The translated text marks line breaks with <br/>, which become "\n" for the label; text
		// with no <br/> passes through unchanged.
		string infoText = Localization.Instance.Get("Fortress (0-100): helps the defending army<br/>Factory (0-100): speeds up unit production, enables tanks<br/>Infantry: trains one unit of infantry<br/>Tank: trains one unit of tanks, needs factory of at least lvl 20");
		infoText = infoText.Replace("<br/>","\n");
		textLabel2.text = infoText;
	}
}
