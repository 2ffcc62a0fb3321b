/*
 * A list row for one game. Setters fill its labels, its highlight and its private-game parts. Four
 * per-instance messages, suffixed with the cell's own id, are rebroadcast as game-wide messages
 * carrying the game id as an int. Awake sets the cell id, and Unity runs Awake before OnEnable, so
 * the listeners subscribe under the suffixed names. The game id is parsed on each rebroadcast, so
 * SetGameID must have been given a numeric string before any of those messages arrive.
 */
using UnityEngine;

public class GameListCell : MonoBehaviour
{
	#region vars
	public int 										cellID;
	public bool										isPrivateGame;
	public GameObject 								cell;
	
	private UISprite 								playerImageView;
    private UISprite                                ownBackground;
	private string									titel = string.Empty;
	private string									info = string.Empty;
	private string									id = string.Empty;
	private string									password = string.Empty;
	#endregion

	#region callbacks
	void OnEnable()
	{
		// Suffixing each name with cellID lets a sender reach this one cell rather than every row
		// that listens.
		Messenger.AddListener("OnGameStart"+cellID.ToString(), new Callback(OnGameStart));
		Messenger.AddListener("OnLeaveGame"+cellID.ToString(), new Callback(OnLeaveGame));
		Messenger.AddListener("OnFacebookRequestStart"+cellID.ToString(), new Callback(OnFacebookRequestStart));
		Messenger.AddListener("SendInvitationViaMail"+cellID.ToString(), new Callback(SendInvitationViaMail));
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("OnGameStart"+cellID.ToString(), new Callback(OnGameStart));
		Messenger.RemoveListener("OnLeaveGame"+cellID.ToString(), new Callback(OnLeaveGame));
		Messenger.RemoveListener("OnFacebookRequestStart"+cellID.ToString(), new Callback(OnFacebookRequestStart));
		Messenger.RemoveListener("SendInvitationViaMail"+cellID.ToString(), new Callback(SendInvitationViaMail));
	}
	#endregion
	
	#region board functions
	void Awake () {
		// GetInstanceID differs for each live object, so it serves as this cell's message suffix.
		cellID = this.GetInstanceID();
		this.gameObject.layer = 8;
		playerImageView = transform.FindChild("IconContainer/ColorIcon").GetComponent<UISprite>();
        ownBackground = transform.FindChild("OwnCell").GetComponent<UISprite>();
        // Starts red until GameListManager sets the player's color, or white when no meta info is
        // stored for the game.
        SetPlayerColor(new Color(1,0,0));
	}
	#endregion
	
	#region game functions
	void SendInvitationViaMail()
	{
		Messenger<int>.Broadcast("SendInvitationViaMail",System.Convert.ToInt32(id));
	}
	
	void OnLeaveGame()
	{
		Messenger<int>.Broadcast("OnLeaveGame", System.Convert.ToInt32(id));
	}
	
	void OnGameStart()
	{
		Messenger<int>.Broadcast("OnGameStart", System.Convert.ToInt32(id));
	}
	
	void OnFacebookRequestStart()
	{
		// The outgoing name is OnFacebookRequest, not the OnFacebookRequestStart name this cell
		// listens for.
		Messenger<int>.Broadcast("OnFacebookRequest", System.Convert.ToInt32(id));
	}
	#endregion
	
	#region accessor functions
	public void SetPlayerColor(Color color)
    {
        playerImageView.color = color;
    }

    public void SetTitel(string titel)
    {
        this.titel = titel;
        UILabel label = transform.FindChild("GameName").GetComponent<UILabel>();
        label.text = titel;
    }

    public void SetInfo(string info)
    {
        this.info = info;
        UILabel label = transform.FindChild("GameInfo").GetComponent<UILabel>();
        label.text = info;
    }

    public void SetGameID(string id)
    {
        this.id = id;
        UILabel label = transform.FindChild("GameNum").GetComponent<UILabel>();
        label.text = id;
    }

    public void SetPrivateGame(string pass)
    {
        this.password = pass;
        this.isPrivateGame = true;
        // Turns on the mail button, including its collider so it takes clicks, and shows the
        // password label with the given text.
        UIWidget widget = transform.FindChild("GameListMailContainer/GameListMail").GetComponent<UIWidget>();
        widget.enabled = true;
        widget.GetComponent<BoxCollider>().enabled = true;
        UILabel label = transform.FindChild("GamePassword").GetComponent<UILabel>();
        label.enabled = true;
        label.text = pass;
    }

    public void SetCountNumber(int number)
    {
		// Clamps to 2..999999 and names the object with six zero-padded digits. For example, 0
		// becomes "000002" and 42 becomes "000042", so row names fall after the header name
		// "000001" and at most reach the footer name "999999" that GameListManager uses.
		if (number < 2)
		{
			number = 2;
		}
		else if(number > 999999)
		{
			number = 999999;
		}
        this.gameObject.name =string.Format("{0:000000}",number);
    }

    public void SetColorForTitel(Color col)
    {
        UILabel label = transform.FindChild("GameName").GetComponent<UILabel>();
        label.color = col;
    }

    public void SetColorForInfo(Color col)
    {
        UILabel label = transform.FindChild("GameInfo").GetComponent<UILabel>();
        label.color = col;
    }

    public void SetOwnBackground(bool isOwn)
    {
        if (isOwn)
        {
            this.ownBackground.enabled = true;
        }
        else
        {
            this.ownBackground.enabled = false;
        }
    }
	#endregion
}
