// Stand-in for the SponsorPay offer-wall SDK: no network, no offer wall; Start does nothing.
using UnityEngine;

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	public static SponsorPayPlugin PluginInstance = new SponsorPayPlugin();
}

public class SponsorPayPlugin
{
	public void Start(string appId, string userId, string securityToken)
	{
	}
}
