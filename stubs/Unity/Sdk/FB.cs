// Stand-in for the Facebook SDK: nobody is ever logged in, there is no network.
public static class FB
{
	public static bool IsLoggedIn { get { return false; } }
	public static string AccessToken { get { return ""; } }
}
