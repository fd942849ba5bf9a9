/*
 * Keeps one client link to the game server. On start it sets up a single-connection socket and
 * listens for broadcasts, then after three seconds connects to the configured address, unless a
 * broadcasting server was heard first and a connect to it has already begun. When the link opens
 * it sends client info, and only the server's ClientInfo reply sets ClientID, marks the client
 * connected and raises OnConnect. Each incoming message is read for its type and passed to the
 * handler registered in MessageHandlers, or to OnReceive when no handler exists. IsConnecting and
 * IsConnected together block a second connect; a disconnect clears both and can schedule a
 * reconnect.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {

public class ClientConnection : MonoBehaviour {
	/// Reconnect interval if 0 then no reconnect if any
	/// Reconnect interval when disconnected in seconds
	public float ReconnectInterval;

	/// Is connected to server
	[HideInInspector]
	public bool IsConnected;

	/// Connected to server
	[HideInInspector]
	public NetworkConnection Server;

	/// Process connection to server
	[HideInInspector]
	public bool IsConnecting;

	/// Socket for connection
	[HideInInspector]
	public NetworkSocket Socket = new NetworkSocket();

	/// The client id from server
	[HideInInspector]
	public int ClientID = -1;

	/// The server id
	[HideInInspector]
	public long ServerID = -1;

	/// Custom message handlers
	public ServerMessageHandlers MessageHandlers = new ServerMessageHandlers();

	/// On connect to the server
	public event Action OnConnect;

	/// On disconnect from the server
	public event Action OnDisconnect;

	/// Received message from server
	public event Action<NetworkMessageType, NetworkReader, int, byte[]> OnReceive;

	IEnumerator Start () {
		Socket.MaximumConnections = 1;
		Socket.SocketPort = NetworkConfig.ClientPort;
		Socket.Broadcast.Key = NetworkConfig.BroadcastKey;
		Socket.Config.NetworkDropThreshold = NetworkConfig.NetworkDropThreshold;
		Socket.Config.MaxConnectionAttempt = NetworkConfig.MaxConnectionAttempt;
		Socket.OnConnection += Socket_OnConnection;
		Socket.OnBroadcast += Socket_OnBroadcast;

		// Registered before the socket starts, so the ClientInfo reply has a handler by the time
		// any connection can exist.
		MessageHandlers.Add (NetworkMessageType.ClientInfo, OnClientInfo);
		Socket.Start();

		Socket.ListenBroadcast();

		// While this wait runs, a server broadcast may already have started a connect, and in that
		// case Connect returns at once.
		yield return new WaitForSeconds(3f);
		Connect();
	}

	void Update () {
		Socket.Update();
	}

	/// <summary>
	/// Only pausing acts here, and only while a server link exists; resuming does nothing in this
	/// method.
	/// </summary>
	void OnApplicationPause (bool paused) {
		if (paused && Server != null) {
			Socket.Disconnect(Server.ID);
		}
	}

	/// <summary>
	/// Called by name through Invoke in Server_OnDisconnect, so renaming it breaks reconnects.
	/// </summary>
	void Connect () {
		if (IsConnecting || IsConnected) {
			return;
		}

		IsConnecting = true;
		IsConnected = false;
		// A connect that fails at once leaves the client free for the next attempt.
		if (Socket.Connect(Config.ServerIP, Config.ServerPort) != 0) {
			IsConnecting = false;
		}
		// Logged whether or not the connect call reported an error.
		Debug.Log("Connect: " + Config.ServerIP + ":" + Config.ServerPort);
	}

	/// <summary>
	/// Connects to the address and port that sent the broadcast; the broadcast payload is not read.
	/// </summary>
	void Socket_OnBroadcast (string address, int port, byte[] data) {
		if (IsConnecting || IsConnected) {
			return;
		}

		IsConnecting = true;
		IsConnected = false;
		if (Socket.Connect(address, port) != 0) {
			IsConnecting = false;
		}
		Debug.Log("Connect: " + address + ":" + port);
	}

	/// <summary>
	/// Server is set here, but IsConnected stays false until OnClientInfo handles the server's
	/// reply.
	/// </summary>
	void Socket_OnConnection (NetworkConnection connection) {
		Debug.Log("Socket_OnConnection: " + connection.Address + ":" + connection.Port);

		Server = connection;
		Server.OnReceive += Server_OnReceive;
		Server.OnDisconnect += Server_OnDisconnect;

		// Must come after Server is assigned, because SendClientInfo sends through Server.
		SendClientInfo();
	}

	void Server_OnDisconnect (NetworkConnection connection) {
		Server = null;
		IsConnecting = false;
		IsConnected = false;
		if (OnDisconnect != null) {
			OnDisconnect();
		}
		// Reconnect
		if (ReconnectInterval > 0) {
			// A ReconnectInterval of 0 or below leaves the client disconnected; for example, 5
			// retries Connect 5 seconds later.
			Invoke("Connect", ReconnectInterval);
		}
	}

	/// <summary>
	/// Order on the wire is type, game version, device model, ClientID, ServerID, active scene.
	/// ClientID is -1 until the first reply, and after a reconnect the earlier id is sent back.
	/// </summary>
	void SendClientInfo () {
		var writer = new NetworkWriter();
		writer.Write(NetworkMessageType.ClientInfo);
		writer.Write(GameConfig.Data.Version);
		writer.Write(SystemInfo.deviceModel);
		writer.Write(ClientID);
		writer.Write(ServerID);
		writer.Write(Game.ActiveScene);
		Server.Send (Socket.ReliableChannelID, writer.AsArray());
	}

	/// <summary>
	/// The reply body after the type is a single Int32, the id the server assigned.
	/// </summary>
	void OnClientInfo (NetworkReader reader, int channel_id, byte[] data) {
		ClientID = reader.ReadInt32();
		Debug.Log("OnClientInfo: " + ClientID);

		IsConnecting = false;
		IsConnected = true;

		if (OnConnect != null) {
			OnConnect();
		}
	}
	
	/// <summary>
	/// A registered handler takes precedence, so OnReceive only sees types without one; adding a
	/// handler for a type hides it from OnReceive subscribers such as RoomManager. The reader has
	/// already consumed the message type.
	/// </summary>
	void Server_OnReceive (NetworkConnection connection, int channel_id, byte[] data) {
		var reader = new TpsNetworkReader(data );
		NetworkMessageType type = reader.ReadMessageType();
		if (MessageHandlers.ContainsKey (type)) {
			MessageHandlers[type](reader, channel_id, data);
		}
		else if (OnReceive != null) {
			OnReceive(type, reader, channel_id, data );
		}
	}
}

} // namespace
