// Stand-in for UnityEngine.WWW: a real HTTP GET through HttpClient that the frames poll (isDone) without blocking.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly string requestUrl;
		volatile bool done;
		string failure;
		byte[] data;

		/// <summary>Starts the request; it fails at once while the host has set the network unreachable.</summary>
		public WWW(string url)
		{
			requestUrl = url;
			if (Engine.Reachability == NetworkReachability.NotReachable)
			{
				failure = "Could not resolve host: no network";
				done = true;
				return;
			}
			Task.Run(Fetch);
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(requestUrl))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { failure = e.Message; }
			finally { done = true; }
		}

		public bool isDone { get { return done; } }
		/// <summary>null when the request succeeded.</summary>
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public void Dispose() { }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
