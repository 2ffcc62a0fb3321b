/*
 * Holds a province's selection flag and color pulse. Incoming selection broadcasts set or clear
 * the flag. The pulse ping-pongs the material color toward white until stopped. Update keeps
 * recording the material color while no pulse runs, so stopping can restore it.
 */
using UnityEngine;
using System.Collections;

public class ProvinceView : MonoBehaviour {

	Color			currentColor = Color.white;

	Transform		cachedTransform;
	Material		cachedMaterial;

	Hashtable		colorTweenHash;

	bool			isZoomed	= false;
	bool			isSelected	= false;
	bool			isTween		= false;


	void Start () {
		LateInit ();
	}
	void OnEnable ()
	{
		Messenger<Transform>.AddListener("OnSelected" , OnSelected);
		Messenger<ArrayList>.AddListener("OnSelectGroup" , OnSelectGroup);
	}
	void OnDisable ()
	{
		Messenger<Transform>.RemoveListener("OnSelected" , OnSelected);
		Messenger<ArrayList>.RemoveListener("OnSelectGroup" , OnSelectGroup);
	}
	/// <summary>
	/// Runs from Start, so calls to TweenProvinceColor that come before Start find no cached
	/// transform or settings.
	/// </summary>
	void LateInit(){
		cachedTransform		= transform;
		cachedMaterial		= renderer.material;

		currentColor		= cachedMaterial.color;

		colorTweenHash		= new Hashtable();
		// Each half-cycle takes half a second, swinging between the current color and white.
		colorTweenHash.Add("time" , 0.5f);
		colorTweenHash.Add("color" , Color.white);
		colorTweenHash.Add("looptype" , iTween.LoopType.pingPong);
	}

	void OnSelectGroup(ArrayList group){
	}
	void OnSelected(Transform objReciever){
		// All views receive every selection, so a match selects this one and plays a click, while
		// any other match clears it.
		if(cachedTransform == objReciever){
			SoundManager.Instance.PlayOnButtonSmallClick();
			isSelected	= true;
		} else {
			isSelected	= false;
		}
	}

	#region Tween Color
	public void TweenProvinceColor(){
		isTween	= true;
		iTween.ColorTo(cachedTransform.gameObject, colorTweenHash);
	}

	public void StopTween(){
		// Stops iTween animations on this object, then puts back the color saved before the pulse
		// began.
		iTween.Stop(gameObject);
		SetOldColor();
		isTween		= false;
	}
	#endregion

	#region Math Something
	void Update(){
		if(!isTween){
			// Skipped during a pulse so the pulse's colors never become the saved color.
			currentColor 													= renderer.material.color;
		}
	}

	void SetOldColor(){
		renderer.material.color	= currentColor;
	}
	#endregion
}
