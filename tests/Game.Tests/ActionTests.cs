using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class ActionTests
{
	class UnregisteredAction : Action
	{
	}

	static BinaryMelmeraReader Reader (byte[] bytes)
	{
		return new BinaryMelmeraReader (new MemoryStream (bytes));
	}

	// Reads the header up to the body length and checks that the length covers the rest.
	static BinaryMelmeraReader ReadHeader (byte[] frame, ActionType messageType, string actionName)
	{
		BinaryMelmeraReader reader = Reader (frame);
		Assert.Equal ("ultshared.rpc.UltRpc", reader.ConsumeString ());
		Assert.Equal (170, reader.ConsumeInt ());
		Assert.Equal ((byte)messageType, reader.ConsumeByte ());
		Assert.Equal (1, reader.ConsumeByte ());
		Assert.Equal (115, reader.ConsumeByte ());
		Assert.Equal (actionName, reader.ConsumeString ());
		int bodyLength = reader.ConsumeInt ();
		Assert.Equal (reader.RemainingLength (), bodyLength);
		return reader;
	}

	[Fact]
	public void EncodeActionFramesHeaderAuthAndContent ()
	{
		UserCredentials user = new UserCredentials ("player");
		user.siteUserId = "42";
		user.authTstamp = "1700000000";
		ArrayList provinceIds = new ArrayList { 3 };
		Action action = ProvinceAction.ProvinceActionWithProvinces (provinceIds, Province_production_t.PROVINCE_PRODUCTION_TANK, 2);
		byte[] frame = new ActionEncoding ().EncodeAction (action, user, 7, 9, (int)ProtocolVersion.V5, 0);

		BinaryMelmeraReader reader = ReadHeader (frame, ActionType.ACTION, "ProvinceAction");
		reader.ConsumeNull ();
		Assert.Equal (7, reader.ConsumeInt ());
		Assert.Equal (9, reader.ConsumeInt ());
		Assert.Equal (1700000000L, reader.ConsumeLong ());
		byte[] sha1 = SHA1.HashData (Encoding.UTF8.GetBytes ("42.142.7.sup.1700000000YOUR_AUTH_KEY"));
		Assert.Equal (Convert.ToHexString (sha1).ToLowerInvariant (), reader.ConsumeString ());
		Assert.Equal (0, reader.ConsumeInt ());
		Assert.Equal (42, reader.ConsumeInt ());
		Assert.Equal (0, reader.ConsumeInt ());
		// content: count, province ids, production, repetitions
		Assert.Equal (1, reader.ConsumeInt ());
		Assert.Equal (3, reader.ConsumeInt ());
		Assert.Equal (1, reader.ConsumeInt ());
		Assert.Equal (2, reader.ConsumeInt ());
		Assert.False (reader.HasMoreData ());
	}

	[Fact]
	public void EncodeActionWithoutCredentialsSendsEmptyAuth ()
	{
		UpdateGameStateAction action = new UpdateGameStateAction (GameStateType.STATE_TYPE_ARMY, 77L);
		byte[] frame = new ActionEncoding ().EncodeAction (action, null, 7, 9, (int)ProtocolVersion.V5, 0);

		BinaryMelmeraReader reader = ReadHeader (frame, ActionType.UPDATE, "UpdateGameStateAction");
		reader.ConsumeNull ();
		Assert.Equal (7, reader.ConsumeInt ());
		Assert.Equal (9, reader.ConsumeInt ());
		Assert.Equal (0L, reader.ConsumeLong ());
		Assert.Null (reader.ConsumeString ());
		Assert.Equal (new[] { 0, 0, 0 }, new[] { reader.ConsumeInt (), reader.ConsumeInt (), reader.ConsumeInt () });
		// content: count, then state type and hash
		Assert.Equal (1, reader.ConsumeInt ());
		Assert.Equal ((int)GameStateType.STATE_TYPE_ARMY, reader.ConsumeInt ());
		Assert.Equal (77L, reader.ConsumeLong ());
		Assert.False (reader.HasMoreData ());
	}

	[Fact]
	public void UnregisteredActionTypeThrows ()
	{
		Assert.Throws<KeyNotFoundException> (() => new ActionEncoding ().EncodeAction (new UnregisteredAction (), null, 1, 1, (int)ProtocolVersion.V5, 0));
	}
}
