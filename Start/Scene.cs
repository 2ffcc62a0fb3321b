// The start's scene: the root objects and components a Unity scene would hold, from the Scene view.
using UnityEngine;

public static class Scene
{
	/// <summary>Creates the scene's objects (their Awake runs), then points the backend at url.</summary>
	public static void Load(string url)
	{
		Object view = Resources.Load("Scene");
		if (view == null) return;
		var scene = (GameObject)Object.Instantiate(view);
		scene.name = view.name;
		WebServerConnector.Instance.initialize(url);
	}
}
