/*
 * Represents one peer connection, keyed by the transport connection ID held in the ID field
 * inherited from PlayerInfo. The socket pushes incoming data in through Receive, which hands it to
 * OnReceive subscribers. Send and Disconnect go back through the owning socket, while ServerOn and
 * ServerOff go through the NetworkManager as reliable messages.
 */
using System;
using System.Collections.Generic;

namespace Oblerio {
	public class NetworkConnection : PlayerInfo {
		public NetworkSocket Socket;
		public int Port;
		public string Address;

		// The peer-to-peer version (Oblerio.NetworkManager): the peer's device, start time and role, and what it owns.
		public NetworkManager manager;
		public string device;
		public long start_time;
		public bool is_server;
		public bool is_client;
		public List<NetworkObject> owned_objects = new List<NetworkObject> ();

		public event Action <NetworkConnection, int, byte[]> OnReceive;

		public event Action <NetworkConnection> OnDisconnect;

        public void Receive (int channel_id, byte[] data) {
			if (OnReceive != null) {
				OnReceive (this, channel_id, data);
			}
        }

		public void Send (int channel_id, byte[] data) {
			Socket.Send (ID, channel_id, data);
		}

		public void Disconnect () {
			Socket.Disconnect (ID);
		}

		public void AddOwnedObject (NetworkObject obj) {
			owned_objects.Add (obj);
		}

		public void RemoveOwnedObject (NetworkObject obj) {
			owned_objects.Remove (obj);
		}

		/// <summary>
		/// Tells the peer that it now is the server, or no longer is.
		/// </summary>
		public void ServerOn () {
			send_to_peer (NetworkMessageType.ServerOn);
		}

		public void ServerOff () {
			send_to_peer (NetworkMessageType.ServerOff);
		}

		void send_to_peer (NetworkMessageType type) {
			var writer = new TpsNetworkWriter ();
			writer.Write (type);
			manager.SendReliable (ID, writer.AsArray ());
		}

        public void Disconnected () {
			if (OnDisconnect != null) {
				OnDisconnect (this);
			}
			// Subscribers are dropped after the one disconnect notification, so later Receive
			// calls reach no one and this object keeps no handlers alive.
			OnReceive = null;
			OnDisconnect = null;
		}
    }
}
