/*
 * Builds and maintains the game list's three tables, public, private and invitations, each kept as
 * a dictionary from game id string to its row object, plus per-game connection data keyed by int
 * id. Awake loads the prefabs, FindAllGrids must then locate the tables in the scene, and
 * AddHeaders places the header and footer rows. Add, update and remove calls change rows and clear
 * isInit, which FixedUpdate reads to ask every table to reposition once. Row colors come from the
 * stored meta info and from whether the game was the last one played.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameListManager : MonoBehaviour 
{
	#region singleton
	/// <summary>
	/// Set by Awake, so the most recently awoken instance is the one other code reaches.
	/// </summary>
	public static GameListManager Instance = null;
	#endregion
	
	#region vars
    /// <summary>
    /// Keyed by the game id string; inviteGames also holds the invite header under the key "0".
    /// </summary>
    public Dictionary<string, GameObject> publicGames, privateGames, inviteGames;
	public Dictionary<int,GameMetaInfo> gameMetaInfoList;
	public bool isHeaderLoaded = false;
	/// <summary>
	/// currentInviteGameNum counts the invite header plus the invite rows; the public and private
	/// counters start at 2 and ClearCommonGrid resets them to 2.
	/// </summary>
	public int currentInviteGameNum = 0, currentPublicGameNum = 2, currentPrivateGameNum = 2;
	
	/// <summary>
	/// isInit false means the tables need a reposition; FixedUpdate sets it back to true once it
	/// has requested one.
	/// </summary>
	private bool isInit = true, isInitPrivate = true, isInitPublic = true;

    GameObject gameListCellPrefab;
    GameObject publicGameHeader, privateGameHeader;
    GameObject publicGameFooter, privateGameFooter;
    GameObject inviteGameHeader;
    GameObject commonGrid, publicGrid, privateGrid, inviteGrid;
    GameObject gridPanelParent;
    GameObject gameListInviteCellPrefab;	
	#endregion

	void Awake()
	{
		Instance = this;
		gameMetaInfoList = new Dictionary<int, GameMetaInfo>();
		publicGames = new Dictionary<string, GameObject>();
		privateGames = new Dictionary<string, GameObject>();
        inviteGames = new Dictionary<string, GameObject>();

        gameListInviteCellPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameListInviteCellContent");
        // Each missing prefab ends Awake early, leaving the ones after it unloaded and null; the
        // invite header is loaded without this check.
        if (gameListInviteCellPrefab == null)
            return;

		gameListCellPrefab = (GameObject)Resources.Load("Prefabs/Menu/GameListCellContent");
        if (gameListCellPrefab == null)
            return;

        inviteGameHeader = (GameObject)Resources.Load("Prefabs/Menu/InviteHeader");
		
		publicGameHeader = (GameObject)Resources.Load("Prefabs/Menu/Header");
        if (publicGameHeader == null)
            return;

        privateGameHeader = (GameObject)Resources.Load("Prefabs/Menu/HeaderPrivate");
		if (privateGameHeader == null)
            return;

        publicGameFooter = (GameObject)Resources.Load("Prefabs/Menu/PublicGameFooter");
        if (publicGameFooter == null)
            return;
		
        privateGameFooter = (GameObject)Resources.Load("Prefabs/Menu/PrivateGameFooter");
        if (privateGameFooter == null)
            return;
	}

    /// <summary>
    /// Needs FindAllGrids to have found the grids and Awake to have loaded the prefabs. The names
    /// "000001" and "999999" place the header and footer around the six-digit cell names that
    /// SetCountNumber produces.
    /// </summary>
    public void AddHeaders()
    {
        GameObject obj = NGUITools.AddChild(publicGrid, publicGameHeader);
        obj.name = "000001";
        obj.layer = 8;
        obj = NGUITools.AddChild(publicGrid, publicGameFooter);
        obj.name = "999999";
        obj.layer = 8;
        publicGrid.GetComponent<UITable>().repositionNow = true;
        
		obj = NGUITools.AddChild(privateGrid, privateGameHeader);
        obj.name = "000001";
        obj.layer = 8;
        obj = NGUITools.AddChild(privateGrid, privateGameFooter);
        obj.name = "999999";
        obj.layer = 8;
        privateGrid.GetComponent<UITable>().repositionNow = true;
        RepositionCommonGrid();
        gridPanelParent.GetComponent<UIScrollView>().ResetPosition();
        
		isHeaderLoaded = true;
        isInit = false;
    }
    
	/// <summary>
	/// Looks in the public table first, then the private one; an id in neither only flags a
	/// reposition. The meta entry is dropped along with the row, and the id must parse as an int.
	/// </summary>
	public void RemoveGame(string id)
    {
        if (publicGames.ContainsKey(id))
        {
            NGUITools.Destroy(publicGames[id]);
            publicGames.Remove(id);
            publicGrid.GetComponent<UITable>().repositionNow = true;
            gameMetaInfoList.Remove(System.Convert.ToInt32(id));
        }
        else if (privateGames.ContainsKey(id))
        {
            NGUITools.Destroy(privateGames[id]);
            privateGames.Remove(id);
            privateGrid.GetComponent<UITable>().repositionNow = true;
            gameMetaInfoList.Remove(System.Convert.ToInt32(id));
        }
        isInit = false;
    }
  
	public void RemoveInvitation(string id)
    {
        if (inviteGames.ContainsKey(id))
        {
            NGUITools.Destroy(inviteGames[id]);
            inviteGames.Remove(id);
            // Once only the header under "0" is left, it goes too and the counter returns to 0, so
            // the next AddInviteGame adds a fresh header.
            if (inviteGames.Count == 1 && inviteGames.ContainsKey("0"))
            {
                NGUITools.Destroy(inviteGames["0"]);
                inviteGames.Remove("0");
                currentInviteGameNum = 0;
            }
            inviteGrid.GetComponent<UITable>().repositionNow = true;
        }
        isInit = false;
    }
	
	void FixedUpdate()
    {
        // Waits until FindAllGrids has found all three section tables, so changes made earlier are
        // repositioned once the tables exist.
        if (!isInit && publicGrid != null && privateGrid != null && inviteGrid != null)
        {
            isInit = true;
            publicGrid.GetComponent<UITable>().repositionNow = true;
            privateGrid.GetComponent<UITable>().repositionNow = true;
            inviteGrid.GetComponent<UITable>().repositionNow = true;
            UITable comGrid = commonGrid.GetComponent<UITable>();
            comGrid.repositionNow = true;
        }
    }
	
	void SetColorForPlayer(GameListCell cell, string gameID)
	{
		var meta = GetMetaInfoForGame (gameID);
		if (meta != null)
		{
			Color color = DiplomacyViewController.GetPlayerColor(meta.ownColor);
			cell.SetPlayerColor(color);
		}
		else
		{
			// White when no meta info is stored for the game.
			cell.SetPlayerColor(new Color(1,1,1));
		}
	}
	
    /// <summary>
    /// gameID must be numeric and not already in publicGames, since Dictionary.Add throws on a
    /// duplicate key.
    /// </summary>
    public void AddPublicGame(string titelString, string infoString, string gameID, int number)
    {
        GameObject go = NGUITools.AddChild(publicGrid, gameListCellPrefab);
        GameListCell cell = go.AddComponent<GameListCell>();
        cell.SetTitel(titelString);
        cell.SetInfo(infoString);
        cell.SetGameID(gameID);
        cell.SetCountNumber(number);
		
		SetColorForPlayer(cell,gameID);
		
        int gameIdInt = System.Convert.ToInt32(gameID);
        // The last game played gets the own-cell background and lighter title and info colors;
        // every other row gets no own background and darker title and black info text.
        if (gameIdInt == GameListViewController.Instance.lastGamePlayed)
        {
            cell.SetOwnBackground(true);
            cell.SetColorForTitel(new Color(0.64f, 0.59f, 0.5f, 1f));
            cell.SetColorForInfo(new Color(0.89f, 0.89f, 0.85f, 1f));
        }
        else
        {
            cell.SetOwnBackground(false);
            cell.SetColorForTitel(new Color(0.41f, 0.25f, 0.21f, 1f));
            cell.SetColorForInfo(Color.black);
        }

        isInit = false;
		currentPublicGameNum++;
        publicGames.Add(gameID, go);
    }

    /// <summary>
    /// Throws KeyNotFoundException if the game has no public row; rewrites the same fields and
    /// highlight as AddPublicGame without changing the counter or flagging a reposition.
    /// </summary>
    public void UpdatePublicGame(string titelString, string infoString, string gameID, int number)
    {
        GameObject go = publicGames[gameID];
        GameListCell cell = go.GetComponent<GameListCell>();
        if (cell != null)
        {
            cell.SetTitel(titelString);
            cell.SetInfo(infoString);
            cell.SetGameID(gameID);
            cell.SetCountNumber(number);
			
			SetColorForPlayer(cell,gameID);
			
			int gameIdInt = System.Convert.ToInt32(gameID);
            if (gameIdInt == GameListViewController.Instance.lastGamePlayed)
            {
                cell.SetOwnBackground(true);
                cell.SetColorForTitel(new Color(0.64f, 0.59f, 0.5f, 1f));
                cell.SetColorForInfo(new Color(0.89f, 0.89f, 0.85f, 1f));
            }
            else
            {
                cell.SetOwnBackground(false);
                cell.SetColorForTitel(new Color(0.41f, 0.25f, 0.21f, 1f));
                cell.SetColorForInfo(Color.black);
            }
        }
    }

    /// <summary>
    /// Same steps as AddPublicGame into the private table, plus SetPrivateGame to show the password
    /// and mail button.
    /// </summary>
    public void AddPrivateGame(string titelString, string infoString, string gameID, string pass, int number)
    {
        GameObject go = NGUITools.AddChild(privateGrid, gameListCellPrefab);
        GameListCell cell = go.AddComponent<GameListCell>();
        cell.SetTitel(titelString);
        cell.SetInfo(infoString);
        cell.SetGameID(gameID);
        cell.SetCountNumber(number);
        cell.SetPrivateGame(pass);
		
		SetColorForPlayer(cell,gameID);

        int gameIdInt = System.Convert.ToInt32(gameID);
        if (gameIdInt == GameListViewController.Instance.lastGamePlayed)
        {
            cell.SetOwnBackground(true);
            cell.SetColorForTitel(new Color(0.64f, 0.59f, 0.5f, 1f));
            cell.SetColorForInfo(new Color(0.89f, 0.89f, 0.85f, 1f));
        }
        else
        {
            cell.SetOwnBackground(false);
            cell.SetColorForTitel(new Color(0.41f, 0.25f, 0.21f, 1f));
            cell.SetColorForInfo(Color.black);
        }
        
		isInit = false;
		currentPrivateGameNum++;
        privateGames.Add(gameID, go);
    }

    /// <summary>
    /// Same rules as UpdatePublicGame for the private table; the password shown is left as it was.
    /// </summary>
    public void UpdatePrivateGame(string titelString, string infoString, string gameID, int number)
    {
        GameObject go = privateGames[gameID];
        GameListCell cell = go.GetComponent<GameListCell>();
        if (cell != null)
        {
            cell.SetTitel(titelString);
            cell.SetInfo(infoString);
            cell.SetGameID(gameID);
            cell.SetCountNumber(number);
			
			SetColorForPlayer(cell,gameID);
			
            int gameIdInt = System.Convert.ToInt32(gameID);
            if (gameIdInt == GameListViewController.Instance.lastGamePlayed)
            {
                cell.SetOwnBackground(true);
                cell.SetColorForTitel(new Color(0.64f, 0.59f, 0.5f, 1f));
                cell.SetColorForInfo(new Color(0.89f, 0.89f, 0.85f, 1f));
            }
            else
            {
                cell.SetOwnBackground(false);
                cell.SetColorForTitel(new Color(0.41f, 0.25f, 0.21f, 1f));
                cell.SetColorForInfo(Color.black);
            }
        }
    }

    public void AddInviteGame(string titelString, string infoString, string gameID, int number, Action<string> okCallback, Action<string> cancelCallback)
    {
		// The first invite adds the header under key "0" and counts it: one invite takes the
		// counter from 0 to 1 for the header, then to 2 for the row.
		if (currentInviteGameNum <= 0) {
	        GameObject obj = NGUITools.AddChild(inviteGrid, inviteGameHeader);
	        obj.name = "000001";
	        obj.layer = 8;
			currentInviteGameNum++;
			inviteGames.Add("0",obj);
		}
		
		GameObject go = NGUITools.AddChild(inviteGrid, gameListInviteCellPrefab);
        GameListInviteCell cell = go.AddComponent<GameListInviteCell>();
        cell.SetTitel (titelString);
        cell.SetInfo (infoString);
        cell.SetGameID (gameID);
        cell.SetCountNumber (number);
		cell.SetCallbacks (okCallback, cancelCallback);
        
        isInit = false;
		currentInviteGameNum++;
        inviteGames.Add(gameID, go);
    }

    /// <summary>
    /// Stops at the first missing tagged object, leaving the later grids null, so FixedUpdate does
    /// not reposition until every grid exists.
    /// </summary>
    public void FindAllGrids()
    {
        commonGrid = GameObject.FindGameObjectWithTag("GameListGrid");
        if (commonGrid == null)
            return;
        publicGrid = GameObject.FindGameObjectWithTag("GameListGridPublic");
        if (publicGrid == null)
            return;
        privateGrid = GameObject.FindGameObjectWithTag("GameListGridPrivate");
        if (privateGrid == null)
            return;
        inviteGrid = GameObject.FindGameObjectWithTag("GameListGridInvite");
        gridPanelParent = commonGrid.transform.parent.gameObject;
        UIPanel panel = gridPanelParent.GetComponent<UIPanel>();
        // Clips the scroll panel to the full screen size in pixels.
        panel.baseClipRegion = new Vector4(0, 0, Screen.width, Screen.height);
    }

    /// <summary>
    /// Destroys every row in all three tables, including the invite header under "0", and resets
    /// the counters. Headers and footers added by AddHeaders are not in the dictionaries, so they
    /// stay.
    /// </summary>
    public void ClearCommonGrid()
    {
        if (publicGames.Count > 0)
        {
            foreach (KeyValuePair<string, GameObject> game in publicGames)
            {
                NGUITools.Destroy(game.Value);
            }
        }
        publicGames.Clear();
        currentPublicGameNum = 2;

        if (privateGames.Count > 0)
        {
            foreach (KeyValuePair<string, GameObject> game in privateGames)
            {
                NGUITools.Destroy(game.Value);
            }
        }
        privateGames.Clear();
        currentPrivateGameNum = 2;

        if (inviteGames.Count > 0)
        {
            foreach (KeyValuePair<string,GameObject> game in inviteGames)
            {
                NGUITools.Destroy(game.Value);
            }
        }
        inviteGames.Clear();
		currentInviteGameNum = 0;
        isInit = false;
    }

    /// <summary>
    /// Only flags a reposition; the work happens in the next FixedUpdate.
    /// </summary>
    public void RepositionCommonGrid()
    {
        isInit = false;
    }
	
	
	/// <summary>
	/// Creates the entry or overwrites host and port for the game; an existing password is kept.
	/// </summary>
	public void AddGameMetaInfo(int gameID, string host, int port)
	{
		if (gameMetaInfoList.ContainsKey(gameID))
		{
			gameMetaInfoList[gameID].gameID = gameID;
			gameMetaInfoList[gameID].host = host;
			gameMetaInfoList[gameID].port = port;
		}
		else
		{
			GameMetaInfo meta = new GameMetaInfo();
			meta.gameID = gameID;
			meta.host = host;
			meta.port = port;
			gameMetaInfoList.Add(gameID,meta);
		}
	}

    /// <summary>
    /// Only adds: if the game already has meta info, the call changes nothing, password included.
    /// </summary>
    public void AddGameMetaInfo(int gameID, string pass, string host, int port)
    {
        if (gameMetaInfoList.ContainsKey(gameID))
        {
            return;
        }
        else
        {
            GameMetaInfo meta = new GameMetaInfo();
            meta.gameID = gameID;
            meta.password = pass;
            meta.host = host;
            meta.port = port;
            gameMetaInfoList.Add(gameID, meta);
        }
    }
	
	/// <summary>
	/// Returns null when no info is stored, which SetColorForPlayer treats as white.
	/// </summary>
	public GameMetaInfo GetMetaInfoForGame(int id)
	{
		if (gameMetaInfoList.ContainsKey(id))
		{
			return gameMetaInfoList[id];
		}
		else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The string must parse as an int; Convert.ToInt32 throws on non-numeric text.
	/// </summary>
	public GameMetaInfo GetMetaInfoForGame(string id)
	{
		return GetMetaInfoForGame(System.Convert.ToInt32(id));
	}
}
