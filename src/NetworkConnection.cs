using System;

namespace Oblerio {
	/// <summary>
	/// One peer link on a NetworkSocket, identified by the transport connection ID.
	/// </summary>
	public class NetworkConnection : PlayerInfo {
		public NetworkSocket Socket;
		public int Port;
		public string Address;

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

        /// <summary>
        /// Handlers are cleared after the disconnect event so the closed connection holds no
        /// subscribers.
        /// </summary>
        public void Disconnected () {
			if (OnDisconnect != null) {
				OnDisconnect (this);
			}
			OnReceive = null;
			OnDisconnect = null;
		}
    }
}
