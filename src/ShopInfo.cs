/*
 * Fills a shop info window from one localized string that carries its own h1 and p markup, which
 * ExtractBetween splits into an upper-cased title and a body text.
 */
using System;

using UnityEngine;

public class ShopInfo : MonoBehaviour {
	
	// local
	private UILabel titleLabel1;
	private UILabel textLabel1;
	private string title1 = string.Empty;
	private string text1 = string.Empty;

		void Start (){
		titleLabel1 = transform.FindChild("Window/WindowContainer/InfoTitel1").GetComponent<UILabel>();
		textLabel1 = transform.FindChild("Window/WindowContainer/InfoText1").GetComponent<UILabel>();


		string info = Localization.Instance.Get("<h1>Golddollars</h1><p>Adds the specified amount of Golddollars to your user's war chest. Golddollars can be spent in-game on spying on your opponents, speeding up your production and queueing your building orders. Unused Golddollars can not be transfered nor refunded.</p>");
		// If the localized string lacks a complete h1 pair, ExtractBetween returns null and
		// ToUpper throws.
		titleLabel1.text = ExtractBetween(info,"<h1>","</h1>",false).ToUpper();
		
		textLabel1.text =  ExtractBetween(info,"<p>","</p>",false);

		
	}

	public string ExtractBetween(string str, string startTag, string endTag, bool inclusive)
	{
		string result = null;
		
		int startIndex = str.IndexOf(startTag);
		if (startIndex >= 0)
		{
			if (!inclusive) { startIndex += startTag.Length; }
			// The end tag is searched from past the start tag, so for "<h1>Gold</h1>"
			// non-inclusive gives startIndex 4, endIndex 8 and Substring(4, 4) "Gold".
			int endIndex = str.IndexOf(endTag, startIndex);
			// A missing end tag (-1) or empty content between non-inclusive tags fails this test,
			// so null is returned.
			if (endIndex > startIndex)
			{
				if (inclusive) { endIndex += endTag.Length; }				
				result = str.Substring(startIndex, endIndex - startIndex);
			}
		}
		
		return result;
	}
}
