using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PluginTests
{
	static float SignedArea(Vector3 a, Vector3 b, Vector3 c)
	{
		return ((b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x)) / 2f;
	}

	[Fact]
	public void TesselationOfAConcaveBorderCoversItWithTrianglesOfItsWinding()
	{
		// a U: 6 by 4 less the 2 by 2 notch, area 20; counter-clockwise, then clockwise
		Vector3[] u = {
			new Vector3(0, 0, 0), new Vector3(6, 0, 0), new Vector3(6, 4, 0), new Vector3(4, 4, 0),
			new Vector3(4, 2, 0), new Vector3(2, 2, 0), new Vector3(2, 4, 0), new Vector3(0, 4, 0)
		};
		foreach (float winding in new[] { 1f, -1f }) {
			Tesselation tesselation = new Tesselation();
			tesselation.Tesselate(u);
			List<int> indices = tesselation.m_VertexIndexList;
			Assert.Equal(3 * (u.Length - 2), indices.Count);
			float sum = 0;
			for (int i = 0; i < indices.Count; i += 3) {
				float area = SignedArea(u[indices[i]], u[indices[i + 1]], u[indices[i + 2]]);
				Assert.True(area * winding > 0, "a triangle turned over or of no area");
				sum += area;
			}
			Assert.Equal(20f * winding, sum, 3);
			Array.Reverse(u);
		}
	}

	[Fact]
	public void LocalizationLoadsALanguageFallsBackToEnglishAndFormats()
	{
		GameObject go = new GameObject("Localization");
		try {
			Localization localization = go.AddComponent<Localization>();
			Assert.Equal("Game #%d", localization.Get("Game #%d", 7));

			localization.SetLanguages("xx");
			Assert.Equal("xx", localization.CurrentLanguageCodeIdentifier);
			Assert.Equal("Partie #7", localization.Get(" Game #%d ", 7));
			Assert.Equal("Possede 3 provinces." + Environment.NewLine + "Rome", localization.Get("Owns %1$d provinces.\\n%2$@", 3, "Rome"));
			Assert.Equal("No equals sign here", localization.Get("No equals sign here"));
			Assert.Equal("Missing key", localization.Get(" Missing key"));

			localization.SetLanguages("zz");
			Assert.Equal("en", localization.CurrentLanguageCodeIdentifier);
			Assert.Equal("Game #7", localization.Get("Game #%d", 7));
		} finally {
			Engine.Reset();
		}
	}

	[Fact]
	public void InvitationsComeFromInventoryItem276NewestFirstWithoutGamesInTheList()
	{
		GameObject go = new GameObject("InvitationManager");
		try {
			InvitationManager manager = go.AddComponent<InvitationManager>();
			string invitations = "[{\"gameID\":\"11\",\"invitingUserID\":7,\"invitingUser\":\"ann\",\"password\":\"pw\",\"tstamp\":100},"
				+ "{\"gameID\":\"12\",\"invitingUserID\":8,\"invitingUser\":\"bob\",\"password\":\"\",\"tstamp\":300},"
				+ "{\"gameID\":\"13\",\"invitingUserID\":9,\"invitingUser\":\"cid\",\"password\":\"\",\"tstamp\":200}]";
			JSONArray items = JSON.Parse("[{\"itemID\":\"5\",\"item\":\"40\"},{\"itemID\":276,\"item\":" + JsonSerializer.Serialize(invitations) + "}]").AsArray;

			Messenger<JSONArray>.Broadcast("OnInventoryItemsChanged", items);

			Assert.Equal(new[] { "12", "13", "11" }, manager.GetAllInvitations().Cast<Invitation>().Select(i => i.gameId));
			Invitation newest = manager.GetInvitationForGameId("12");
			Assert.Equal(("bob", 8, ""), (newest.senderName, newest.senderSiteUserId, newest.password));
			Dictionary<int, GameMetaInfo> games = new Dictionary<int, GameMetaInfo> { { 13, new GameMetaInfo() } };
			Assert.Equal(new[] { "12", "11" }, manager.GetFilteredAndSortedInvitations(games).Cast<Invitation>().Select(i => i.gameId));
		} finally {
			Engine.Reset();
		}
	}
}
