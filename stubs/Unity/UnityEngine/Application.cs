// Stand-ins for UnityEngine.Application, Screen, SystemInfo and their enums.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		/// <summary>Set by the host through Engine.Reachability.</summary>
		public static NetworkReachability internetReachability { get { return Engine.Reachability; } }
		/// <summary>The machine's UI culture (LANG), e.g. "German (Germany)" as German; English where the enum has no entry.</summary>
		public static SystemLanguage systemLanguage = Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage language) ? language : SystemLanguage.English;
		public static bool isPlaying { get { return true; } }

		/// <summary>There is no browser: prints the URL.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Screen
	{
		public static int width = 1136;
		public static int height = 640;
	}

	public static class SystemInfo
	{
		/// <summary>A stable id of this machine and user (hex of a SHA-1), as Unity gives one per device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}
