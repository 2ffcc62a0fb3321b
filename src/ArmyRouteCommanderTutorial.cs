/*
 * Fills a tutorial panel once at startup. It finds the child labels "InfoTitel" and "InfoText2"
 * and passes fixed English strings through Localization.Instance.Get. The title goes into the
 * first label, and two localized sentences, joined by a single newline, go into the second.
 */
using UnityEngine;
using System.Text;

public class ArmyRouteCommanderTutorial : MonoBehaviour {

	private UILabel titel;
	private UILabel text2;

	private string titelString = string.Empty;
	private string text1String = string.Empty;
	private string text2String = string.Empty;
	
	private void Start () {
		StringBuilder stringBuilder = new StringBuilder();
		
		titelString = "Army underway";
		text1String = "Congrats, your first army is on its way!"; 
		text2String = "While it's moving, you cannot give new orders to this army. This takes a few hours…"; 
		
		// If either child is missing, FindChild returns null and the chained GetComponent call
		// throws, so the prefab must contain both.
		titel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		titel.text = Localization.Instance.Get(titelString);
		
		stringBuilder.Append(Localization.Instance.Get(text1String));
		stringBuilder.Append("\n"+Localization.Instance.Get(text2String));
		
		string text = stringBuilder.ToString();
		text2.text = text;
	}
}
