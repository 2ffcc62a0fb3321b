/*
 * Runs a five-page tutorial overlay. On Start it instantiates the five assigned prefabs under the
 * object tagged "UIParent", keeps the copies in a list in page order and hides them all.
 * ShowTutorial opens the first page. Each "OnNextTutorialDialog" message hides the open page and
 * shows the next, wrapping from the fifth back to the first. "OnMapTutorialOK" or HideTutorial
 * hides whichever page is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoTutorialViewDialog : MonoBehaviour {

	/// <summary>
	/// Static handle assigned in Awake; a later instance overwrites it.
	/// </summary>
	public static InfoTutorialViewDialog Instance = null;

	private GameObject uiParent;
	
	public GameObject info1;
	public GameObject info2;
	public GameObject info3;
	public GameObject info4 ;
	public GameObject info5;
	
	private List<GameObject> infos;

	private GameObject currentDialog;
	private int current;

	private void Awake () {
		Instance = this;
		
		uiParent = GameObject.FindGameObjectWithTag ("UIParent");
		if (uiParent == null) {
			return;
		}
		
		infos = new List<GameObject>();
	}

	private void Start () {
		// The prefab fields are replaced by their instantiated copies, so from here on info1 to
		// info5 refer to scene objects.
		info1 = NGUITools.AddChild (uiParent, info1);
		infos.Add(info1);
		currentDialog = info1;
		NGUITools.SetActive(info1, false);
		
		info2 = NGUITools.AddChild (uiParent, info2);
		infos.Add(info2);
		NGUITools.SetActive(info2, false);
		
		info3 = NGUITools.AddChild (uiParent, info3);
		infos.Add(info3);
		NGUITools.SetActive(info3, false);
		
		info4 = NGUITools.AddChild (uiParent, info4);
		infos.Add(info4);
		NGUITools.SetActive(info4, false);	
		
		info5 = NGUITools.AddChild (uiParent, info5);
		infos.Add(info5);
		NGUITools.SetActive(info5, false);	
		
		// Both listeners are removed again in OnDestroy, so the messenger keeps no callbacks into
		// a destroyed dialog.
		Messenger.AddListener("OnNextTutorialDialog", OnNextTutorialDialog);
		Messenger.AddListener("OnMapTutorialOK", OnMapTutorialOK);
	}

	private void OnDestroy () {
		Messenger.RemoveListener("OnNextTutorialDialog", OnNextTutorialDialog);
		Messenger.RemoveListener("OnMapTutorialOK", OnMapTutorialOK);
	}

	public void ShowTutorial(){
		current = 0;
		currentDialog = info1;
		NGUITools.SetActive(info1, true);
	}

	private void OnNextTutorialDialog () {
		// The modulo matches the five pages: from index 4, (4 + 1) % 5 = 0 returns to info1.
		current = (current + 1) % 5;
		NGUITools.SetActive(currentDialog, false);
		currentDialog = infos[current];
		NGUITools.SetActive(infos[current], true);
	}
	
	private void OnMapTutorialOK() {
		NGUITools.SetActive (currentDialog, false);
	}
	
	public void HideTutorial () {
		NGUITools.SetActive (currentDialog, false);
	}
}
