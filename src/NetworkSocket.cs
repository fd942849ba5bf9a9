/*
 * Wraps the low-level UNET NetworkTransport API in one host socket that tracks its connections and
 * raises events for them. Start must run first: it initialises the transport, adds a reliable and
 * an unreliable channel when the config has none, builds the topology, opens the port and can
 * enable broadcast listening. Update must then be called regularly. It drains pending transport
 * events and routes connects, disconnects, data and broadcasts to virtual handlers that subclasses
 * can override. Connections are created on connect events and stored by connection ID, which also
 * addresses outgoing traffic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

namespace Oblerio {
	[Serializable]
	public class NetworkSocket {
		[Serializable]
		public class BroadcastParams {
			public bool ListeningEnabled;
			public bool AutoconnectToBroadcaster;
			public int Port;
			public int Key = 1;
			public int NetworkVersion = 1;
			public int Interval = 1;
		}

		const int broadcast_message_size = 1024;
		/// <summary>
		/// Reused for every broadcast read; OnBroadcastEvent copies out only the received bytes.
		/// </summary>
		byte[] broadcast_message_buffer = new byte [broadcast_message_size];

		const int receive_message_size = 1024;
		/// <summary>
		/// Shared by every event in Update. Handlers receive this same array, which the next
		/// ReceiveFromHost call overwrites, so they must read it before returning.
		/// </summary>
		byte[] receive_message_buffer = new byte [receive_message_size];

		[HideInInspector]
		public int ReliableChannelID;
		[HideInInspector]
		public int UnreliableChannelID;
		[HideInInspector]
		public int SocketID;
		[HideInInspector]
		public HostTopology Topology;

		/// <summary>
		/// Read only when Start builds Topology, so a later change has no effect until Start runs
		/// again.
		/// </summary>
		public int MaximumConnections = 100;
		public int SocketPort;
		public BroadcastParams Broadcast = new BroadcastParams ();
		public ConnectionConfig Config = new ConnectionConfig ();

		public Dictionary<int,NetworkConnection> Connections = new Dictionary<int, NetworkConnection> ();

		public event Action<string,int,byte[]> OnBroadcast;
		public event Action<NetworkConnection> OnConnection;

		public void Start () {
			NetworkTransport.Init ();

			// When channels are already configured, the two channel ID fields keep whatever values
			// they had and are not matched to those channels.
			if (Config.Channels.Count == 0) {
				ReliableChannelID = Config.AddChannel (QosType.Reliable);
				UnreliableChannelID = Config.AddChannel (QosType.Unreliable);
			}

			Topology = new HostTopology (Config, MaximumConnections);
			OpenPort (SocketPort);

			if (Broadcast.ListeningEnabled) {
				ListenBroadcast ();
			}
		}

		public void OpenPort (int port) {
			SocketID = NetworkTransport.AddHost (Topology, port);
		}

		public void ClosePort () {
			NetworkTransport.RemoveHost (SocketID);
			// Reset after RemoveHost so SocketID no longer names the removed host.
			SocketID = -1;
		}

		public void ChangePort (int port) {
			ClosePort ();
			OpenPort (port);
		}

		public byte ListenBroadcast () {
			byte error;
			// The same NetworkVersion is passed as both version and subversion, as StartBroadcast
			// does, so listener and broadcaster match only when Key and NetworkVersion agree.
			NetworkTransport.SetBroadcastCredentials (SocketID, Broadcast.Key, Broadcast.NetworkVersion, Broadcast.NetworkVersion, out error);
			return error;
		}

		public byte Connect (string ip, int port) {
			byte error;
			// Exception connection ID 0; the new connection becomes known only once its
			// ConnectEvent arrives in Update.
			NetworkTransport.Connect (SocketID, ip, port, 0, out error);
			if (error != 0) {
				Debug.LogError ("Connect Error: " + error);
			}
			return error;
		}

		public void Shutdown () {
			NetworkTransport.Shutdown ();
		}

		public void Update () {
			int recConnectionId;
			int recChannelId;
			int dataSize;
			byte error;
			NetworkEventType networkEvent;
		
			// Loops until the transport reports Nothing, so one call handles every queued event;
			// e.g. three pending data events all reach OnDataEvent in the same frame.
			do {
				networkEvent = NetworkTransport.ReceiveFromHost (SocketID, out recConnectionId, out recChannelId, receive_message_buffer, receive_message_size, out dataSize, out error);

				if (error != 0) {
					Debug.Log (networkEvent.ToString () + ": " + error.ToString ());
				}

				switch (networkEvent) {
				case NetworkEventType.ConnectEvent:
					OnConnectEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.DisconnectEvent:
					OnDisconnectEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.DataEvent:
					OnDataEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				case NetworkEventType.BroadcastEvent:
					OnBroadcastEvent (recConnectionId, recChannelId, receive_message_buffer, receive_message_size, dataSize, error);
					break;
				}
		   } while (networkEvent != NetworkEventType.Nothing);
		}

		public void StartBroadcast (byte[] data) {
			byte error;

			// A null payload is sent as zero length rather than dereferenced.
			NetworkTransport.StartBroadcastDiscovery ( 
				SocketID,
				Broadcast.Port,
				Broadcast.Key,
				Broadcast.NetworkVersion,
				Broadcast.NetworkVersion,
				data,
				data == null ? 0 : data.Length,
				Broadcast.Interval,
				out error
			);
		}

		protected virtual void OnBroadcastEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
			// Broadcast data is fetched only when something would use it: a subscriber or
			// auto-connect.
			if (OnBroadcast != null || Broadcast.AutoconnectToBroadcaster) {
				// read data
				string senderAddr;
				int senderPort, size;
				byte err;

				NetworkTransport.GetBroadcastConnectionInfo (SocketID, out senderAddr, out senderPort, out err);
				NetworkTransport.GetBroadcastConnectionMessage (SocketID, broadcast_message_buffer, broadcast_message_size, out size, out err);
				// Copies exactly size bytes, so subscribers get their own array, independent of
				// the shared buffer.
				OnBroadcastEvent (senderAddr, senderPort, new ArraySegment<byte> (broadcast_message_buffer, 0, size).ToArray ());
			}
		}

		protected virtual void OnBroadcastEvent (string senderAddr, int senderPort, byte[] data) {
			if (OnBroadcast != null) {
				OnBroadcast (senderAddr, senderPort, data);
			}
			// A host broadcasts at every interval, so only a host not yet connected is connected to.
			if (Broadcast.AutoconnectToBroadcaster && !Connections.Values.Any (connection => connection.Address == senderAddr)) {
				Debug.Log ("Connect to Broadcaster: " + senderAddr + ":" + senderPort);
				Connect (senderAddr, senderPort);
			}
		}

		protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
			string address;
			int port;
			NetworkID network;
			NodeID node;
			byte n_error;
			NetworkTransport.GetConnectionInfo (SocketID, recConnectionId, out address, out port, out network, out node, out n_error);
			OnConnectEvent (recConnectionId, recChannelId, address, port, network, node, error);
		}

		protected virtual void OnConnectEvent (int recConnectionId, int recChannelId, string address, int port, NetworkID network, NodeID node, byte error) {
			NetworkConnection connection = new NetworkConnection ();
			connection.Socket = this;
			connection.ID = recConnectionId;
			connection.Address = address;
			connection.Port = port;
			// Dictionary.Add throws if the ID is already stored, so an ID must be disconnected
			// before it appears again.
			Connections.Add (recConnectionId, connection);

			if (OnConnection != null) {
				OnConnection (connection);
			}
		}

		protected virtual void OnDisconnectEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
			Debug.Log ("OnDisconnectEvent: " + recConnectionId);
			if (Connections.ContainsKey (recConnectionId)) {
				NetworkConnection connection = Connections [recConnectionId];
				// Removed before Disconnected runs, so handlers already find the connection gone
				// from Connections.
				Connections.Remove (recConnectionId);
				connection.Disconnected ();
			}
		}

		protected virtual void OnDataEvent (int recConnectionId, int recChannelId, byte[] recBuffer, int bufferSize, int dataSize, byte error) {
			// Only IDs added by OnConnectEvent are expected here; the indexer throws for any
			// other.
			NetworkConnection connection = Connections [recConnectionId];
			connection.Receive (recChannelId, recBuffer);
		}

		public void Send (int connection_id, int channel_id, byte[] buffer) {
			byte error;
			// Sends buffer.Length bytes, so the array must hold exactly the message.
			NetworkTransport.Send (SocketID, connection_id, channel_id, buffer, buffer.Length, out error);
		}

		public void Disconnect (int connection_id) {
			byte err;
			NetworkTransport.Disconnect (SocketID, connection_id, out err);
		}
	}
}
