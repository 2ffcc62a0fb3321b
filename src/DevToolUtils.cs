using UnityEngine;

/// <summary>
/// Developer log: Log prints a line, LogBegin and LogEnd mark where a step starts and ends.
/// </summary>
public static class DevToolUtils {

	public static void Log(string text) {
		Debug.Log(text);
	}

	public static void LogBegin(string text) {
		Debug.Log(text + " begin");
	}

	public static void LogEnd(string text) {
		Debug.Log(text + " end");
	}
}
