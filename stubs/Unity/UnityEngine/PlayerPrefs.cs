// Stand-in for UnityEngine.PlayerPrefs: key/value settings kept in a file whose path is a setting (FilePath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string path = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		static Dictionary<string, object> values;

		/// <summary>The file the settings are kept in; setting it reads that file.</summary>
		public static string FilePath { get { return path; } set { path = value; values = null; } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						values[key] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return values;
			}
		}

		/// <summary>
		/// Every set writes the whole file to disk at once; Unity keeps changes in memory and
		/// writes them only on Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Values)
			{
				string type = pair.Value is int ? "i" : "s";
				string v = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Uri.EscapeDataString(pair.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, sb.ToString());
		}
	}
}
