/*
 * Builds the fixed set of tutorial topics for one player and keeps a record of which topics have
 * been shown, persisted through Unity PlayerPrefs. The constructor loads saved progress first and
 * then registers the topics, substituting the username into their text. The state dictionary maps
 * a topic key, or the flag "hasBeenStarted", to the UTC time it was first recorded as a string.
 * Each change goes through a method that rewrites every entry to PlayerPrefs, so the stored copy
 * matches memory after each call.
 */
using System;
using System.Collections.Generic;

public class Tutorial
{
	/// <summary>
	/// Topic definitions keyed by TutorialTopic.key; rebuilt from scratch by SetUsername.
	/// </summary>
	public Dictionary<string, TutorialTopic> topics;

	public readonly int siteUserId;

	/// <summary>
	/// Topic key or flag name mapped to a timestamp string; a key's presence is what counts as
	/// shown or started.
	/// </summary>
	private Dictionary<string, string> tutorialState;

	/// <summary>
	/// Progress is loaded before topics are built, so shown or started state is available as soon
	/// as the object exists.
	/// </summary>
	public Tutorial(int siteUserId, string username, bool isNewUser)
	{
		this.siteUserId = siteUserId;
		
		if (tutorialState == null)
			tutorialState = new Dictionary<string,string>();
    
		LoadTutorialState();

		topics = new Dictionary<string, TutorialTopic>();

		CreateTopicsForUser(username);
	}
	
	/// <summary>
	/// Replaces every "$user" with the username, falling back to "comrade" when it is null or
	/// empty; "Welcome General $user!" with "Anna" gives "Welcome General Anna!".
	/// </summary>
	private static string PersonalizeString(string str, string username)
	{
		if (username == null || string.IsNullOrEmpty(username))
			username = "comrade";
		
		string personalized = (str.Replace("$user", username));

		return personalized;
	}

