using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Timers;

/// <summary>
/// Owns three sockets to the same host: a blocking pipe with one request in flight, an action
/// channel and an update channel. Socket callbacks only enqueue; Update() and two coroutines do the
/// real work on the main thread.
/// </summary>
public class CommunicationManager : MonoBehaviour, ISocketConnectionDelegate
{
	protected bool isShowLoading = false;
	protected int ProtocolMajorVersion = (int)ProtocolVersion.V5;
	protected int ProtocolMinorVersion;
	/// <summary>
	/// True from the moment a blocking request is sent until its response is processed. While true,
	/// a new blocking request is dequeued and dropped.
	/// </summary>
	protected bool blockingPipeBusy = false;
	protected ResponseDecoder responseDecoder;
	
	public SocketConnection actionConnection;
	public SocketConnection updateConnection;
	public SocketConnection directBlockingPipe;

	
	public UserCredentials credentials;
	public GameMetaInfo gameMetaInfo;
	public GameState gameState;
	
	/// <summary>
	/// Each queue holds its head entry until the response arrives, so index 0 is always the request
	/// in flight.
	/// </summary>
	protected ArrayList userActionQueue;
	protected ArrayList updateRequestQueue;
	/// <summary>
	/// Kept alongside updateRequestQueue. Both are appended together in AddUpdateRequest and have
	/// their heads removed together.
	/// </summary>
	protected ArrayList updateQueueResponseMessage;
	
	/// <summary>
	/// A System.Timers.Timer fires on a thread-pool thread, so AutoUpdate runs off the main thread
	/// and touches the queues there, under their locks.
	/// </summary>
	protected Timer autoUpdateTimer;
	protected ArrayList autoUpdateList;
	
	
	#region ISocketConnectionDelegate implementation
	
	// The async socket connection handler that are used need to happen on a Main thread otherwise 
	// asserts might happen.  The following methods are just move the processing from a diferent thread
	// to the main thread.  The associated processors for these are in the Update() method below.  
	// The queues they fill are locked; the rest of the file is not thread-safe, as it relies on
	// native Unity calls that are not thread-safe
	
	private class SocketTransportResponse
	{
        public SocketConnection connection;
		public byte[] data;
		public int major;
		public int minor;
		
		public SocketTransportResponse(SocketConnection connection, byte[] data, int major=0, int minor=0)
		{
			this.connection = connection;
			this.data = data;
			this.major = major;
			this.minor = minor;
		}
	}
	
	// async responders to socket operations
	private List<SocketTransportResponse> connectedToServerResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> reconnectToServerResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> setProtocolVersionResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> connectionClosedResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> connectionErrorResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> receivedDataResponseQueue = new List<SocketTransportResponse>();
	
	// async responders to moving
	private List<SocketTransportResponse> sentBlockingRequestCompletedWithResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> sentAsyncUserUpdateCompletedWithResponseQueue = new List<SocketTransportResponse>();
	private List<SocketTransportResponse> sentAsyncUserActionCompletedWithResponseQueue = new List<SocketTransportResponse>();
	
	
	public void ConnectedToServer(SocketConnection connection)
	{
		// Only enqueues, under the queue's lock, as the sockets call from their own threads. Update()
		// handles one entry per frame for each queue.
		lock (connectedToServerResponseQueue)
		{
			connectedToServerResponseQueue.Add(new SocketTransportResponse(connection, null));
		}
	}
	
	public void ReceivedData(byte[] data, SocketConnection connection)
	{
		lock (receivedDataResponseQueue)
		{
			receivedDataResponseQueue.Add(new SocketTransportResponse(connection, data));
		}
	}
	
	public void ReconnectToServer(SocketConnection connection)
	{
		lock (reconnectToServerResponseQueue)
		{
			reconnectToServerResponseQueue.Add(new SocketTransportResponse(connection, null));
		}
	}
	
