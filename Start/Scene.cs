// The start's scene: the root objects and components a Unity scene would hold, from the Scene view.
using UnityEngine;

public static class Scene
{
	/// <summary>Points the price table at url, creates the scene's objects (their Awake runs), then points the backend at url.</summary>
	public static void Load(string url)
	{
		ApplicationController.pricesUrl = url + System.IO.Path.GetFileName(ApplicationController.pricesUrl);
		Object view = Resources.Load("Scene");
		if (view == null) return;
		var scene = (GameObject)Object.Instantiate(view);
		scene.name = view.name;
		WebServerConnector.Instance.initialize(url);
		// The game's panels wait off screen, as ApplicationController's menus do, until one slides in.
		ApplicationController app = ApplicationController.Instance;
		foreach (GameObject panel in new[] { app.gameUIMenu, app.provinceListMenu, app.diplomacyMenu, app.inboxMenu,
			app.outboxMenu, app.messageMenu, app.composeMessageMenu, app.replyComposeMessageMenu })
		{
			panel.transform.localPosition = new Vector3(Screen.width, 0, 0);
			NGUITools.SetActive(panel, false);
		}
	}
}
