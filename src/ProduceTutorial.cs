/*
 * On start, writes the localized form of a fixed English title into the "InfoTitel" label.
 */
using UnityEngine;

public class ProduceTutorial : MonoBehaviour {

	private UILabel titel;

	private string titelString = string.Empty;
	
	private void Start () {
		
		titelString = "Produce buildings or units"; 
		
		titel = transform.FindChild("InfoTitel").GetComponent<UILabel>();
		
		titel.text = Localization.Instance.Get(titelString);
	}
}
