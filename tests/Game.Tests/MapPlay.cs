// Test helper: the start's scene against the stand-in servers started in-process, played frame by frame,
// entering a game from the game list as a user does.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public sealed class MapPlay : IDisposable
{
	public readonly StandInServer server;
	public readonly MapViewController map;
	public World world;

	public MapPlay()
	{
		Engine.Reset();
		PlayerPrefs.FilePath = Path.GetTempFileName();
		server = StandInServer.Start(FreePort(), FreePort());
		Scene.Load("http://127.0.0.1:" + server.backendPort + "/");
		map = GameObject.FindGameObjectWithTag("MapViewController").GetComponent<MapViewController>();
		Until(() => Find("ButtonSkipContainer/Background") != null);
		Click("ButtonSkipContainer/Background");
	}

	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>Runs frames of 50 ms until the condition holds (10 s of real time at most).</summary>
	public static void Until(Func<bool> condition, double seconds = 10)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(0.05f);
			Thread.Sleep(2);
		}
	}

	/// <summary>Until the map's communication indicator is off: no request waits for its answer.</summary>
	public static void Idle()
	{
		Until(() => Find("GameUI/Communication") == null);
	}

	public static void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += 0.05f)
		{
			Engine.Step(0.05f);
			Thread.Sleep(2);
		}
	}

	/// <summary>The first active object found at that path below any object of the scene.</summary>
	public static GameObject Find(string path)
	{
		foreach (GameObject root in Engine.Roots())
		{
			GameObject go = Find(root.transform, path);
			if (go != null)
			{
				return go;
			}
		}
		return null;
	}

	static GameObject Find(Transform t, string path)
	{
		Transform found = t.name == path ? t : t.Find(path);
		if (found != null && found.gameObject.activeInHierarchy)
		{
			return found.gameObject;
		}
		foreach (Transform child in t)
		{
			GameObject go = Find(child, path);
			if (go != null)
			{
				return go;
			}
		}
		return null;
	}

	public void Click(string path)
	{
		GameObject go = Find(path);
		Assert.True(go != null, path);
		Click(go);
	}

	/// <summary>NGUI's touch on the object, as Start's click does: only on a shown object whose collider is on.</summary>
	public static void Click(GameObject go)
	{
		Assert.True(go.activeInHierarchy, go.name + " is not shown");
		Collider collider = go.GetComponent<Collider>();
		Assert.True(collider == null || collider.enabled, go.name + " is disabled");
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Engine.Step(0.05f);
	}

	public void Tap(float x, float y)
	{
		Camera.main.GetComponent<MapInput>().Tap(new Vector2(x, y));
		Engine.Step(0.05f);
	}

	public string Text(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>Joins a public game from the game list; its world is then at hand for the test.</summary>
	public void JoinGame()
	{
		Click("StartButton");
		Until(() => Find("JoinGameButton") != null && MenuView.Instance.isTweenEnd);
		Click("JoinGameButton");
		Until(() => Find("GameListPlay") != null);
		world = server.games[server.users[UserManager.Instance.userCredentials.SiteUserIdAsInt()].games.Last()];
	}

	/// <summary>Starts the joined game from its row and closes the start dialog once the map is drawn.</summary>
	public void StartGame()
	{
		Click("GameListPlay");
		Until(() => map.isLoaded);
		Click("ShowStartGameDialog(Clone)/ButtonOK/Background");
		Until(() => MenuView.Instance.isTweenEnd && MenuView.Instance.menuStack.Peek() == GameListViewController.Instance);
	}

	public void Dispose()
	{
		map.LeaveGame();
		Engine.Reset();
	}
}
