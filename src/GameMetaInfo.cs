/*
 * Holds one player's settings and stats for one game and nation, including the host and port used
 * to connect, and keeps part of them in Unity PlayerPrefs under keys scoped to a game and a site
 * user. SaveForUser, LoadForUser and DeleteForUser all build the same key prefix from gameID and
 * the user id, so gameID must be set before any of them is called or they address another game's
 * keys. gameID, host, port and lastCheck are never persisted. The timestamp helpers compare Unix
 * seconds to decide whether a recheck is due.
 */
using System;
using UnityEngine;

public class GameMetaInfo
{
	public int		nationID;
	public int		gameID;

	public string	host;
	public int		port;

	public int		ownPoints;
	public int		ownRank;
	public int		numOwnProvinces;
	public int		lastVisit;

	public string	humanPlayers;
	public string	ownNation;
	public int		ownColor;
	public int		lastCheck;
	
	public int		lastActivityLog;
	public string	password;

	public GameMetaInfo()
	{
		nationID = 0;
		gameID = 0;
		host = string.Empty;
		port = 443;
		ownPoints = 0;
		ownRank = 0;
		numOwnProvinces = 0;
		lastVisit = 0;
		humanPlayers = string.Empty;
		ownNation = string.Empty;
		ownColor = 0;
		lastCheck = 0;
		lastActivityLog = 0;
		password = string.Empty;
	}
	
	public GameMetaInfo(int game, int nation, string _host)
	{
		nationID = nation;
		gameID = game;
		host = _host;
		port = 443;
		ownPoints = 0;
		ownRank = 0;
		numOwnProvinces = 0;
		lastVisit = 0;
		humanPlayers = string.Empty;
		ownNation = string.Empty;
		ownColor = 0;
		lastCheck = 0;
		lastActivityLog = 0;
		password = string.Empty;
	}
	
	/// <summary>
	/// Every stored key is this prefix with the field name appended directly: game 12 and user 7
	/// give "meta_info_to_game_12_for_user_7lastVisit".
	/// </summary>
	private string CreateStringFilename(int _gameId, int _siteUserId)
	{
		return string.Format("meta_info_to_game_{0}_for_user_{1}", _gameId.ToString(), _siteUserId.ToString());
	}
	
	public void SaveForUser(int siteUserId)
	{
		string file = CreateStringFilename(gameID, siteUserId);
		
		PlayerPrefs.SetInt(file+"lastVisit", this.lastVisit);
		PlayerPrefs.SetString(file+"humanPlayers", this.humanPlayers);
		PlayerPrefs.SetString(file+"ownNation", this.ownNation);
		// A null password writes nothing, so any value stored earlier stays in place.
		if(password != null){PlayerPrefs.SetString(file+"password", this.password);}
		PlayerPrefs.SetInt(file+"ownColor", this.ownColor);
		PlayerPrefs.SetInt(file+"nationID", this.nationID);	
		PlayerPrefs.SetInt(file+"ownPoints", this.ownPoints);
		PlayerPrefs.SetInt(file+"ownRank", this.ownRank);
		PlayerPrefs.SetInt(file+"numOwnProvinces", this.numOwnProvinces);
		PlayerPrefs.SetInt(file+"lastActivityLog", this.lastActivityLog);
	}
	
