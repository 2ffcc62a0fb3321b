/*
 * Checks what the game keeps in PlayerPrefs: user credentials, meta info stored per game and per
 * user, and tutorial topic progress. The constructor points the static PlayerPrefs.FilePath at a
 * new temporary file. Dispose restores the earlier path and deletes that file. xUnit builds one
 * instance per test, so every test starts from empty prefs and never sees another test's keys.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// What the game keeps in PlayerPrefs: credentials, per-game meta info and tutorial progress. Each
/// test uses its own prefs file.
/// </summary>
public class PlayerPrefsTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body swaps the path, so this holds the setting
	/// Dispose has to put back.
	/// </summary>
	readonly string previousPath = PlayerPrefs.FilePath;
	/// <summary>
	/// A new GUID for each test instance gives each test its own file.
	/// </summary>
	readonly string path = Path.Combine (Path.GetTempPath (), "prefs-" + Guid.NewGuid () + ".txt");

	public PlayerPrefsTests ()
	{
		PlayerPrefs.FilePath = path;
	}

	public void Dispose ()
	{
		PlayerPrefs.FilePath = previousPath;
		// File.Delete does not throw when the file was never written, so a test that saves nothing
		// still disposes cleanly.
		File.Delete (path);
	}

	[Fact]
	public void CredentialsAreSavedLoadedAndDeleted ()
	{
		UserCredentials saved = new UserCredentials ("general@example.org");
		saved.username = "General";
		saved.password = "secret";
		saved.sessionToken = "token";
		saved.siteUserId = "17";
		saved.isNewAccount = true;
		saved.Save ();

		// Load fills a fresh instance from storage. SiteUserIdAsInt parses the stored string "17"
		// into the int 17. hideAds was never set, so it comes back false.
		UserCredentials loaded = new UserCredentials ();
		Assert.True (loaded.Load ());
		Assert.Equal ("general@example.org", loaded.identifier);
		Assert.Equal ("General", loaded.username);
		Assert.Equal ("secret", loaded.password);
		Assert.Equal ("token", loaded.sessionToken);
		Assert.Equal (17, loaded.SiteUserIdAsInt ());
		Assert.True (loaded.isNewAccount);
		Assert.False (loaded.hideAds);

		// DeleteAllCredentials removes the keys themselves rather than blanking them, so HasKey
		// fails afterwards.
		loaded.DeleteAllCredentials ();
		Assert.False (new UserCredentials ().Load ());
		Assert.False (PlayerPrefs.HasKey ("sessionToken"));
	}

	[Fact]
	public void LoadWithoutIdentifierIsFalseAndKeepsTheValues ()
	{
		PlayerPrefs.SetString ("username", "Stored");
		UserCredentials credentials = new UserCredentials ();

		// With a username stored but no identifier, Load fails without filling fields. username
		// stays null, and password keeps the device identifier that a fresh instance already
		// holds.
		Assert.False (credentials.Load ());
		Assert.Null (credentials.username);
		Assert.Equal (SystemInfo.deviceUniqueIdentifier, credentials.password);
	}

	[Theory]
	[InlineData ("PanzerWarsUser0001", true)]
	[InlineData (null, true)]
	[InlineData ("panzerwarsuser1", false)]
	public void NameIsGenericOnlyWithTheGenericPrefix (string name, bool generic)
	{
		// Only the exact-case prefix counts as generic; the all-lowercase name does not. A null
		// name counts as generic.
		Assert.Equal (generic, new UserCredentials ().CheckIsNameGeneric (name));
	}

	[Fact]
	public void GameMetaInfoIsKeptPerGameAndUser ()
	{
		GameMetaInfo info = new GameMetaInfo (12, 3, "127.0.0.1");
		info.ownNation = "Red";
		info.ownRank = 2;
		info.password = "pw";
		info.SaveForUser (7);

		// The 0 passed as nation id is replaced by the 3 saved for game 12 and user 7.
		GameMetaInfo same = new GameMetaInfo (12, 0, "127.0.0.1");
		same.LoadForUser (7);
		Assert.Equal (3, same.nationID);
		Assert.Equal ("Red", same.ownNation);
		Assert.Equal (2, same.ownRank);
		Assert.Equal ("pw", same.password);

		GameMetaInfo otherUser = new GameMetaInfo (12, 0, "127.0.0.1");
		otherUser.LoadForUser (8);
		GameMetaInfo otherGame = new GameMetaInfo (13, 0, "127.0.0.1");
		otherGame.LoadForUser (7);
		// A different user id or a different game id finds nothing: ownNation comes back empty and
		// nationID comes back 0.
		Assert.Equal (string.Empty, otherUser.ownNation);
		Assert.Equal (0, otherGame.nationID);

		// After DeleteForUser, a load gives the same defaults as a game that was never saved.
		info.DeleteForUser (7);
		GameMetaInfo deleted = new GameMetaInfo (12, 0, "127.0.0.1");
		deleted.LoadForUser (7);
		Assert.Equal (0, deleted.nationID);
		Assert.Equal (string.Empty, deleted.password);
	}

	[Fact]
	public void ShownTopicsSurviveANewTutorialWithTheirFirstTimestampUntilAReset ()
	{
		Tutorial tutorial = new Tutorial (7, "General", true);
		Assert.False (tutorial.HaveShownTopic ("welcome"));
		tutorial.SetHaveShownTopic ("welcome");
		// The key the tutorial uses for this topic is written in advance. SetHaveShownTopic then
		// keeps this existing timestamp and does not overwrite it.
		PlayerPrefs.SetString ("ranking", "first");

		// A tutorial built with false still sees the progress stored earlier, and an earlier topic
		// keeps its first timestamp.
		Tutorial next = new Tutorial (7, "General", false);
		next.SetHaveShownTopic ("ranking");

		Assert.True (next.HaveShownTopic ("welcome"));
		Assert.Equal (tutorial.WhenFinishedTopic ("welcome"), next.WhenFinishedTopic ("welcome"));
		Assert.Equal ("first", next.WhenFinishedTopic ("ranking"));
		Assert.Equal ("first", PlayerPrefs.GetString ("ranking"));
		Assert.False (next.HaveShownTopic ("closing"));

		// Reset erases the stored progress, so even a newly built tutorial for the same user sees
		// welcome as not shown.
		next.Reset ();
		Assert.False (new Tutorial (7, "General", false).HaveShownTopic ("welcome"));
	}
}
