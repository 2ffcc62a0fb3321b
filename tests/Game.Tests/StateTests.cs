using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Writes replies of the game server as the state decoders read them.
/// </summary>
static class Replies
{
	public delegate void Content (BinaryMelmeraWriter w);

	public static byte[] Rpc (MelmeraMagicBytes type, Content value)
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		w.WriteString ("ultshared.rpc.UltRpcResponse");
		w.WriteInt (0);
		w.WriteByte ((byte)type);
		value (w);
		return w.GetBuffer ();
	}

}

public class ResponseDecoderTests
{
	[Fact]
	public void RpcRepliesGiveIntegerMessageOrErrorWithoutItsPrefix ()
	{
		ResponseDecoder decoder = new ResponseDecoder ();
		GameServerResponse integer = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_INT, w => w.WriteInt (42)));
		Assert.Equal (ResponseType.INTEGER, integer.responseType);
		Assert.Equal (42, integer.payload);
		Assert.True (integer.IsOk ());

		GameServerResponse message = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_STRING, w => w.WriteString ("ok")));
		Assert.Equal (ResponseType.MESSAGE, message.responseType);
		Assert.Equal ("ok", message.payload);

		GameServerResponse error = decoder.decodeResponse (Replies.Rpc (MelmeraMagicBytes.EXT_STRING_ERROR, w => w.WriteString ("ultshared.UltException: Not enough golddollars")));
		Assert.Equal (ResponseType.ERROR, error.responseType);
		Assert.Equal ("Not enough golddollars", error.payload);
		Assert.False (error.IsOk ());
	}

	[Fact]
	public void SwitchServerExceptionNamesTheNewHost ()
	{
		BinaryMelmeraWriter w = new BinaryMelmeraWriter ();
		w.WriteString ("ultshared.rpc.UltSwitchServerException");
		w.WriteInt (0);
		w.WriteString ("127.0.0.1");
		GameServerResponse response = new ResponseDecoder ().decodeResponse (w.GetBuffer ());
		Assert.Equal (ResponseType.SWITCH_SERVER, response.responseType);
		Assert.Equal ("127.0.0.1", response.payload);
		Assert.False (response.IsOk ());
	}

	[Fact]
	public void EmptyPacketIsInvalid ()
	{
		GameServerResponse response = new ResponseDecoder ().decodeResponse (new byte[0]);
		Assert.False (response.Valid);
		Assert.False (response.IsOk ());
	}
}

public class ArmyMovementTests
{
	[Fact]
	public void PositionRunsFromTheMoveStartToTheTargetUntilArrival ()
	{
		Army army = new Army ();
		army._position = new Vector2 (100, 50);
		army._targetArrivalTime = 70000;
		Assert.Equal (new Vector2 (100, 50), army.CalcPositionAt (30, 0));
		MoveCommand move = new MoveCommand ();
		move._targetPos = new PointI (400, 350);
		move._startTime = 10000;
		army._commands.Add (move);

		Assert.Equal (new Vector2 (100, 50), army.CalcPositionAt (5, 0));
		Assert.Equal (new Vector2 (200, 150), army.CalcPositionAt (30, 0));
		// The client's clock runs lag seconds ahead of the server's.
		Assert.Equal (new Vector2 (200, 150), army.CalcPositionAt (35, 5));
		Assert.Equal (new Vector2 (400, 350), army.CalcPositionAt (90, 0));
	}
}
