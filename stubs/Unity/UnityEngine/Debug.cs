// Stand-in for UnityEngine.Debug: writes to the console's error stream (Output), exceptions with their stack.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where the log goes (a setting of the stand-in).</summary>
		public static TextWriter Output = Console.Error;

		public static void Log(object message) { Output.WriteLine(message); }
		public static void LogError(object message) { Output.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Output.WriteLine(e.ToString()); }
	}
}
