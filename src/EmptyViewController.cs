/*
 * Pops the top view off the menu stack when shown and makes the view then on top current, after
 * tweening the map out before it appears.
 */
using UnityEngine;

public class EmptyViewController : ViewController {
	// Use this for initialization
	void Awake ()
	{
		base.Awake();
	}
	
	public override void OnAppear() {
		MenuView.Instance.menuStack.Pop();
		ApplicationController.Instance.currentViewController = MenuView.Instance.menuStack.Peek();
	}
	
	public override void OnPreAppear()
	{
		MenuView.Instance.TweenMapOut ();
	}

}
