/*
 * On start, passes one fixed English sentence through Localization.Instance.Get and writes the
 * result into the child label "InfoText2".
 */
using UnityEngine;

public class GameListTutorial : MonoBehaviour {

	private UILabel text2;

	private string text1String = string.Empty;

	private void Start () {
		
		text1String = "The list of your games is currently empty. Join a new game by pressing the green button."; 
		
		text2 = transform.FindChild("InfoText2").GetComponent<UILabel>();
		
		text2.text = Localization.Instance.Get(text1String);
	}
}
