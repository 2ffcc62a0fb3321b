/*
 * Runs SocketConnection against a real TcpListener on loopback that plays the server. Recorder
 * turns each delegate callback into a string in a blocking queue, so the test thread can wait for
 * callbacks made on other threads and check their order. The first test covers request framing,
 * replies split across several writes, and the drop of the connection when the host closes. The
 * second checks that a refused connect reports an error and then returns.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class SocketConnectionTests
{
	// Records what the connection tells its delegate, from whatever thread it calls.
	class Recorder : ISocketConnectionDelegate
	{
		/// <summary>
		/// BlockingCollection lets callbacks add from any thread while Next waits on the test
		/// thread.
		/// </summary>
		public BlockingCollection<string> events = new BlockingCollection<string> ();
		/// <summary>
		/// Only the latest payload is kept. It is assigned before the data event is queued, so it
		/// is in place when Next returns that event.
		/// </summary>
		public byte[] data;

		public void ConnectedToServer (SocketConnection connection) { events.Add ("connected"); }
		public void ReceivedData (byte[] data, SocketConnection connection) { this.data = data; events.Add ("data"); }
		public void ReconnectToServer (SocketConnection connection) { events.Add ("reconnect"); }
		public void SetProtocolVersion (int major, int minor) { events.Add ("protocol " + major + "." + minor); }
		public void ConnectionClosed (SocketConnection connection) { events.Add ("closed"); }
		public void ConnectionError (SocketConnection connection) { events.Add ("error"); }

		public string Next ()
		{
			string e;
			// The five-second limit makes a missing callback fail the test instead of hanging it.
			Assert.True (events.TryTake (out e, 5000), "no event from the connection");
			return e;
		}
	}

	static byte[] ReadExactly (Stream stream, int count)
	{
		byte[] bytes = new byte[count];
		// A NetworkStream read can return fewer bytes than asked for; ReadExactly blocks until it
		// has all count bytes.
		stream.ReadExactly (bytes, 0, count);
		return bytes;
	}

	[Fact]
	public void RequestArrivesFramedAndReplyReachesDelegate ()
	{
		// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
		TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		try {
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Recorder recorder = new Recorder ();
			SocketConnection connection = new SocketConnection (recorder);
			connection.ConnectAsyncWithHost ("127.0.0.1", port);
			using TcpClient server = listener.AcceptTcpClient ();
			Assert.Equal ("connected", recorder.Next ());
			NetworkStream stream = server.GetStream ();

			Action action = DeleteMessageAction.ActionWithMessage (11);
			connection.SendAsyncUserAction (action, null, 7, 9, null);
			// A frame is a 4-byte length, then 2 protocol bytes, then the encoded action. The
			// length counts the protocol bytes too, hence expected.Length + 2.
			byte[] expected = new ActionEncoding ().EncodeAction (action, null, 7, 9, (int)ProtocolVersion.V5, 0);
			BinaryMelmeraReader lengthReader = new BinaryMelmeraReader (new MemoryStream (ReadExactly (stream, 4)));
			Assert.Equal (expected.Length + 2, lengthReader.ConsumeInt ());
			byte[] request = ReadExactly (stream, expected.Length + 2);
			// protocol bytes: the major version is unknown (-1) until the server's first reply
			Assert.Equal (new byte[] { 255, 0 }, request [..2]);
			Assert.Equal (expected, request [2..]);

			// the reply comes in two pieces: length, protocol 5.1 and a byte, then the rest
			stream.Write (new byte[] { 0, 0, 0, 5, 5, 1, 0xAA });
			// Length 5 covers protocol bytes 5,1 and the data bytes AA BB CC. The pause makes the
			// first piece arrive alone, so the connection has to hold the partial payload until
			// the last two bytes come.
			Thread.Sleep (50);
			stream.Write (new byte[] { 0xBB, 0xCC });
			// The protocol version is reported before the data it arrived with.
			Assert.Equal ("protocol 5.1", recorder.Next ());
			Assert.Equal ("data", recorder.Next ());
			Assert.Equal (new byte[] { 0xAA, 0xBB, 0xCC }, recorder.data);

			// the next reply's length comes in pieces; then the host closes the channel
			connection.SendAsyncUserAction (action, null, 7, 9, null);
			ReadExactly (stream, 4 + expected.Length + 2);
			// The length 0,0,0,3 is split after two bytes. Its 3 covers protocol 5,1 and the
			// single data byte DD.
			stream.Write (new byte[] { 0, 0 });
			Thread.Sleep (50);
			stream.Write (new byte[] { 0, 3, 5, 1, 0xDD });
			Assert.Equal ("data", recorder.Next ());
			Assert.Equal (new byte[] { 0xDD }, recorder.data);
			connection.SendAsyncUserAction (action, null, 7, 9, null);
			ReadExactly (stream, 4 + expected.Length + 2);
			// The server side closes while a request is outstanding; IsConnected must turn false
			// within five seconds.
			server.Close ();
			Assert.True (SpinWait.SpinUntil (() => !connection.IsConnected (), 5000), "still connected after the host closed");
			connection.CloseConnection ();
		}
		finally {
			listener.Stop ();
		}
	}

	[Fact]
	public void RefusedConnectionReportsErrorAndReturns ()
	{
		TcpListener listener = new TcpListener (IPAddress.Loopback, 0);
		listener.Start ();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		// Stopping the listener right after it picked the port leaves a port that refuses
		// connections.
		listener.Stop ();
		Recorder recorder = new Recorder ();
		SocketConnection connection = new SocketConnection (recorder);
		// The connect runs on a task, so the test can limit how long it blocks: it must report
		// error and then return.
		System.Threading.Tasks.Task connect = System.Threading.Tasks.Task.Run (() => connection.ConnectAsyncWithHost ("127.0.0.1", port));
		Assert.Equal ("error", recorder.Next ());
		Assert.True (connect.Wait (5000), "ConnectAsyncWithHost did not return");
		Assert.False (connection.IsConnected ());
	}
}
