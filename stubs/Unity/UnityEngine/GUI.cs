// Stand-ins for Unity's immediate-mode GUI (nothing is drawn; buttons are never pressed).
namespace UnityEngine
{
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
	}

	public class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
	}
}
