/*
 * A list row for a game invitation: setters fill its labels and object name, and SetCallbacks
 * gives its play and delete buttons the ok and cancel actions to run.
 */
using UnityEngine;
using System;

public class GameListInviteCell : MonoBehaviour
{
	#region vars
	public int 										cellID;
	public bool										isPrivateGame;
	public GameObject 								cell;
	
	private UISprite 								playerImageView;
	private string									titel = string.Empty;
	private string									info = string.Empty;
	private string									id = string.Empty;
	private string									password = string.Empty;
	#endregion

	void Awake () {
		cellID = this.GetInstanceID();
		this.gameObject.layer = 8;
		playerImageView = transform.FindChild("IconContainer/ColorIcon").GetComponent<UISprite>();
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

    /// <summary>
    /// Same clamp and six-digit naming as GameListCell, e.g. 1 becomes "000002", so invite row
    /// names come after the "000001" header.
    /// </summary>
    public void SetCountNumber(int number)
    {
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

    /// <summary>
    /// Each action replaces whatever callback that button component held; the string each action
    /// receives is supplied by ClickButtonInviteString.
    /// </summary>
    public void SetCallbacks(Action<string> okCallback, Action<string> cancelCallback)
    {
        transform.FindChild("GameListPlayContainer/GameListPlay").GetComponent<ClickButtonInviteString>().callback = okCallback;
        transform.FindChild("GameListDeleteContainer/GameListDeleteGame").GetComponent<ClickButtonInviteString>().callback = cancelCallback;
    }
}
