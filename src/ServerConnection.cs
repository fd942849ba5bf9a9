/*
 * Runs its own low-level transport host on the client port and keeps one link to a server. Each
 * frame, Update drains every pending transport event and dispatches broadcasts, connects, data and
 * disconnects to virtual handlers that subclasses can override. A heard broadcast starts a connect
 * to its sender unless a connect is already running or done. The connecting and connected flags
 * change in Connect, on the connect event and on the disconnect event, and sends go to the single
 * stored connection id.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

namespace Oblerio {

public class ServerConnection : MonoBehaviour {
	const int broadcast_message_size = 1024;
	const int receive_message_size = 1024;
	
	protected int reliable_channel_id;
	protected int unreliable_channel_id;

	protected int socketId;
	protected int connection_id;
	byte[] broadcast_message_buffer = new byte[broadcast_message_size];
	byte[] receive_message_buffer = new byte[receive_message_size];

	[HideInInspector]
	public bool connecting;
	[HideInInspector]
	public bool connected;

	public event Action OnConnected;

	public event Action OnDisconnected;

	public event Action<byte[]> OnReceived;

	void Start () {
		NetworkTransport.Init();
		
		ConnectionConfig connection_config = new ConnectionConfig();
		connection_config.NetworkDropThreshold = NetworkConfig.NetworkDropThreshold;
		// Channel ids come from AddChannel and are kept so SendReliable and SendUnReliable can
		// pick a channel.
		reliable_channel_id = connection_config.AddChannel(QosType.Reliable);
		unreliable_channel_id = connection_config.AddChannel(QosType.Unreliable);

		// The host accepts up to 10 connections, though only the last connection id is stored.
		HostTopology topology = new HostTopology(connection_config, 10 );

		socketId = NetworkTransport.AddHost(topology, NetworkConfig.ClientPort);

		ListenBroadcast();
	}

	byte ListenBroadcast () {
		byte error;
		// Sets the credentials that received broadcasts must match: key 1, with
		// NetworkConfig.BroadcastKey as both version and subversion. Start ignores the returned
		// error.
		NetworkTransport.SetBroadcastCredentials(socketId, 1, NetworkConfig.BroadcastKey, NetworkConfig.BroadcastKey, out error);
		return error;
	}

	void OnDestroy () {
		NetworkTransport.Shutdown();
	}

	public void Connect (string ip, int port) {
		if (connecting || connected) {
			Debug.LogError("ServerConnection.Connect(): Already connecting or connected");
			return;
		}

		Debug.Log("Connecting: " + ip + ":" + port);
		connecting = true;

		byte error;
		// A connect that fails at once is logged and clears connecting, so a later attempt can run.
		NetworkTransport.Connect(socketId, ip, port, 0, out error);
		if (error != 0) {
			Debug.LogError ("Connect Error: " + error);
			connecting = false;
		}
	}

	/// <summary>
	/// Uses the stored connection id; the flags are cleared only when the disconnect event arrives.
	/// </summary>
	public void Disconnect () {
		byte error;
		NetworkTransport.Disconnect (socketId, connection_id, out error);
	}

	void Update () {
		int recConnectionId;
		int recChannelId;
		int dataSize;
		byte error;
		NetworkEventType recNetworkEvent;
		
		// Loops until Nothing is returned, so every event queued since the last frame is handled
		// in this one.
		do {
			recNetworkEvent = NetworkTransport.ReceiveFromHost(socketId, out recConnectionId, out recChannelId, receive_message_buffer, receive_message_size, out dataSize, out error);
			// Errors are logged, but the event is still dispatched.
			if (error != 0) {
				Debug.Log(recNetworkEvent + ": "+ error);
			}
			switch (recNetworkEvent) {
				case NetworkEventType.BroadcastEvent:
					OnBroadcastEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.ConnectEvent:
					OnConnectEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.DataEvent:
					OnDataEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.DisconnectEvent:
					OnDisconnectEvent(recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
			}
		}
		while (recNetworkEvent != NetworkEventType.Nothing); 
	}

	protected virtual void OnBroadcastEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
		if (connecting || connected) {
			return;
		}

		string address;
		int port;
		byte _error;
		NetworkTransport.GetBroadcastConnectionInfo (socketId, out address, out port, out _error);
		
		int size;
		byte[] buffer = broadcast_message_buffer;
		NetworkTransport.GetBroadcastConnectionMessage (socketId, buffer, broadcast_message_size, out size, out _error);

		// Copies only the first size bytes of the shared broadcast buffer into a new array for the
		// handler.
		OnBroadcastMessage (address, port, new ArraySegment<byte> (buffer, 0, size).ToArray ());
	}

	protected virtual void OnBroadcastMessage (string ip, int port, byte[] message) {
		Debug.Log("OnBroadcastMessage: " + ip + ":" + port);
		Connect(ip, port);
	}

	protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
		string address;
		int port;
		NetworkID network;
		NodeID dstNode;
		byte _error;
		NetworkTransport.GetConnectionInfo(socketId, recConnectionId, out address, out port, out network, out dstNode, out _error);
		// Passes the error from the received event, not the one from GetConnectionInfo.
		OnConnectEvent(recConnectionId, recChannelId, address, port, network, dstNode, error);
	}

	protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, string address, int port, NetworkID network, NodeID node, byte error)
	{
		Debug.Log("OnConnectEvent: " + address);
		// This id is used by every later Send and Disconnect.
		connection_id = recConnectionId;
		
		connecting = false;
		connected = true;
		
		if (OnConnected != null) {
			OnConnected();
		}
	}

	protected virtual void OnDisconnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
		Debug.Log("OnDisconnectEvent: " + recConnectionId);
		connecting = false;
		connected = false;
		if (OnDisconnected != null) {
			OnDisconnected();
		}
	}

	protected virtual void OnDataEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
		// The whole buffer, of receive buffer size, is passed to listeners.
		if (OnReceived != null) {
			OnReceived(recBuffer);
		}
	}

	public void SendReliable (byte[] buffer)
	{
		Send (reliable_channel_id, buffer);
	}
	
	public void SendUnReliable (byte[] buffer) {
		Send (unreliable_channel_id, buffer);
	}
	
	/// <summary>
	/// channel_id should be one of the ids created in Start; the error from Send is not checked.
	/// </summary>
	public void Send (int channel_id, byte[] buffer)
	{
		byte error;
		NetworkTransport.Send (socketId, connection_id, channel_id, buffer, buffer.Length, out error );
	}
}

} // namespace