	public void LoadForUser(int siteUserId)
	{
		string file = CreateStringFilename(gameID, siteUserId);
		
		// A field whose key is absent keeps its current value, so a fresh instance keeps the
		// constructor defaults for anything never saved.
		if (PlayerPrefs.HasKey(file+"lastVisit"))
		{
			this.lastVisit = PlayerPrefs.GetInt(file+"lastVisit");
		}
		
		if (PlayerPrefs.HasKey(file+"humanPlayers"))
		{
			this.humanPlayers = PlayerPrefs.GetString(file+"humanPlayers");
		}
		
		if (PlayerPrefs.HasKey(file+"ownNation"))
		{
			this.ownNation = PlayerPrefs.GetString(file+"ownNation");
		}
		
		if (PlayerPrefs.HasKey(file+"password"))
		{
			this.password = PlayerPrefs.GetString(file+"password");
		}
		
		if (PlayerPrefs.HasKey(file+"ownColor"))
		{
			this.ownColor = PlayerPrefs.GetInt(file+"ownColor");
		}
		
		if (PlayerPrefs.HasKey(file+"nationID"))
		{
			this.nationID = PlayerPrefs.GetInt(file+"nationID");
		}
		
		if (PlayerPrefs.HasKey(file+"ownPoints"))
		{
			this.ownPoints = PlayerPrefs.GetInt(file+"ownPoints");
		}
		
		if (PlayerPrefs.HasKey(file+"ownRank"))
		{
			this.ownRank = PlayerPrefs.GetInt(file+"ownRank");
		}
		
		if (PlayerPrefs.HasKey(file+"numOwnProvinces"))
		{
			this.numOwnProvinces = PlayerPrefs.GetInt(file+"numOwnProvinces");
		}
		
		if (PlayerPrefs.HasKey(file+"lastActivityLog"))
		{
			this.lastActivityLog = PlayerPrefs.GetInt(file+"lastActivityLog");
		}
	}
	
	public void DeleteForUser(int siteUserId)
	{
		string file = CreateStringFilename(gameID, siteUserId);
		
		// Each of the ten saved keys is checked before deletion; keys from other games or users
		// stay untouched.
		if (PlayerPrefs.HasKey(file+"lastVisit"))
		{
			PlayerPrefs.DeleteKey(file+"lastVisit");
		}
		
		if (PlayerPrefs.HasKey(file+"humanPlayers"))
		{
			PlayerPrefs.DeleteKey(file+"humanPlayers");
		}
		
		if (PlayerPrefs.HasKey(file+"ownNation"))
		{
			PlayerPrefs.DeleteKey(file+"ownNation");
		}
		
		if (PlayerPrefs.HasKey(file+"password"))
		{
			PlayerPrefs.DeleteKey(file+"password");
		}
		
		if (PlayerPrefs.HasKey(file+"ownColor"))
		{
			PlayerPrefs.DeleteKey(file+"ownColor");
		}
		
		if (PlayerPrefs.HasKey(file+"nationID"))
		{
			PlayerPrefs.DeleteKey(file+"nationID");
		}
		
		if (PlayerPrefs.HasKey(file+"ownPoints"))
		{
			PlayerPrefs.DeleteKey(file+"ownPoints");
		}
		
		if (PlayerPrefs.HasKey(file+"ownRank"))
		{
			PlayerPrefs.DeleteKey(file+"ownRank");
		}
		
		if (PlayerPrefs.HasKey(file+"numOwnProvinces"))
		{
			PlayerPrefs.DeleteKey(file+"numOwnProvinces");
		}
		
		if (PlayerPrefs.HasKey(file+"lastActivityLog"))
		{
			PlayerPrefs.DeleteKey(file+"lastActivityLog");
		}
	}
	
	public void SetChecked()
	{
		// Current Unix time in seconds, truncated to int; CheckNeeded measures from this value.
		lastCheck = (int)DateExtension.ToUnixTimestamp(DateTime.UtcNow);
	}
	
	public bool CheckNeeded()
	{
		// Five minutes in seconds: with lastCheck 1000, a time of 1301 gives delta 301 and returns
		// true, while 1300 gives exactly 300 and returns false. A lastCheck still 0 makes delta
		// the whole timestamp, so a check is needed.
		int threshold = 5 * 60;
		int delta = (int)DateExtension.ToUnixTimestamp(DateTime.UtcNow) - lastCheck;
		
		return ( false || delta > threshold) ;
	}
	
	public int TimeIntervalSinceLastActivityLog()
	{
		// Zero means no log time is recorded, so a fixed large interval is returned instead of the
		// seconds since the Unix epoch.
		if (lastActivityLog == 0)
		{
			return 99999999;
		}
		
		return (int)DateExtension.ToUnixTimestamp(DateTime.UtcNow) - lastActivityLog;
	}
	
	public bool IsPrivate()
	{
		return true;
	}
}
