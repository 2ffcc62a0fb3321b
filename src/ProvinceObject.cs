/*
 * Gives callers one entry point to start or stop the color pulse on the ProvinceView found on its
 * child named "Area".
 */
using UnityEngine;
using System;

public class ProvinceObject : MonoBehaviour {

	GameObject			provinceObject;
	ProvinceView		view;

	System.Action				tweenColor, stopTweenColor;

	void Awake () {
		// Awake resolves the child before any Start or Stop call can be forwarded.
		provinceObject	= transform.FindChild("Area").gameObject;
		view			= provinceObject.GetComponent<ProvinceView>();

		tweenColor 		= new System.Action(view.TweenProvinceColor);
		stopTweenColor 	= new System.Action(view.StopTween);
	}

	public void StartTweenColor () {
		if (tweenColor != null) {
			tweenColor();
		}
	}
	public void StopTweenColor () {
		if (stopTweenColor != null) {
			stopTweenColor();
		}
	}
}
