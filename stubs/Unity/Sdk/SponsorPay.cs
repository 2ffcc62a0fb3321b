// Stand-in for the SponsorPay offer-wall SDK: no network; Start only keeps the app and the user it was started for.
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	public static SponsorPayPlugin PluginInstance = new SponsorPayPlugin();
}

public class SponsorPayPlugin
{
	public string appId;
	public string userId;
	public string securityToken;

	public void Start(string appId, string userId, string securityToken)
	{
		this.appId = appId;
		this.userId = userId;
		this.securityToken = securityToken;
	}
}
