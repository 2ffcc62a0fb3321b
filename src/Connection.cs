using UnityEngine;

public class Connection
{
	public WWW www;
	public WebServerDelegate wdelegate;
	public int connectionType;
	public UserCredentials userCredentials;
	/// <summary>
	/// Stays empty unless the three-argument constructor supplies a transaction id.
	/// </summary>
	public string transactionId = string.Empty;
	
	public Connection (int _connectionType, WWW _www)
	{
		connectionType = _connectionType;
		www = _www;
	}
	public Connection (int _connectionType, WWW _www, string transactionId )
	{
		connectionType = _connectionType;
		www = _www;
		this.transactionId = transactionId;
	}
}
