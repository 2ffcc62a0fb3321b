/*
 * Tests three components attached to GameObjects. Localization is checked for lookups, fallback
 * and formatting. PreventScrollFromTouch is checked for how it holds back UIInput selection after
 * drags. InvitationManager is checked for reading invitations that arrive with a broadcast of
 * inventory items. Each test calls Engine.Reset in finally, so the engine is reset even when an
 * assert fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class PluginTests
{
	[Fact]
	public void LocalizationLoadsALanguageFallsBackToEnglishAndFormats()
	{
		GameObject go = new GameObject("Localization");
		try {
			Localization localization = go.AddComponent<Localization>();
			// Before any language is set, Get still puts the argument in place of %d.
			Assert.Equal("Game #%d", localization.Get("Game #%d", 7));

			localization.SetLanguages("xx");
			Assert.Equal("xx", localization.CurrentLanguageCodeIdentifier);
			// Keys are trimmed before lookup, so the padded key finds the xx entry.
			Assert.Equal("Partie #7", localization.Get(" Game #%d ", 7));
			// %1$d and %2$@ pick their arguments by position, and the escaped \n comes out as
			// Environment.NewLine.
			Assert.Equal("Possede 3 provinces." + Environment.NewLine + "Rome", localization.Get("Owns %1$d provinces.\\n%2$@", 3, "Rome"));
			// A key with no translation comes back as the key itself, trimmed.
			Assert.Equal("No equals sign here", localization.Get("No equals sign here"));
			Assert.Equal("Missing key", localization.Get(" Missing key"));

			// An unknown code falls back to English, both in the reported code and in the text
			// returned.
			localization.SetLanguages("zz");
			Assert.Equal("en", localization.CurrentLanguageCodeIdentifier);
			Assert.Equal("Game #7", localization.Get("Game #%d", 7));
		} finally {
			Engine.Reset();
		}
	}

	[Fact]
	public void ADraggedInputStaysUnselectedUntilTwoSecondsAfterTheLastDrag()
	{
		GameObject go = new GameObject("Input");
		try {
			UIInput input = go.AddComponent<UIInput>();
			go.AddComponent<PreventScrollFromTouch>();
			// Timeline: the first drag ends at t=0, and a second drag starts at 1.5. At 2.5 that
			// drag is still running, so selection set to true is undone within 0.1 s. After it
			// ends and 2.1 s pass, the selection stays.
			go.SendMessage("OnDragStart");
			go.SendMessage("OnDragEnd");
			Engine.Step(1.5f);
			go.SendMessage("OnDragStart");
			Engine.Step(1f);
			input.isSelected = true;
			Engine.Step(0.1f);
			Assert.False(input.isSelected);

			go.SendMessage("OnDragEnd");
			Engine.Step(2.1f);
			input.isSelected = true;
			Engine.Step(0.1f);
			Assert.True(input.isSelected);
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
			Assert.Null(manager.GetInvitationForGameId("12"));
			string invitations = "[{\"gameID\":\"11\",\"invitingUserID\":7,\"invitingUser\":\"ann\",\"password\":\"pw\",\"tstamp\":100},"
				+ "{\"gameID\":\"12\",\"invitingUserID\":8,\"invitingUser\":\"bob\",\"password\":\"\",\"tstamp\":300},"
				+ "{\"gameID\":\"13\",\"invitingUserID\":9,\"invitingUser\":\"cid\",\"password\":\"\",\"tstamp\":200}]";
			// The invitation list travels as a JSON string in the item field of item 276;
			// JsonSerializer.Serialize quotes and escapes it. Item 5 adds no invitations.
			JSONArray items = JSON.Parse("[{\"itemID\":\"5\",\"item\":\"40\"},{\"itemID\":276,\"item\":" + JsonSerializer.Serialize(invitations) + "}]").AsArray;

			Messenger<JSONArray>.Broadcast("OnInventoryItemsChanged", items);

			// Invitations are sorted by tstamp, newest first: 300, 200, 100.
			Assert.Equal(new[] { "12", "13", "11" }, manager.GetAllInvitations().Cast<Invitation>().Select(i => i.gameId));
			Invitation newest = manager.GetInvitationForGameId("12");
			Assert.Equal(("bob", 8, ""), (newest.senderName, newest.senderSiteUserId, newest.password));
			Dictionary<int, GameMetaInfo> games = new Dictionary<int, GameMetaInfo> { { 13, new GameMetaInfo() } };
			// Game 13 is a key of the dictionary passed in, so its invitation is dropped from the
			// filtered list.
			Assert.Equal(new[] { "12", "11" }, manager.GetFilteredAndSortedInvitations(games).Cast<Invitation>().Select(i => i.gameId));
		} finally {
			Engine.Reset();
		}
	}
}
