/*
 * Turns a touch broadcast into a selection broadcast for this object; every instance hears each
 * touch, but only the touched one announces itself.
 */
using UnityEngine;

public class ProvinceEvents : MonoBehaviour {

	Transform		cachedTranform;

	void Awake(){
		Init ();
	}
	void OnEnable ()
	{
		Messenger<Transform>.AddListener("OnTouchProvince" , OnTouchProvince);
	}
	void OnDisable ()
	{
		Messenger<Transform>.RemoveListener("OnTouchProvince", OnTouchProvince);
	}
	void Init(){
		cachedTranform = transform;
	}
	void OnTouchProvince(Transform objReciever){
		// Reference comparison: touches aimed at other transforms are ignored here.
		if(cachedTranform == objReciever){
			Messenger<Transform>.Broadcast("OnSelected" , cachedTranform);
		}
	}
}