	public void SetProtocolVersion(int major, int minor)
	{
		lock (setProtocolVersionResponseQueue)
		{
			setProtocolVersionResponseQueue.Add(new SocketTransportResponse(null, null, major, minor));
		}
	}
	
	public void ConnectionClosed(SocketConnection connection)
	{
		lock (connectionClosedResponseQueue)
		{
			connectionClosedResponseQueue.Add(new SocketTransportResponse(connection, null));
		}
	}
	
	public void ConnectionError(SocketConnection connection)
	{
		lock (connectionErrorResponseQueue)
		{
			connectionErrorResponseQueue.Add(new SocketTransportResponse(connection, null));
		}
	}
	
	#endregion
	
	#region Callback setup for connection events
	
	public System.Action<SocketConnection> CallbackConnectionSuccessed;
	public System.Action<SocketConnection> CallbackConnectionFailed;
	public System.Action<string> CallbackAllConnectionsSuccessed;
	
	public List<SocketConnection> lstSocketsCurrentlyConnecting;
	
	#endregion

	
	#region callback handlers for processing the respones from the Update loop.
	
	private void ProcessConnectedToServer(SocketConnection connection)
	{
		if (CallbackConnectionSuccessed != null)
			CallbackConnectionSuccessed(connection);
		
		//remove the sockets connected. And if there are no more sockets connecting, then start process the page	
		if (lstSocketsCurrentlyConnecting.Contains (connection)){
			lstSocketsCurrentlyConnecting.Remove (connection);
		}
		
		if(lstSocketsCurrentlyConnecting.Count == 0 && CallbackAllConnectionsSuccessed != null)
		{
			CallbackAllConnectionsSuccessed(string.Empty);
		}
		
	}
	
	private void ProcessReceivedData(byte[] data, SocketConnection connection)
	{
		// The per-connection callback runs once and is then cleared, so a later packet with no new
		// callback set is ignored.
		connection.ongoinRequest = false;
		
		if(connection.presentCallback != null)
		{
			connection.presentCallback(data);
			connection.presentCallback = null;
		}

	}
	
	private void ProcessReconnectToServer(SocketConnection connection)
	{
	}
	
	private void ProcessSetProtocolVersion(int major, int minor)
	{

	}
	
	private void ProcessConnectionClosed(SocketConnection connection)
	{
	}
	
	private void ProcessConnectionError(SocketConnection connection)
	{
		if (CallbackConnectionFailed != null)
			CallbackConnectionFailed(connection);
	}

	
	/// <summary>
	/// Clears the busy flag before decoding, so the callback can start the next blocking request.
	/// </summary>
	private void ProcessSentBlockingDataQueue(byte[] data)
	{
		
		DateExtension.requestEnded = DateTime.UtcNow;
		
		blockingPipeBusy = false;
		
		GameServerResponse response = responseDecoder.decodeResponse(data);
		if(SendBlockingActionAsynchronousCallback != null)
			SendBlockingActionAsynchronousCallback(response);
	}
	
