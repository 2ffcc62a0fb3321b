// The start: does Unity's part for the scripts and no more. It loads the scene, runs frames on the real clock
// and reads the console commands of DESIGN.md "Input and the screen" from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameSeconds = 1f / 30;

	/// <summary>While the app is in the background no frames run, as on a device.</summary>
	static bool paused;

	public static int Main(string[] args)
	{
		string url = args.Length > 0 ? args[0] : "http://127.0.0.1:18080/";
		Scene.Load(url);

		var commands = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();

		var clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (!Engine.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			if (!paused) Engine.Step((float)(now - last));
			last = now;
			if (now >= waitUntil)
			{
				if (commands.IsCompleted) break;
				if (commands.TryTake(out string command))
				{
					try { waitUntil = now + Run(command.Trim()); }
					catch (Exception e) { Console.WriteLine("error: " + e.Message); }
				}
			}
			double spent = clock.Elapsed.TotalSeconds - now;
			if (spent < FrameSeconds) Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds - spent));
		}
		return 0;
	}

	/// <summary>Runs one command; returns the seconds of frames to run before the next one.</summary>
	static double Run(string command)
	{
		string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return 0;
		string rest = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "show": Console.Write(Show()); break;
			case "click": Click(rest); break;
			case "type": Type(rest); break;
			case "tap": Tap(rest); break;
			case "wait": return double.Parse(rest, CultureInfo.InvariantCulture);
			case "pause": paused = true; Engine.Pause(true); break;
			case "resume": paused = false; Engine.Pause(false); break;
			case "offline": Engine.Reachability = NetworkReachability.NotReachable; break;
			case "online": Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
			case "quit": Engine.QuitRequested = true; break;
			default: Console.WriteLine("commands: show, click <path>, type <path> <text>, tap <x> <y>, wait <seconds>, pause, resume, offline, online, quit"); break;
		}
		return 0;
	}

	/// <summary>NGUI's touch: OnPress(true), OnPress(false) and OnClick to the object's scripts.</summary>
	static void Click(string path)
	{
		GameObject go = GameObject.Find(path) ?? FindActive(path);
		if (go == null) { Console.WriteLine("no active object " + path); return; }
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled) { Console.WriteLine(path + " is disabled"); return; }
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The first active object at path, trying each of several children of one name (a table's rows).</summary>
	static GameObject FindActive(string path)
	{
		string[] names = path.Trim('/').Split('/');
		foreach (GameObject root in Engine.Roots())
		{
			GameObject go = FindActive(root.transform, names, 0);
			if (go != null) return go;
		}
		return null;
	}

	static GameObject FindActive(Transform t, string[] names, int i)
	{
		if (!t.gameObject.activeInHierarchy || t.name != names[i]) return null;
		if (i == names.Length - 1) return t.gameObject;
		foreach (Transform child in t)
		{
			GameObject go = FindActive(child, names, i + 1);
			if (go != null) return go;
		}
		return null;
	}

	/// <summary>Fills the UIInput at path with the text.</summary>
	static void Type(string rest)
	{
		string[] words = rest.Split(' ', 2);
		GameObject go = GameObject.Find(words[0]);
		UIInput input = go == null ? null : go.GetComponent<UIInput>();
		if (input == null) { Console.WriteLine("no active input " + words[0]); return; }
		input.value = words.Length > 1 ? words[1] : "";
	}

	/// <summary>A touch on the map at world coordinates, through the camera's MapInput.</summary>
	static void Tap(string coordinates)
	{
		string[] xy = coordinates.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Camera.main.GetComponent<MapInput>().Tap(new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
	}

	/// <summary>The active scene tree, one object a line, with what each shows.</summary>
	public static string Show()
	{
		var sb = new StringBuilder();
		foreach (GameObject root in Engine.Roots()) Show(root, 0, sb);
		return sb.ToString();
	}

	static void Show(GameObject go, int depth, StringBuilder sb)
	{
		if (!go.activeInHierarchy) return;
		sb.Append(' ', depth * 2).Append(go.name);
		foreach (UIWidget widget in go.GetComponents<UIWidget>())
		{
			if (!widget.enabled) continue;
			if (widget is UILabel label) sb.Append("  \"").Append(label.text).Append('"');
			if (widget is UISprite sprite) sb.Append("  sprite ").Append(sprite.spriteName);
			sb.Append(Colour(widget.color));
		}
		Renderer renderer = go.GetComponent<Renderer>();
		if (renderer != null)
		{
			Color c = renderer.sharedMaterial == null ? Color.white : renderer.sharedMaterial.color;
			Vector3 p = go.transform.position;
			sb.Append(Colour(c)).Append(string.Format(CultureInfo.InvariantCulture, " at {0:0.#},{1:0.#}", p.x, p.y));
		}
		TextMesh mesh = go.GetComponent<TextMesh>();
		if (mesh != null) sb.Append("  \"").Append(mesh.text).Append('"');
		GUIText guiText = go.GetComponent<GUIText>();
		if (guiText != null && guiText.enabled)
		{
			sb.Append("  \"").Append(guiText.text).Append('"');
			sb.Append(Colour(guiText.material == null ? Color.white : guiText.material.color));
		}
		sb.Append('\n');
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
	}

	static string Colour(Color c)
	{
		return string.Format(CultureInfo.InvariantCulture, "  colour {0:0.##},{1:0.##},{2:0.##},{3:0.##}", c.r, c.g, c.b, c.a);
	}
}
