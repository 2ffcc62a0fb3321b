using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using System.IO;

public class SocketConnection
{
	protected ISocketConnectionDelegate connectionDelegate;
	// is the host there?
	protected bool hostReachable;
	// number of still missing bytes
	protected int numMissingBytes;
	// did the host close the channel?
	protected bool closedByHost;
	// the server we are talking to
	protected string hostname;
	protected int port;
	protected bool isConnecting;
	/// <summary>
	/// Retries left for ConnectAsyncWithHost. It is decremented on each caught failure and not
	/// restored on success.
	/// </summary>
	public int numberOfTrialsToConnect = 3;
	// the channel
	protected Socket socket;
	// the length of the incomming message (4 bytes).
	protected byte[] incommingLengthData;
	// the incomming message.
	protected byte[] incommingData;
	// ManualResetEvent instances signal completion.
	private ManualResetEvent connectDone;
	private ManualResetEvent sendDone;
	protected ActionEncoding encoder;
	// the amount of responses received that are errornous
	protected int numDetectedErrors;
	public bool ongoinRequest;
	public Action<byte[]> presentCallback;

	public SocketConnection (ISocketConnectionDelegate _connectionDelegate)
	{
		connectionDelegate = _connectionDelegate;
		socket = null;
		incommingData = null;
		numMissingBytes = 0;
		hostReachable = true;
		closedByHost = false;		
		// Stays -1 until the first reply sets it through SetProtocol. SendBytes casts it to byte,
		// so -1 goes out as 255.
		ProtocolMajorVersion = -1;
		ProtocolMinorVersion = 0;
		encoder = new ActionEncoding();
		numDetectedErrors = 0;
		ongoinRequest = false;
		connectDone = new ManualResetEvent(false);
		sendDone = new ManualResetEvent(false);
	}

	public int ProtocolMajorVersion { get ; protected set; }
	
	public int ProtocolMinorVersion { get ; protected set; }
	
