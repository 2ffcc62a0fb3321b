// Stand-in for the game server: reads the client's framed actions over TCP on 127.0.0.1 and answers with states, an ok integer or an error, applied to its worlds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class GameServer
{
	public const byte PROTOCOL_MAJOR = 5;
	public const byte PROTOCOL_MINOR = 0;

	StandInServer server;
	TcpListener listener;

	public GameServer(StandInServer server)
	{
		this.server = server;
		listener = new TcpListener(IPAddress.Parse(StandInServer.HOST), server.gamePort);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	void Serve()
	{
		while (true) {
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => Talk(client)) { IsBackground = true }.Start();
		}
	}

	static byte[] ReadExactly(Stream stream, int count)
	{
		byte[] bytes = new byte[count];
		int read = 0;
		while (read < count) {
			int n = stream.Read(bytes, read, count - read);
			if (n <= 0) {
				throw new EndOfStreamException();
			}
			read += n;
		}
		return bytes;
	}

	/// <summary>
	/// One frame in, one frame out: a 4-byte length, two protocol bytes, then the action or the reply.
	/// </summary>
	void Talk(TcpClient client)
	{
		using (client) {
			NetworkStream stream = client.GetStream();
			try {
				while (true) {
					int length = new BinaryMelmeraReader(new MemoryStream(ReadExactly(stream, 4))).ConsumeInt();
					byte[] frame = ReadExactly(stream, length);
					byte[] reply;
					try {
						BinaryMelmeraReader reader = new BinaryMelmeraReader(new MemoryStream(frame, 2, frame.Length - 2));
						lock (server.gate) {
							reply = Answer(reader);
						}
					}
					catch (Exception e) {
						reply = Error(e.Message);
					}
					BinaryMelmeraWriter writer = new BinaryMelmeraWriter();
					writer.WriteInt(reply.Length + 2);
					writer.WriteByte(PROTOCOL_MAJOR);
					writer.WriteByte(PROTOCOL_MINOR);
					writer.WriteBytes(reply);
					byte[] bytes = writer.GetBuffer();
					stream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (IOException) {
			}
			catch (DecodingException) {
			}
		}
	}

	static BinaryMelmeraWriter Response(MelmeraMagicBytes type)
	{
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter();
		writer.WriteString("ultshared.rpc.UltRpcResponse");
		writer.WriteInt(0);
		writer.WriteByte((byte)type);
		return writer;
	}

	public static byte[] Ok(int value)
	{
		BinaryMelmeraWriter writer = Response(MelmeraMagicBytes.EXT_INT);
		writer.WriteInt(value);
		return writer.GetBuffer();
	}

	public static byte[] Message(string message)
	{
		BinaryMelmeraWriter writer = Response(MelmeraMagicBytes.EXT_STRING);
		writer.WriteString(message);
		return writer.GetBuffer();
	}

	/// <summary>The client cuts the "ult...: " prefix and shows the rest.</summary>
	public static byte[] Error(string message)
	{
		BinaryMelmeraWriter writer = Response(MelmeraMagicBytes.EXT_STRING_ERROR);
		writer.WriteString("ultshared.UltException: " + message);
		return writer.GetBuffer();
	}

	/// <summary>
	/// Reads ActionEncoding's header (rpc name, 170, message type, 1, 115, action name, body length) and
	/// auth block (null, game id, player id, auth timestamp, auth, 0, site user id, 0), then the action.
	/// </summary>
	byte[] Answer(BinaryMelmeraReader reader)
	{
		reader.ConsumeString();
		reader.ConsumeInt();
		reader.ConsumeByte();
		reader.ConsumeByte();
		reader.ConsumeByte();
		string actionName = reader.ConsumeString();
		reader.ConsumeInt();
		reader.ConsumeNull();
		int gameId = reader.ConsumeInt();
		int nationId = reader.ConsumeInt();
		reader.ConsumeLong();
		reader.ConsumeString();
		reader.ConsumeInt();
		int userId = reader.ConsumeInt();
		reader.ConsumeInt();

		World world;
		StandInUser user;
		if (!server.games.TryGetValue(gameId, out world)) {
			return Error("no such game");
		}
		if (!server.users.TryGetValue(userId, out user) || world.NationOfUser(userId) == null || world.NationOfUser(userId).id != nationId) {
			return Error("you do not play this nation in this game");
		}
		if (world.switchServerTo != null) {
			BinaryMelmeraWriter writer = new BinaryMelmeraWriter();
			writer.WriteString("ultshared.rpc.UltSwitchServerException");
			writer.WriteInt(0);
			writer.WriteString(world.switchServerTo);
			world.switchServerTo = null;
			return writer.GetBuffer();
		}
		long now = World.Now();
		world.Advance(now);
		WorldNation nation = world.Nation(nationId);
		try {
			switch (actionName) {
			case "LoginAction":
				nation.lastLogin = now;
				return Ok(nationId);
			case "ActivateGameAction":
			case "DummyAction":
				return Ok(0);
			case "LeaveGameAction":
				server.Leave(user, world);
				return Ok(0);
			case "UpdateGameStateAction": {
				List<KeyValuePair<GameStateType, long>> requested = new List<KeyValuePair<GameStateType, long>>();
				for (int count = reader.ConsumeInt(); count > 0; count--) {
					GameStateType type = (GameStateType)reader.ConsumeInt();
					requested.Add(new KeyValuePair<GameStateType, long>(type, reader.ConsumeLong()));
				}
				return GameStates.Reply(server, world, user, nationId, requested, now);
			}
			case "ArmyAction": {
				int armyId = reader.ConsumeInt();
				int targetId = reader.ConsumeInt();
				int infantry = reader.ConsumeInt();
				int tanks = reader.ConsumeInt();
				user.golddollars -= world.Move(nationId, armyId, targetId, infantry, tanks, reader.ConsumeBool(), user.golddollars, now);
				return Ok(0);
			}
			case "ProvinceAction": {
				List<int> ids = new List<int>();
				for (int count = reader.ConsumeInt(); count > 0; count--) {
					ids.Add(reader.ConsumeInt());
				}
				int production = reader.ConsumeInt();
				user.golddollars -= world.Produce(nationId, ids, production, reader.ConsumeInt(), user.golddollars, now);
				return Ok(0);
			}
			case "PremiumAction": {
				int offerId = reader.ConsumeInt();
				reader.ConsumeInt();
				user.golddollars -= world.Speedup(nationId, offerId, reader.ConsumeInt(), user.golddollars, now);
				return Ok(0);
			}
			case "MessageAction": {
				int receiverId = reader.ConsumeInt();
				string title = reader.ConsumeString();
				world.Send(nationId, receiverId, title, reader.ConsumeString(), now);
				return Ok(0);
			}
			case "ReadMessageAction": {
				// The sender opening its copy in the outbox leaves the receiver's new message unread.
				WorldMessage message = world.OwnMessage(nationId, reader.ConsumeLong());
				message.read |= message.receiver == nationId;
				return Ok(0);
			}
			case "DeleteMessageAction":
				world.OwnMessage(nationId, reader.ConsumeLong()).deletedBy.Add(nationId);
				return Ok(0);
			}
		}
		catch (InvalidOperationException e) {
			return Error(e.Message);
		}
		return Error("unknown action " + actionName);
	}
}