	/// <summary>
	/// Chained topics name their follow-up in the fourth argument: newtutorialnotice leads to
	/// welcome, and interface_selected_own leads to interface_selected_own2. The last two flags are
	/// part-of-intro and image-in-body; topics whose body is an image pass "image" as their text.
	/// </summary>
	private void CreateTopicsForUser(string username)
	{
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"newtutorialnotice",
			"Skip tutorial?",
			"Welcome to the Tutorial! Would you like to start?",
			"welcome",
		    false,
		    false
		));

		string welcomeMessage = "Welcome General $user!";

		AddTopic(TutorialTopic.TutorialTopicStatic(
            "welcome",
            "Welcome to Panzerwars",
            "Panzerwars is an online, real-time strategy game that you play against real human opponents.",
           null,
           	true,
		    false
       	));

		// The game-list text passes through PersonalizeString before it is stored on the firstgame
		// topic.
		welcomeMessage = "The list of your games is currently empty. Join a new game by pressing the green button.";
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"firstgame",
			null,
			PersonalizeString(welcomeMessage, username),
			null,
			true,
		    false
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"move_units1",
			"Move an Army",
			"image",
			null,
			true,
		    true
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"move_units2",
			"Select number of units",
			"image",
			null,
			true,
		    true
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"move_unit_started",
			"Army underway",
			"Congrats, your first army is on its way!\nWhile it's moving, you cannot give new orders to this army. This takes a few hours…",
			null,
			true,
		    false
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"interface_selected_own",
			"Start a province production",
			"image",
			"interface_selected_own2",
			true,
		    true
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"interface_selected_own2",
			"Start a province production",
			"image",
			null,
			true,
		    true
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"province_build",
			"Produce buildings or units",
			"image",
			null,
			true,
		    true
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"closing",
			"Start winning!",
			"You best continue improving your factories to build units quicker.\nUse your armies to conquer some neutral provinces. \nThe player with more than 50 provinces at midnight wins the game.",
			null,
			true,
		    false
		));
		
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"interface_selected_opponent",
			null,
			"This is one of your opponent's provinces. Here, you can only see the things your opponent has built in this province by using the 'province' button on the right.",
			null,
			true,
		    false
		));
		AddTopic(TutorialTopic.TutorialTopicStatic(
			"ranking",
			null,
			"This is the ranking of all players. It's updated once a day.\nYou earn ranking points by building fortresses and factories and for beating opponents' units.",
			null,
			true,
		    false
		));
	}

	/*
	 * State cache file handling
	 */
	private string GetStateCacheFilename()
	{
		return "TutorialProgressForUser%d.archive";
	}

	/// <summary>
	/// Reads only the listed keys, each under its bare name in PlayerPrefs; a key missing there is
	/// simply absent afterwards, so its topic counts as not shown.
	/// </summary>
	private void LoadTutorialState()
	{
		Dictionary<string,string> newTutorialState = new Dictionary<string, string>();

		if (UnityEngine.PlayerPrefs.HasKey("hasBeenStarted")) newTutorialState.Add("hasBeenStarted", UnityEngine.PlayerPrefs.GetString("hasBeenStarted"));
		if (UnityEngine.PlayerPrefs.HasKey("newtutorialnotice")) newTutorialState.Add("newtutorialnotice", UnityEngine.PlayerPrefs.GetString("newtutorialnotice"));
		if (UnityEngine.PlayerPrefs.HasKey("welcome")) newTutorialState.Add("welcome", UnityEngine.PlayerPrefs.GetString("welcome"));
		if (UnityEngine.PlayerPrefs.HasKey("firstgame")) newTutorialState.Add("firstgame", UnityEngine.PlayerPrefs.GetString("firstgame"));
		if (UnityEngine.PlayerPrefs.HasKey("move_units1")) newTutorialState.Add("move_units1", UnityEngine.PlayerPrefs.GetString("move_units1"));
		if (UnityEngine.PlayerPrefs.HasKey("move_units2")) newTutorialState.Add("move_units2", UnityEngine.PlayerPrefs.GetString("move_units2"));
		if (UnityEngine.PlayerPrefs.HasKey("move_unit_started")) newTutorialState.Add("move_unit_started", UnityEngine.PlayerPrefs.GetString("move_unit_started"));
		if (UnityEngine.PlayerPrefs.HasKey("province_build")) newTutorialState.Add("province_build", UnityEngine.PlayerPrefs.GetString("province_build"));
		if (UnityEngine.PlayerPrefs.HasKey("closing")) newTutorialState.Add("closing", UnityEngine.PlayerPrefs.GetString("closing"));
		if (UnityEngine.PlayerPrefs.HasKey("ranking")) newTutorialState.Add("ranking", UnityEngine.PlayerPrefs.GetString("ranking"));
		if (UnityEngine.PlayerPrefs.HasKey("interface_selected_own")) newTutorialState.Add("interface_selected_own", UnityEngine.PlayerPrefs.GetString("interface_selected_own"));
		if (UnityEngine.PlayerPrefs.HasKey("interface_selected_own2")) newTutorialState.Add("interface_selected_own2", UnityEngine.PlayerPrefs.GetString("interface_selected_own2"));
		if (UnityEngine.PlayerPrefs.HasKey("interface_selected_opponent")) newTutorialState.Add("interface_selected_opponent", UnityEngine.PlayerPrefs.GetString("interface_selected_opponent"));

		// The loaded dictionary replaces the old instance rather than being merged into it.
		tutorialState.Clear();
		tutorialState = newTutorialState;
	}

	/// <summary>
	/// Writes every entry, not just the changed one, so each setter costs one PlayerPrefs write per
	/// recorded key.
	/// </summary>
	private void SaveTutorialState()
	{
		foreach( string key in tutorialState.Keys)
		{
			UnityEngine.PlayerPrefs.SetString(key,tutorialState[key].ToString());
		}
	}

	/*
	 * Methods
	 */

	public void AddTopic(TutorialTopic topic)
	{
		// Dictionary.Add throws on a duplicate key, which is why SetUsername starts from an empty
		// dictionary before re-registering.
		topics.Add(topic.key,topic);
	}
	
	/// <summary>
	/// Returns null for an unknown key instead of throwing.
	/// </summary>
	public TutorialTopic Topic(string topic)
	{
		if (topics.ContainsKey(topic))
			return topics[topic];
		
		return null;
	}

	/// <summary>
	/// True exactly when a timestamp exists for the key.
	/// </summary>
	public bool HaveShownTopic(string topic)
	{		
		return (WhenFinishedTopic(topic) != null) ? true : false;
	}

	/// <summary>
	/// Returns the stored UTC timestamp string, or null if the topic was never recorded.
	/// </summary>
	public string WhenFinishedTopic(string topic)
	{
		if (tutorialState.ContainsKey(topic))
			return tutorialState[topic];

		return null;
	}

	public void SetHaveShownTopic(string topic)
	{
		SetHaveShownTopicWithoutTracking(topic);
	}

	/// <summary>
	/// Keeps the first timestamp: a repeated call leaves the existing value and only saves again.
	/// </summary>
	public void SetHaveShownTopicWithoutTracking(string topic)
	{
		if (!tutorialState.ContainsKey(topic))
			tutorialState.Add(topic,DateTime.UtcNow.ToString());
			
		SaveTutorialState();
	}


	public bool HasBeenStarted()
	{
		return tutorialState.ContainsKey("hasBeenStarted");
	}

	/// <summary>
	/// Same first-time-only rule as topics, under the "hasBeenStarted" flag.
	/// </summary>
	public void SetHasBeenStarted()
	{
		if (!tutorialState.ContainsKey("hasBeenStarted"))
			tutorialState.Add("hasBeenStarted",DateTime.UtcNow.ToString());
		
		SaveTutorialState();
	}

	/// <summary>
	/// True only when the state holds the "isSkippable" key.
	/// </summary>
	public bool IsIntroductionSkippable()
	{			
		return tutorialState.ContainsKey("isSkippable");
	}

	/// <summary>
	/// Deletes each recorded key from PlayerPrefs before clearing memory; the save that follows
	/// then has no entries to write.
	/// </summary>
	public void Reset()
	{
		foreach( string key in tutorialState.Keys)
		{
			UnityEngine.PlayerPrefs.DeleteKey(key);
		}
		tutorialState.Clear();
		SaveTutorialState();
	}

	/// <summary>
	/// Rebuilds every topic so personalized text picks up the new name; shown state is untouched.
	/// </summary>
	public void SetUsername(string username)
	{
		topics = new Dictionary<string, TutorialTopic>();
		CreateTopicsForUser(username);
	}
}
