using UnityEngine;

/// <summary>
/// Keeps one player's login state in PlayerPrefs; Save, Load and DeleteAllCredentials must use the
/// same key names.
/// </summary>
public class UserCredentials
{
	// saved preferences
	public string identifier;			// either username, or email
	public string username;				// display name
	public string password;				// login password.
	public string email;				// login email.
	public string sessionToken;			// session token.
	public string facebookAccessToken;	// Token used for tieing to a specific facebook account.
	public string siteUserId;			// This user's unique ID on the server
	public string authTstamp;			// authentication - tells the game how long it has until authenticating again.
	public bool nameGeneric;			// used when creating a new account. Lets the game assign a generic name (e.g. PanzerWarsUser0001) if set to true. 
	public bool isPasswordGeneric;		// if password is also generic, the game needs to know...
	public bool isFacebookAccount;		// user has gone through facebook authentication, and does not have a traditional emal/password setup.
	public bool isNewAccount;
	public bool hideAds;
	
	public UserCredentials()
	{
		// Only the parameterless constructor seeds the password with the device's unique
		// identifier; the identifier constructor leaves it null.
		password = SystemInfo.deviceUniqueIdentifier;
	}
	
	public UserCredentials(string _identifier)
	{
		identifier = _identifier;
	}
	
	public void Save()
	{
		PlayerPrefs.SetString("identifier", identifier);
		PlayerPrefs.SetString("username", username);
		PlayerPrefs.SetString("password", password);
		PlayerPrefs.SetString("email", email);
		PlayerPrefs.SetString("sessionToken", sessionToken);
		PlayerPrefs.SetString("facebookAccessToken", facebookAccessToken);
		PlayerPrefs.SetString("siteUserId", siteUserId);
		PlayerPrefs.SetString("authTstamp", authTstamp);
		PlayerPrefs.SetInt("nameGeneric", this.BoolToInt(nameGeneric));
		PlayerPrefs.SetInt("isPasswordGeneric", this.BoolToInt(isPasswordGeneric));
		PlayerPrefs.SetInt("isFacebookAccount", this.BoolToInt(isFacebookAccount));
		PlayerPrefs.SetInt("isNewAccount", this.BoolToInt(isNewAccount));
		PlayerPrefs.SetInt("hideAds", this.BoolToInt(hideAds));
		// Writes the preferences to disk now rather than waiting for the application to quit.
		PlayerPrefs.Save();
	}
	
	// returns false if PlayerPrefs has not been initialized. Used to find out if there was a previous login, or not.
	public bool Load()
	{
		// Without an "identifier" key no earlier login is assumed and nothing is loaded. Other
		// keys are read only if present, so absent ones keep this object's current values.
		if(PlayerPrefs.HasKey("identifier"))
		{
			identifier = PlayerPrefs.GetString("identifier");
		}
		else
		{
			return false;
		}
		if(PlayerPrefs.HasKey("username"))
		{
			username = PlayerPrefs.GetString("username");
		}
		if(PlayerPrefs.HasKey("password"))
		{
			password = PlayerPrefs.GetString("password");
		}
		if(PlayerPrefs.HasKey("email"))
		{
			email = PlayerPrefs.GetString("email");
		}
		if(PlayerPrefs.HasKey("sessionToken"))
		{
			sessionToken = PlayerPrefs.GetString("sessionToken");
		}
		if(PlayerPrefs.HasKey("facebookAccessToken"))
		{
			facebookAccessToken = PlayerPrefs.GetString("facebookAccessToken");
		}
		if(PlayerPrefs.HasKey("siteUserId"))
		{
			siteUserId = PlayerPrefs.GetString("siteUserId");
		}
		if(PlayerPrefs.HasKey("authTstamp"))
		{
			authTstamp = PlayerPrefs.GetString("authTstamp");
		}
		if(PlayerPrefs.HasKey("nameGeneric"))
		{
			nameGeneric = IntToBool(PlayerPrefs.GetInt("nameGeneric"));
		}
		if(PlayerPrefs.HasKey("isPasswordGeneric"))
		{
			isPasswordGeneric = IntToBool(PlayerPrefs.GetInt("isPasswordGeneric"));
		}
		if(PlayerPrefs.HasKey("isFacebookAccount"))
		{
			isFacebookAccount = IntToBool(PlayerPrefs.GetInt("isFacebookAccount"));
		}
		if(PlayerPrefs.HasKey("isNewAccount"))
		{
			isNewAccount = IntToBool(PlayerPrefs.GetInt("isNewAccount"));
		}
		if(PlayerPrefs.HasKey("hideAds"))
		{
			hideAds = IntToBool(PlayerPrefs.GetInt("hideAds"));
		}
		
		return true;
	}
	
	public void DeleteAllCredentials()
	{
		// Removing "identifier" is what makes a later Load return false.
		PlayerPrefs.DeleteKey("identifier");
		PlayerPrefs.DeleteKey("username");
		PlayerPrefs.DeleteKey("password");
		PlayerPrefs.DeleteKey("email");
		PlayerPrefs.DeleteKey("sessionToken");
		PlayerPrefs.DeleteKey("facebookAccessToken");
		PlayerPrefs.DeleteKey("siteUserId");
		PlayerPrefs.DeleteKey("authTstamp");
		PlayerPrefs.DeleteKey("nameGeneric");
		PlayerPrefs.DeleteKey("isPasswordGeneric");
		PlayerPrefs.DeleteKey("isFacebookAccount");
		PlayerPrefs.DeleteKey("isNewAccount");
		PlayerPrefs.DeleteKey("hideAds");
	}
	
	private int BoolToInt(bool b)
	{
		if(b == true) return 1;
		return 0;
	}
	
	private bool IntToBool(int i)
	{
		// Any nonzero stored value reads as true, not just 1.
		if(i == 0) return false;
		return true;
	}
	
	public long AuthTStampAsLong()
	{
		// A null timestamp gives 0, non-numeric text throws FormatException, and a value outside
		// the long range throws OverflowException.
		return System.Convert.ToInt64(authTstamp);	
	}
	
	public int SiteUserIdAsInt()
	{
		// Same conversion rules as the timestamp, limited to the int range.
		return System.Convert.ToInt32(siteUserId);	
	}
	
	public bool CheckIsNameGeneric(string name)
	{
		System.Globalization.CompareInfo compInfoUS = System.Globalization.CultureInfo.InvariantCulture.CompareInfo;
		// Null counts as generic; otherwise a case-sensitive invariant-culture prefix test, so
		// "PanzerWarsUser0001" is generic but "panzerwarsuser1" and an empty name are not.
		bool prefixFound = name != null && compInfoUS.IsPrefix(name, "PanzerWarsUser");
		if (name == null || prefixFound)
		{
			return true;
		}
		return false;
	}
	
	public bool IsNameGeneric()
	{
		return CheckIsNameGeneric(username);
	}
}
