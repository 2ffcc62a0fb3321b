// Stand-in for the Chartboost ads SDK: there is no ad network, so nothing is cached or shown.
namespace Chartboost
{
	public static class CBBinding
	{
		public static void init()
		{
		}

		public static void cacheInterstitial(string location)
		{
		}

		public static void cacheMoreApps()
		{
		}

		public static void showInterstitial(string location)
		{
		}
	}
}
