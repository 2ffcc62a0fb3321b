/*
 * On start, localizes two fixed sentences about the player ranking and writes them into the
 * "InfoText2" label as two paragraphs.
 */
using UnityEngine;
using System.Text;

public class RankingTutorialCommander : MonoBehaviour {

	private UILabel text2;

	private string text1String = string.Empty;
	private string text2String = string.Empty;
	
	private void Start () {
		StringBuilder stringBuilder = new StringBuilder();
		
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		text1String = "This is the ranking of all players. It's updated once a day.";
		text2String = "You earn ranking points by building fortresses and factories and for beating opponents' units.";
		
		stringBuilder.Append(Localization.Instance.Get(text1String));
		// The double newline leaves an empty line between the paragraphs, where the other tutorial
		// panels use a single newline.
		stringBuilder.Append("\n\n"+Localization.Instance.Get(text2String));
		
		string text = stringBuilder.ToString();
		text2.text = text;
	}
}