	private void ProcessSentUpdateDataQueue(byte[] data)
	{

		GameServerResponse response = responseDecoder.decodeResponse(data);
		
		if(response.IsOk())
		{
			switch(response.responseType)
			{	
			case ResponseType.MESSAGE:
				
				// Only a single-state update refreshes lastUpdateUTC. A request for several state
				// types leaves the timestamps as they are, so AutoUpdate sends those again on its
				// own schedule.
				if (currentUpdateAction is UpdateGameStateAction)
				{
					UpdateGameStateAction act = (UpdateGameStateAction)currentUpdateAction;
					
					if (act.stateTypes != null && act.stateTypes.Count == 1)
					{
						//Get updated state id
						GameStateType stateID = (GameStateType)System.Enum.Parse( typeof(GameStateType), act.stateTypes[0].ToString() );

						//Get state object of the state id
						PersistantState state = gameState.GetSubstateOfType( stateID );
						
						if (state != null)
						{
							state.lastUpdateUTC = DateTime.UtcNow;
						}
					}
					else
					{}
					
				}
				break;
			case ResponseType.PROVINCE:
				MapStateDecoder mapDecoder = new MapStateDecoder();
				
				// The decoders take the negotiated protocol version. ProtocolMinorVersion stays 0
				// unless it is set elsewhere, because ProcessSetProtocolVersion ignores its
				// arguments.
				ProvinceState updatedMapState = mapDecoder.DecodeProvinceState( (BinaryMelmeraReader)response.payload, ProtocolMajorVersion, ProtocolMinorVersion );
				
				gameState.ImportProvinceState(updatedMapState);
				
				break;
				
			default:
				GameStateDecoder tempGameStateDecoder = new GameStateDecoder();
				
				Dictionary<GameStateType, PersistantState> states = tempGameStateDecoder.DecodeGameStates( (BinaryMelmeraReader)response.payload, ProtocolMajorVersion, ProtocolMinorVersion );
				
				gameState.ImportUpdate(states);

				break;
			}
		}
		else
		{
			switch(response.responseType)
			{
			case ResponseType.SWITCH_SERVER:
				this.HandleSwitchServerException(response);
				break;
			}
		}
		
		// Broadcasts even on error, so listeners of the message still get told that the request
		// finished. Clearing currentUpdateAction lets ProcessUpdateInQueue pop the queue head on
		// its next frame.
		Messenger<GameState>.Broadcast(currentUpdateMessage, gameState, MessengerMode.DONT_REQUIRE_LISTENER);
		currentUpdateAction = null;
		currentUpdateMessage = String.Empty;
	}
	
	private void ProcessUserActionQueue(byte[] data)
	{
		GameServerResponse response = responseDecoder.decodeResponse(data);
		
		if (response.IsOk())
		{
		}
		else
		{
			switch(response.responseType)
			{
			case ResponseType.ERROR:
				string errMsg = currentUserAction.errorMessage;
				if (string.IsNullOrEmpty(errMsg))
					errMsg = Localization.Instance.Get("Connection failed while sending action to server.");
				
				InfoDialogViewController.Instance.ShowInfoWindow(errMsg, true, false, string.Empty, string.Empty);
				break;
			
			    case ResponseType.SWITCH_SERVER:
				this.HandleSwitchServerException(response);
				InfoDialogViewController.Instance.ShowInfoWindow(Localization.Instance.Get("%@ Need to switch servers. Please go back to gamelist and retry.", currentUserAction.errorMessage), true, false, "OnBackButton", string.Empty);
				break;
			
			}
		}
		
		// Follow-up state refreshes are queued whatever the response was, including an error or a
		// server switch.
		foreach (UpdateGameStateAction updateAction in currentUserAction.updateActions)
		{
			AddUpdateRequest(updateAction, "OnActionUpdate");
		}
		
		// Setting this to null signals ProcessActionInQueue to drop the head entry, or to resend
		// it after a timeout.
		currentUserAction = null;
	}
	
	public void HandleSwitchServerException(GameServerResponse response)
	{
		if (response.responseType == ResponseType.SWITCH_SERVER)
		{
			// An empty payload, "x" or "X" means there is no new host, and the client stays on the
			// current connections.
			if ( response.payload != null && response.payload is string && (string)response.payload != string.Empty && (string)response.payload != "x" && (string)response.payload != "X" )
			{
				// Update IP and recconect
				gameMetaInfo.host = (string)response.payload;
				
				InfoDialogViewController.Instance.ShowActivityView(Localization.Instance.Get("Reconnecting to game server."), false, true, false, false, string.Empty, "OnBackButton", string.Empty, string.Empty);
				
				// Connections are closed before gameMetaInfo.host is used to reopen them. Each
				// Connect* call adds its socket to lstSocketsCurrentlyConnecting, so the
				// all-connected callback fires again once all three report.
				CloseAndReset();
				ConnectDirectBlockingPipe();
				ConnectActionConnection();
				ConnectUpdateConnection();
			}
		}
	}

	
	#endregion
	
	#region Early BlockingPipe Implementation
	