	/*
	 * establish a connection with the host.
	 */
    public bool ConnectWithHost(string hostname, int port)
    {
		// Prevents a second connect while one is running, and leaves the current socket untouched.
		if(isConnecting){
			return false;
		}
		isConnecting = true;
		Socket tmpClientSocket = null;
		try
		{
			if(socket != null){
				socket.Close();
			}
			socket = null;
			this.hostname = hostname;
			this.port = port;
			
			// attempt connection
            IPHostEntry ipHostInfo = Dns.GetHostEntry(hostname);
			
            IPAddress[] ipv4 = ipHostInfo.AddressList;
            
			// Only the first resolved address is tried, and its AddressFamily picks IPv4 or IPv6.
			// An empty list throws and is reported as ConnectionError.
			IPEndPoint ipEnd = new IPEndPoint(ipv4[0], port);
			
			tmpClientSocket = new Socket(ipEnd.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			
			tmpClientSocket.Connect(ipEnd);
			
			if(tmpClientSocket.Connected)
			{
				socket = tmpClientSocket;
				this.hostname = hostname;
				this.port = port;
				numMissingBytes = 0;
				closedByHost = false;
				
				if(connectionDelegate != null){
					connectionDelegate.ConnectedToServer(this);
				}
			}else{
				if(connectionDelegate!=null){
					connectionDelegate.ConnectionError(this);
				}
			}
			
		}catch(Exception e){
			// Closes the temporary socket only if it was not adopted as the connection.
			if(tmpClientSocket != null && socket == null){
				tmpClientSocket.Close();
			}
			if(connectionDelegate!=null){
				connectionDelegate.ConnectionError(this);
			}
		}finally{
			isConnecting = false;
		}
		// Reflects the socket state after the delegate callbacks have run.
		return (socket != null && socket.Connected);
    }
	
	public void ConnectAsyncWithHost(string hostname, int port)
    {
		if(isConnecting){
			return;
		}
		isConnecting = true;
		try
		{
			if(socket != null){
				socket.Close();
			}
			socket = null;
			this.hostname = hostname;
			this.port = port;
			
			// attempt connection
            IPHostEntry ipHostInfo = Dns.GetHostEntry(this.hostname);
            IPAddress[] ipv4 = ipHostInfo.AddressList;
			IPEndPoint ipEnd = new IPEndPoint(ipv4[0], port);
			Socket tmpClientSocket = new Socket(ipEnd.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			// Reset before BeginConnect, so WaitOne blocks until this attempt's callback sets it.
			connectDone.Reset();
			tmpClientSocket.BeginConnect(ipEnd, new AsyncCallback(ConnectAsyncCallback), tmpClientSocket);
			connectDone.WaitOne();
		}catch(Exception e){
			// Only failures thrown here retry. isConnecting is cleared first so the recursive call
			// is not rejected. Failures reported in the callback are not retried.
			if(numberOfTrialsToConnect > 0){
				numberOfTrialsToConnect -- ;
				isConnecting = false;
				ConnectAsyncWithHost(hostname, port);
			}else if(connectionDelegate!=null){
				connectionDelegate.ConnectionError(this);
			}
		}finally{
			isConnecting = false;
		}
    }
	
    private void ConnectAsyncCallback(IAsyncResult ar) {
        try {
            // retrieve the socket from the state object
			Socket socket = (Socket) ar.AsyncState;
            // complete the connection
            socket.EndConnect(ar);
			// Releases the waiting caller before this.socket is assigned below.
			connectDone.Set();
			this.isConnecting = false;
			this.socket = socket;
			numMissingBytes = 0;
			closedByHost = false;
				
			if(connectionDelegate != null){
				connectionDelegate.ConnectedToServer(this);
			}
        } catch (Exception e) {
			((Socket) ar.AsyncState).Close();
			connectDone.Set();
            if(connectionDelegate!=null){
				connectionDelegate.ConnectionError(this);
			}
        }
    }

	/*
	 * Is the connection still up and running?
	 */
	 public bool IsConnected()
	 {
		// Reports false for the whole connect, even if a socket already exists.
		if(closedByHost || isConnecting){
			return false;
		}else if(socket!=null) {
			return socket.Connected;
		}
		return false;
	 }
	 
	public void CloseConnection()
	{
		// The socket is closed but not nulled, so IsConnected then falls back to socket.Connected.
		if(socket!=null){
			socket.Close();
		}
	}

	/*
	 * sendUserAction will send an action to the server synchronously and start receiving the response.
	 */
	public void SendUserAction(Action action, UserCredentials credentials,
	                           int gameId, int playerId, Action<byte[]> callback)
	{
		// When not connected the action is dropped and the callback is not stored.
		if(!IsConnected()){
			return;
		}
		ongoinRequest = true;
		presentCallback = callback;
		// The action is encoded with V5 and the current minor version, while the frame header
		// carries ProtocolMajorVersion separately.
		byte[] bytes = encoder.EncodeAction(action, credentials, gameId, playerId, (int) ProtocolVersion.V5, this.ProtocolMinorVersion);
		SendBytes(bytes);
		StartReceivingBytes ();
	}
	
	/*
	 * sendUserActionAsync will send an action to the server and return immediately.
	 * The response is handed to the connection delegate once it has been received.
	 */
	public void SendAsyncUserAction(Action action, UserCredentials credentials,
	                           		int gameId, int playerId, Action<byte[]> callback)
	{
		if(!IsConnected()){
			return;
		}
		ongoinRequest = true;
		presentCallback = callback;
		byte[] bytes = encoder.EncodeAction(action, credentials, gameId, playerId,
			                                (int) ProtocolVersion.V5, this.ProtocolMinorVersion);
		SendAsync (bytes);
		StartReceivingBytes ();
	}

	/*
	 * encode bytes in the form of:
	 * 4 bytes: length of data stream
	 * 1 byte: major protocol version
	 * 1 byte: minor protocol version
	 * bytes of encoded action
	 */
    public void SendBytes(byte[] bytes)
    {
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter ();
		// The length counts the two version bytes plus the action but not itself. A 10-byte action
		// writes 12, which makes 16 bytes on the wire.
		writer.WriteInt (bytes.Length + 2);
		writer.WriteByte ((byte) ProtocolMajorVersion);
		writer.WriteByte ((byte) ProtocolMinorVersion);
        writer.WriteBytes (bytes);
		writer.Flush ();

		byte[] bytesToSend = writer.GetBuffer ();
		int bytesSent = socket.Send(bytesToSend);
		// A partial send counts as failure, and the SocketException reaches the caller.
		if(bytesSent != bytesToSend.Length)
		{
			throw new SocketException ();
		}
    }
	
	public void SendAsync(byte[] bytes)
    {
		BinaryMelmeraWriter writer = new BinaryMelmeraWriter ();
		writer.WriteInt (bytes.Length + 2);
		writer.WriteByte ((byte) ProtocolMajorVersion);
		writer.WriteByte ((byte) ProtocolMinorVersion);
        writer.WriteBytes (bytes);
		writer.Flush ();
		byte[] bytesToSend = writer.GetBuffer ();
        // Begin sending the data to the remote device.
		socket.BeginSend(bytesToSend, 0, bytesToSend.Length, 0,
        new AsyncCallback(SendAsyncCallback), socket);
    }
	
    private void SendAsyncCallback(IAsyncResult ar) {
        try {
            // Retrieve the socket from the state object.
			Socket socket = (Socket) ar.AsyncState;
            // Complete sending the data to the remote device.
			int bytesSent = socket.EndSend(ar);
            // Signal that all bytes have been sent.
			sendDone.Set();
        } catch (Exception e) {
            Console.WriteLine(e.ToString());
        }
    }

	/*
	 * try to repair the opened socket connection if an error occured in the last attempt.
	 */
	 protected bool CheckAndRepairConnection()
	 {
		// Reconnects synchronously to the last host and port.
		if(socket==null || !socket.Connected)
		{
			return ConnectWithHost(hostname, port);
		}
		return true;
	 }
	
	public void StartReceivingBytes()
	{
		// The 4-byte length prefix is read first. numMissingBytes tracks what is still outstanding
		// across partial reads.
		incommingLengthData = new byte[4];// int is 32 bit since 2^32 = 4*8 bits
		numMissingBytes = incommingLengthData.Length;
		socket.BeginReceive(incommingLengthData,0, incommingLengthData.Length, 
					0, new AsyncCallback(OnEndReadLength),this);
	}
		
	protected static void OnEndReadLength(IAsyncResult ar)
	{
		SocketConnection conn = (SocketConnection) ar.AsyncState;
		// EndReceive throws once the socket is closed, and that silently ends the receive chain.
		int bytesReceived; try { bytesReceived = conn.socket.EndReceive(ar); } catch (Exception) { return; } // a closed connection ends its receive
		conn.numMissingBytes = conn.numMissingBytes - bytesReceived;
		// Zero bytes means the peer closed. IsConnected then returns false, and no further receive
		// is started.
		if(bytesReceived == 0){
			conn.closedByHost = true;
		}else if(conn.numMissingBytes > 0){
			// the length came in pieces: receive the rest of it
			conn.socket.BeginReceive(conn.incommingLengthData, conn.incommingLengthData.Length - conn.numMissingBytes, conn.numMissingBytes,
					0, new AsyncCallback(OnEndReadLength), conn);
		}else{
			
			BinaryMelmeraReader reader = new BinaryMelmeraReader(
				new MemoryStream(conn.incommingLengthData)
				);
			int numReceivedBytes = reader.ConsumeInt();
			// A negative length stops receiving without notifying anyone.
			if(numReceivedBytes < 0){
				return;
			}
			
			// A zero length still starts a zero-byte receive, and OnEndReadData then delivers
			// nothing.
			conn.incommingData = new byte[numReceivedBytes];
			conn.numMissingBytes = numReceivedBytes;
			conn.socket.BeginReceive(conn.incommingData, 0, conn.incommingData.Length, 
					0, new AsyncCallback(OnEndReadData), conn);
		}
	}
	
	protected static void OnEndReadData(IAsyncResult ar)
	{
		SocketConnection conn = (SocketConnection) ar.AsyncState;
		int bytesReceived; try { bytesReceived = conn.socket.EndReceive(ar); } catch (Exception) { return; } // a closed connection ends its receive
		conn.numMissingBytes = conn.numMissingBytes - bytesReceived; 
		// The peer closed mid-message, so the partial message is discarded.
		if(bytesReceived == 0 && conn.numMissingBytes > 0){
			conn.closedByHost = true;
		}else if(conn.numMissingBytes <= 0){
			// The first two bytes are the major and minor versions. A message of 2 bytes or fewer
			// carries no payload and is dropped.
			if(conn.incommingData.Length > 2)
			{
				// The version is updated before delivery, so the delegate decodes with the
				// sender's protocol.
				conn.SetProtocol(conn.incommingData[0], conn.incommingData[1]);
				byte[] onlyData = conn.incommingData.Skip(2).Take(conn.incommingData.Length-2).ToArray();
				if(conn.connectionDelegate != null){
					// Runs on the thread completing the receive, not necessarily the thread that
					// sent.
					conn.connectionDelegate.ReceivedData(onlyData, conn);
				}
			}
		}
		else
		{
			conn.socket.BeginReceive(conn.incommingData, conn.incommingData.Length - conn.numMissingBytes, conn.numMissingBytes, 
					0, new AsyncCallback(OnEndReadData), conn);
		}
	}

	/*
	 * Sets the decoding protocol to the given protocol
	 */
	public void SetProtocol(int major, int minor){
		// The delegate is notified only on a change, so repeated identical versions do not call
		// SetProtocolVersion.
		if(this.ProtocolMajorVersion != major || this.ProtocolMinorVersion != minor){
			this.ProtocolMajorVersion = major;
			this.ProtocolMinorVersion = minor;
			
			if (connectionDelegate != null){
				connectionDelegate.SetProtocolVersion(major, minor);
			}
		}
	}
}
