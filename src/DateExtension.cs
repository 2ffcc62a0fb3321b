using System;

/// <summary>
/// Unix times of the client, and the lag measured on the last blocking request to the game server
/// (CommunicationManager sets requestStart and requestEnded around it).
/// </summary>
public static class DateExtension {
	public static DateTime requestStart;
	public static DateTime requestEnded;

	/// <summary>
	/// Seconds since 1970 (UTC) of the given time.
	/// </summary>
	public static long ToUnixTimestamp(this DateTime date) {
		return (long)(date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>
	/// Milliseconds the last blocking round trip took; 0 before the first one ends.
	/// </summary>
	public static long EstimatedLag() {
		TimeSpan roundTrip = requestEnded - requestStart;
		return roundTrip.Ticks > 0 ? (long)roundTrip.TotalMilliseconds : 0;
	}
}