	private class SocketTransportRequest
	{
		public Action action;
		public System.Action<GameServerResponse> callback;
		
		public SocketTransportRequest(Action action, System.Action<GameServerResponse> callback)
		{
			this.action = action;
			this.callback = callback;
		}
	}

	
	private List<SocketTransportRequest> sendBlockingActionAsynchronousRequestQueue = new List<SocketTransportRequest>();
	protected System.Action<GameServerResponse> SendBlockingActionAsynchronousCallback = null;
	
	/// <summary>
	/// Sends directly when the pipe is idle. A null callback, or a request arriving while busy, is
	/// discarded and never sent.
	/// </summary>
	public void ProcessSendBlockingActionAsynchronous(Action action, System.Action<GameServerResponse> SendBlockingActionAsynchronousCallback)
	{
		if (SendBlockingActionAsynchronousCallback != null)
		{
			if (blockingPipeBusy)
			{
			}
			else
			{
				this.SendBlockingActionAsynchronousCallback = SendBlockingActionAsynchronousCallback;
				blockingPipeBusy = true;
				
				DateExtension.requestStart = DateTime.UtcNow;
				
				directBlockingPipe.SendAsyncUserAction(action, credentials, gameMetaInfo.gameID, gameMetaInfo.nationID, SendBlockingRequestCompletedWithResponseCallback);
			}
		}
		else
		{
		}
	}
	
	
	
	/// <summary>
	/// Main-thread-safe entry point. Update() takes at most one request per frame.
	/// </summary>
	public void SendBlockingActionAsynchronous(Action action, System.Action<GameServerResponse> SendBlockingActionAsynchronousCallback)
	{
		sendBlockingActionAsynchronousRequestQueue.Add( new SocketTransportRequest(action, SendBlockingActionAsynchronousCallback) );
	}
	
	public void SendBlockingRequestCompletedWithResponseCallback(byte[] data)
	{
		sentBlockingRequestCompletedWithResponseQueue.Add( new SocketTransportResponse(null, data) );
	}
	
	#endregion
	#region ActionChannel
	
	protected ActionQueueEntry currentUserAction = null;
	
