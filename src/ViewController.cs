using UnityEngine;

/// <summary>
/// Base of every menu. MenuView announces each appearance of a menu with "OnPreAppear",
/// "OnAppear", "OnPreDisappear" and "OnDisappear" followed by the menu's instanceID; the menu
/// listens while it is enabled and hands each on to the method of the same name.
/// </summary>
public class ViewController : MonoBehaviour {

	public GameObject viewObject;
	public int instanceID;

	protected void Awake() {
		// A menu sits on its own panel unless the scene names another one.
		if (viewObject == null) {
			viewObject = gameObject;
		}
		instanceID = GetInstanceID();
	}

	protected void OnEnable() {
		Messenger.AddListener("OnPreAppear" + instanceID.ToString(), OnPreAppear);
		Messenger.AddListener("OnAppear" + instanceID.ToString(), OnAppear);
		Messenger.AddListener("OnPreDisappear" + instanceID.ToString(), OnPreDisappear);
		Messenger.AddListener("OnDisappear" + instanceID.ToString(), OnDisappear);
	}

	protected void OnDisable() {
		Messenger.RemoveListener("OnPreAppear" + instanceID.ToString(), OnPreAppear);
		Messenger.RemoveListener("OnAppear" + instanceID.ToString(), OnAppear);
		Messenger.RemoveListener("OnPreDisappear" + instanceID.ToString(), OnPreDisappear);
		Messenger.RemoveListener("OnDisappear" + instanceID.ToString(), OnDisappear);
	}

	public virtual void OnPreAppear() {
	}

	public virtual void OnAppear() {
	}

	public virtual void OnPreDisappear() {
	}

	public virtual void OnDisappear() {
	}
}
