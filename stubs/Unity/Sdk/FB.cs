// Stand-in for the Facebook SDK: a session is always signed in, its token made from the device; there is no network.
public static class FB
{
	public static bool IsLoggedIn { get { return true; } }
	public static string AccessToken { get { return "fb-" + UnityEngine.SystemInfo.deviceUniqueIdentifier; } }
}