	/// <summary>
	/// Processes the action in queue loop, and waits for commands to be sent
	/// </summary>
	/// <returns>
	/// The action in queue.
	/// </returns>
	protected IEnumerator ProcessActionInQueue() 
	{
		string waitForResponseIdentifier = "waitingForResponse";
		// Started again after a pause, the loop goes on waiting for an action its connection holds.
		string currentState = (currentUserAction != null && actionConnection.ongoinRequest) ? waitForResponseIdentifier : String.Empty;
		float timeoutToCancelUpdateAndReconnect = 20.0f;
		float lastUpdate = Time.time;
		bool bWasDisconnectedWhileSendingActionThenSendActionAgain = false;
		
		while (true)
		{
			// if we have actions, send one at a time, and wait for the response before removing the action from the queue
					if (currentUserAction != null)
					{
						
						// An empty state means nothing has been sent yet for currentUserAction.
						if (currentState == String.Empty)
						{
							currentState = waitForResponseIdentifier;
							lastUpdate = Time.time;
							actionConnection.SendAsyncUserAction(currentUserAction.action, credentials, gameMetaInfo.gameID, gameMetaInfo.nationID, SendAsyncUserActionCompletedWithResponse);
						}
						{
							// Update timeout and resend shit to make game more stable
							if (currentState == waitForResponseIdentifier)
							{
								// Before sending an action the socket must be okay, this commen code is for updating the game but as we don't always send update from here we will do it inside the wait of an action response thet was not received
								
								if (Time.time - lastUpdate > timeoutToCancelUpdateAndReconnect)
								{
									InfoDialogViewController.Instance.ShowActivityView(Localization.Instance.Get("%@ Connection to server failed.", currentUserAction.errorMessage), true, false, false, false, string.Empty, string.Empty, string.Empty, string.Empty);
									
									lastUpdate = Time.time;
									// A connection that no longer holds the request (the update channel
									// renewed the connections) is sent the action again.
									if (!actionConnection.ongoinRequest)
									{
										currentState = String.Empty;
									}
								}
							}
						}
					}
					
					// otherwise look for the next action to send
					else
					{
						if (currentState == waitForResponseIdentifier)
						{
							currentState = String.Empty;
			
									// The answered action is removed: nothing sets the retry flag
									// any more, as a timeout sends the action again itself.
									if (bWasDisconnectedWhileSendingActionThenSendActionAgain)
									{
										bWasDisconnectedWhileSendingActionThenSendActionAgain = false;
									}
									else
									{
										userActionQueue.RemoveAt(0);
									}
						
						}
						
						
		
						if (userActionQueue.Count > 0)
						{
							currentUserAction = (ActionQueueEntry)userActionQueue[0];
						}
					}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Adds the user action to the queue
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	/// <param name='errorMessage'>
	/// Error message.
	/// </param>
	/// <param name='updateStates'>
	/// Update states.
	/// </param>
	/// <param name='hashs'>
	/// Hashs.
	/// </param>
	public void AddUserAction(Action action, string errorMessage, ArrayList updateStates, ArrayList hashs)
	{
		userActionQueue.Add( new ActionQueueEntry(action, errorMessage, updateStates, hashs) );
	}
	
	public void SendAsyncUserActionCompletedWithResponse(byte[] data)
	{
		sentAsyncUserActionCompletedWithResponseQueue.Add( new SocketTransportResponse(null, data) );
	}
	
	#endregion
	#region UpdateChannel
	
	protected Action currentUpdateAction = null;
	protected string currentUpdateMessage = string.Empty;
	
	/// <summary>
	/// Same one-at-a-time scheme as the action channel. After 20 seconds without a response, all
	/// three sockets are closed and reopened, and the pending update is sent again on the new
	/// update connection.
	/// </summary>
	protected IEnumerator ProcessUpdateInQueue() 
	{
		string currentState = (currentUpdateAction != null && updateConnection.ongoinRequest) ? "waitingForResponse" : String.Empty;
		float timeoutToCancelUpdateAndReconnect = 20.0f;
		float lastUpdate = Time.time;
		bool bShowInfoWindowConnectionlost = false;
		
		while (true)
		{
			// if we have actions, send one at a time, and wait for the response before removing the action from the queue
			if (currentUpdateAction != null)
			{
				if (currentState == String.Empty)
				{
					lastUpdate = Time.time;
					currentState = "waitingForResponse";
					
					updateConnection.SendAsyncUserAction(currentUpdateAction, credentials, gameMetaInfo.gameID, gameMetaInfo.nationID, SendAsyncUserUpdateCompletedWithResponse);
				}
				
				// Update timeout and resend shit to make game more stable
				if (currentState == "waitingForResponse")
				{
					// Before sending an action the socket must be okay, this commen code is for updating the game but as we don't always send update from here we will do it inside the wait of an action response thet was not received
					if (Time.time - lastUpdate > timeoutToCancelUpdateAndReconnect)
					{
						if (!bShowInfoWindowConnectionlost)
						{
							// SHOW UPDATING MESSAGE
							InfoDialogViewController.Instance.ShowActivityView(Localization.Instance.Get("Reconnecting to game server."), false, true, false, false, string.Empty, "OnBackButton", string.Empty, string.Empty);
							bShowInfoWindowConnectionlost = true;
						}
						
						lastUpdate = Time.time;
						
						// The update channel's own entry is cleared and taken again from the queue's
						// head, so the empty state sends it again; the action channel's stays in flight.
						currentUpdateAction = null;
						currentState = String.Empty;
						
						CloseAndReset();
						ConnectDirectBlockingPipe();
						ConnectActionConnection();
						ConnectUpdateConnection();
					}
				}
			}
			
			// otherwise look for the next action to send
			else
			{
				// AutoUpdate adds from a pool thread, so the queue is locked while its head is taken.
				lock (updateRequestQueue)
				{
					if (currentState == "waitingForResponse")
					{
						if (bShowInfoWindowConnectionlost)
						{
							InfoDialogViewController.Instance.HideInfoWindow();
							bShowInfoWindowConnectionlost = false;
						}
						
						currentState = String.Empty;
						updateRequestQueue.RemoveAt(0);
						updateQueueResponseMessage.RemoveAt(0);
					}
				
					if (updateRequestQueue.Count > 0)
					{
						currentUpdateAction = (Action)updateRequestQueue[0];
					
						if (updateQueueResponseMessage.Count > 0)
						{
							currentUpdateMessage = (string)updateQueueResponseMessage[0];
						}
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Adds the update request.
	/// </summary>
	/// <param name='action'>
	/// Action.
	/// </param>
	/// <param name='responseMessage'>
	/// Response message.
	/// </param>
	public void AddUpdateRequest(Action action, string responseMessage)
	{
		// The auto-update timer adds from a pool thread, so the queue is locked.
		lock (updateRequestQueue)
		{
			bool bShouldQueueCommand = true;
		
			if (action is UpdateGameStateAction)
			{
				UpdateGameStateAction updatedAction = (UpdateGameStateAction)action;
			
				GameStateType updatedActionStateType = (GameStateType)updatedAction.stateTypes[0];
				long updatedActionStateHash = (long)updatedAction.stateHashes[0];
			
				foreach (Action checkAction in updateRequestQueue)
				{
					if (checkAction is UpdateGameStateAction)
					{
					
						UpdateGameStateAction updatedChekcAction = (UpdateGameStateAction)checkAction;
					
						GameStateType updatedChekcActionStateType = (GameStateType)updatedChekcAction.stateTypes[0];
						long updatedChekcActionStateHash = (long)updatedChekcAction.stateHashes[0];
					
						bool isClassEqual = checkAction.GetType() == action.GetType() ;
						bool stateTypeEqual = updatedChekcActionStateType == updatedActionStateType;
						bool stateHashEqual = updatedChekcActionStateHash == updatedActionStateHash;
						bool isNotProvinceState = !(updatedActionStateType == GameStateType.STATE_TYPE_PROVINCE_STATE);
					
						if (isClassEqual && stateTypeEqual)
						{
							if (isNotProvinceState || stateHashEqual)
							{
								bShouldQueueCommand = false;
								break;
							}
						}
					}
				}
			
			}
			if (bShouldQueueCommand)
			{
				updateRequestQueue.Add(action);
				updateQueueResponseMessage.Add(responseMessage);
			}
		}
		
	}
	
	protected void SendAsyncUserUpdateCompletedWithResponse(byte[] data)
	{
		sentAsyncUserUpdateCompletedWithResponseQueue.Add( new SocketTransportResponse(null, data) );
	}
	
	private void AutoUpdate(object sender, ElapsedEventArgs e) 
	{
		lock (autoUpdateList)
		{
			foreach (AutoUpdateEntry entry in autoUpdateList)
			{
				PersistantState state = gameState.GetSubstateOfType( entry.stateType );
			
				if (state != null)
				{
					TimeSpan deltaTS = DateTime.UtcNow - state.lastUpdateUTC;
				
					// Skips the request if this state was updated within its interval. A state that is
					// not loaded yet is always requested.
					if (deltaTS.TotalMilliseconds < entry.timeBetweenUpdates)
					{
						continue;
					}
				}
			
				UpdateGameStateAction updateAction = new UpdateGameStateAction(entry.stateType, gameState.HashForStateId(entry.stateType));
				AddUpdateRequest(updateAction, "OnActionUpdate");
			}
		}
	}
	
	public void SetAutoUpdateState(bool state)
	{
		// Makes enabling or disabling idempotent.
		if ((state == true && autoUpdateTimer != null) || (state == false && autoUpdateTimer == null))
		{
			return;
		}
		
		if (state)
		{
			if (autoUpdateTimer == null)
			{
				autoUpdateTimer = new Timer();
			}
			autoUpdateTimer.Start();
			// The handler is attached after Start, and the 10-second interval is set after that.
			// The timer is created new each time it is enabled, so handlers do not pile up on one
			// instance.
			autoUpdateTimer.Elapsed += new ElapsedEventHandler(AutoUpdate);
			autoUpdateTimer.Interval = 10000.0;
		}
		else
		{
			autoUpdateTimer.Stop();
			autoUpdateTimer = null;
		}
	}
	
	public void AddAutoUpdateForStateType(GameStateType stateType, double interval)
	{
		lock (autoUpdateList)
		{
			foreach (AutoUpdateEntry entry in autoUpdateList)
			{
				if (stateType == entry.stateType)
				{
					// One entry per state type. A second call only changes the interval.
					entry.timeBetweenUpdates = interval;
					return;
				}
			}
		
			autoUpdateList.Add( new AutoUpdateEntry(stateType, interval) );
		}
	}
	
	public void RemoveAllAutoUpdateStateTypes()
	{
		if (autoUpdateList != null)
		{
			lock (autoUpdateList)
			{
				autoUpdateList.Clear();
			}
		}
	}
	
	
	#endregion

	#region Unity events
	
	public void OnApplicationPause(bool paused)
	{
		// Coroutines are restarted by name, so each loop's local state starts again after a pause:
		// from the current* fields, waiting on for a request its connection still holds.
		if (paused)
		{
			StopCoroutine("ProcessActionInQueue");
			StopCoroutine("ProcessUpdateInQueue");
		}
		else
		{
			// A resume also comes without a pause before it: running loops are stopped first, so one of each runs.
			StopCoroutine("ProcessActionInQueue");
			StopCoroutine("ProcessUpdateInQueue");
			StartCoroutine("ProcessActionInQueue");	
			StartCoroutine("ProcessUpdateInQueue");	
		}
	}
	
	// main unity game loop
	void Update() 
	{
		// Each queue handles at most one event per frame, which caps the work done per frame.
		if (sendBlockingActionAsynchronousRequestQueue.Count > 0)
		{
			SocketTransportRequest request = sendBlockingActionAsynchronousRequestQueue[0];
			
			Action action = request.action;
			System.Action<GameServerResponse> callback = request.callback;
			
			ProcessSendBlockingActionAsynchronous(action, callback);
			
			sendBlockingActionAsynchronousRequestQueue.RemoveAt(0);
		}
		
		
		#region respond to socket connection events
		
		// respond to connection events
		
		lock (connectedToServerResponseQueue)
		{
			if (connectedToServerResponseQueue.Count > 0)
			{
				SocketTransportResponse response = connectedToServerResponseQueue[0];
				SocketConnection connection = response.connection;
				ProcessConnectedToServer(connection);
			
				connectedToServerResponseQueue.RemoveAt(0);
			}
		}
		
		lock (connectionErrorResponseQueue)
		{
			if (connectionErrorResponseQueue.Count > 0)
			{
				SocketTransportResponse response = connectionErrorResponseQueue[0];
				SocketConnection connection = response.connection;
				ProcessConnectionError(connection);
				connectionErrorResponseQueue.RemoveAt(0);
			}
		}
		
		#endregion
		
		#region respond to data transfer events
		
		if (sentBlockingRequestCompletedWithResponseQueue.Count > 0)
		{
			SocketTransportResponse response = sentBlockingRequestCompletedWithResponseQueue[0];
			byte[] data = response.data;
			ProcessSentBlockingDataQueue(data);
			
			sentBlockingRequestCompletedWithResponseQueue.RemoveAt(0);
		}
		
		if (sentAsyncUserUpdateCompletedWithResponseQueue.Count > 0)
		{
			SocketTransportResponse response = sentAsyncUserUpdateCompletedWithResponseQueue[0];
			byte[] data = response.data;
			ProcessSentUpdateDataQueue(data);
			
			sentAsyncUserUpdateCompletedWithResponseQueue.RemoveAt(0);
		}
		
		lock (receivedDataResponseQueue)
		{
			if (receivedDataResponseQueue.Count > 0)
			{
			
				SocketTransportResponse response = receivedDataResponseQueue[0];
				SocketConnection connection = response.connection;
				byte[] data = response.data;
			
				ProcessReceivedData(data, connection);
			
				receivedDataResponseQueue.RemoveAt(0);
			}
		}
		
		if (sentAsyncUserActionCompletedWithResponseQueue.Count > 0)
		{
			SocketTransportResponse response = sentAsyncUserActionCompletedWithResponseQueue[0];
			byte[] data = response.data;
			ProcessUserActionQueue(data);
			
			sentAsyncUserActionCompletedWithResponseQueue.RemoveAt(0);
		}
		#endregion
		
		// if wense there are actions in the user queue and we are not showing the loading, show the loading)
		if ((userActionQueue != null && userActionQueue.Count > 0) || (updateRequestQueue != null && updateRequestQueue.Count > 0))
		{
			if (!isShowLoading) 
			{
				Messenger.Broadcast("OnShowCommunication", MessengerMode.DONT_REQUIRE_LISTENER);
				isShowLoading = true;
			}
		}
		// if there is no more action in the user queue, and we are showing the loading, then hide it
		if ((userActionQueue != null && userActionQueue.Count == 0) && (updateRequestQueue != null && updateRequestQueue.Count == 0) && isShowLoading)
		{
			isShowLoading = false;
			Messenger.Broadcast("OnHideCommunication", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
	
	#endregion
	
	#region setup and takedown
	
	
	/// <summary>
	/// Must run before any Connect* call or queue use. It creates the lists those methods
	/// dereference and starts both send loops.
	/// </summary>
	public void Init(GameState _gameState, GameMetaInfo _gameMetaInfo, UserCredentials _credentials)
	{
		userActionQueue = new ArrayList();
		updateRequestQueue = new ArrayList();
		updateQueueResponseMessage = new ArrayList();
		autoUpdateList = new ArrayList();
		
		responseDecoder = new ResponseDecoder();
		
		credentials = _credentials;
		gameMetaInfo = _gameMetaInfo;
		gameState = _gameState;
		
		lstSocketsCurrentlyConnecting = new List<SocketConnection>();
		
		StartCoroutine("ProcessActionInQueue");
		StartCoroutine("ProcessUpdateInQueue");
	}
	
	
	
	public void ConnectDirectBlockingPipe()
	{
		directBlockingPipe = new SocketConnection(this);
		directBlockingPipe.ConnectAsyncWithHost(gameMetaInfo.host, gameMetaInfo.port);
		lstSocketsCurrentlyConnecting.Add(directBlockingPipe);
	}
	
	public void ConnectActionConnection()
	{
		actionConnection = new SocketConnection(this);
		actionConnection.ConnectAsyncWithHost(gameMetaInfo.host, gameMetaInfo.port);
		lstSocketsCurrentlyConnecting.Add(actionConnection);
	}

	public void ConnectUpdateConnection()
	{
		updateConnection = new SocketConnection(this);
		updateConnection.ConnectAsyncWithHost(gameMetaInfo.host, gameMetaInfo.port);
		lstSocketsCurrentlyConnecting.Add(updateConnection);
	}
	
	void OnDestroy() 
	{
		SetAutoUpdateState(false);
		CloseAndReset();
	}
	
	/// <summary>
	/// Only closes the sockets. The queues and the in-flight entries are kept, so pending work is
	/// resent on the new connections.
	/// </summary>
	private void CloseAndReset()
	{
		if (actionConnection != null)
		{
			actionConnection.CloseConnection();
		}
		if (directBlockingPipe != null)
		{
			directBlockingPipe.CloseConnection();
		}
		if (updateConnection != null)
		{
			updateConnection.CloseConnection();
		}
	}
	#endregion
	
}
