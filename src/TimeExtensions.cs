using System;

/// <summary>
/// Converts the server's Unix times.
/// </summary>
public static class TimeExtensions {
	/// <summary>
	/// UTC time of the given seconds since 1970.
	/// </summary>
	public static DateTime ToDateTime(long seconds) {
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
	}
}
