/*
 * Keeps the list of game invitations received as inventory items and answers lookups on it.
 * InvitationManager registers itself as Instance in Awake and, while enabled, listens for
 * "OnInventoryItemsChanged". Each notification rebuilds the whole list from the JSON items, newest
 * first, replacing the previous list. The lookup and removal methods work on that list by game id
 * string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.Linq;

public class InvitationDateComparer : IComparer {
	/// performs reverse comparison by date, so that most recent items are on top
	public int Compare(object x, object y) {
        return ((Invitation)y).timestamp.CompareTo(((Invitation)x).timestamp);
    }
}

public class Invitation
{
	public string gameId;
	public int senderSiteUserId;
	public string password;
	public string senderName;
	public double timestamp;
	
	public Invitation()
	{
	}
	
	public Invitation(JSONNode node)
	{
		this.gameId = (string)node["gameID"];
		this.senderSiteUserId = node["invitingUserID"].AsInt;
		this.senderName = (string)node["invitingUser"];
		this.password = (string)node["password"];
		this.timestamp = node["tstamp"].AsDouble;
	}

}

public class InvitationManager : MonoBehaviour {
	public static InvitationManager Instance;
	private ArrayList invitations = new ArrayList();
	
	public InvitationManager() {}
	
	void Awake() {
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	void OnEnable() 
	{
		Messenger<JSONArray>.AddListener( "OnInventoryItemsChanged", UpdateFromInventoryItems);
	}

	void OnDisable()
	{
		Messenger<JSONArray>.RemoveListener( "OnInventoryItemsChanged", UpdateFromInventoryItems);
	}
	
	public void UpdateFromInventoryItems(JSONArray inventoryItems)
	{
	    // Rebuilt from scratch each time, so invitations absent from the new items disappear.
	    ArrayList tempInvites = new ArrayList();
		
		for(int i=0; i<inventoryItems.Count; i++){
			// An exception while reading one item skips the rest of that item, keeping invitations
			// already added from it, and processing goes on with the next item.
			try
			{
				JSONClass item = inventoryItems[i].AsObject;
				// Only items whose itemID is 276 hold invitations; their "item" field is itself a
				// JSON string encoding an array of invitation objects.
				if(Convert.ToInt32((string)item["itemID"]) == 276) {
					string inviteString = (string)item["item"];
					if (inviteString != null) {
					  JSONNode inviteNode = JSON.Parse(inviteString);
					  JSONArray inviteArray = inviteNode.AsArray;
					  if (inviteArray != null && inviteArray.Count > 0) {
					    foreach (JSONNode r in inviteArray) {
							tempInvites.Add(new Invitation(r));
					    }
					  }
					}
				}
			}
			catch(Exception)
			{
			}
		}
		// Sorted once here, so every getter sees newest-first order.
		tempInvites.Sort(new InvitationDateComparer());
	    invitations = tempInvites;
	}
	
	// useful when deleting all games
	public void RemoveAllInvitations()
	{
		invitations = new ArrayList();
	}

	/// <summary>
	/// Returns the stored list itself, so callers that change it change the manager's list.
	/// </summary>
	public ArrayList GetAllInvitations()
	{
		return invitations;
	}
	
	/// <summary>
	/// Keeps invitations whose numeric game id is not a key of gameList, in the stored order.
	/// Example: ids "5" and "9" with gameList containing 9 leave only "5".
	/// </summary>
	public ArrayList GetFilteredAndSortedInvitations(Dictionary<int, GameMetaInfo> gameList)
	{
		if(invitations != null)
		{
			ArrayList filteredInvitationList = new ArrayList(invitations.Count);
			IEnumerator ienumerator = invitations.GetEnumerator();

			while (ienumerator.MoveNext()) {
				if(!gameList.ContainsKey(Convert.ToInt32(  ((Invitation)ienumerator.Current).gameId ))){
					filteredInvitationList.Add(ienumerator.Current);
				}
			}
			
			return filteredInvitationList;
		}
		return null;
	}
	
	public Invitation GetInvitationForGameId(string gameID)
	{
		ArrayList invitations = GetAllInvitations();

		foreach(Invitation invite in invitations)
		{
			if(string.Compare(invite.gameId, gameID)== 0 ) 
			{
				return invite;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Removes at most one entry: with several invitations for the same game id, the last one in
	/// the list is removed.
	/// </summary>
	public void RemoveInvitationForGameId(string gameID)
	{
		Invitation deleteMe = null;
		ArrayList invitations = GetAllInvitations();

		foreach(Invitation invite in invitations)
		{
			if(string.Compare(invite.gameId, gameID)== 0 ) 
			{
				deleteMe = invite;
			}
		}
		if(deleteMe != null){
			GetAllInvitations().Remove(deleteMe);
		}
	}
}
