/*
 * Dispatch table from message type to handler. ExecuteHandler reads the leading type byte, then
 * calls the handler with the reader positioned after it plus the raw data; unknown types are only
 * logged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {
    public class NetworkConnectionMessageHandlers : Dictionary<NetworkMessageType, NetworkConnectionMessage> {
		public void ExecuteHandler (NetworkConnection connection, int channel_id, byte[] data) {
			// create reader
			var reader = new NetworkReader (data);
			// read message type
			NetworkMessageType type = reader.ReadMessageType ();
			// execute handler
			if (ContainsKey (type)) {
				this [type] (connection, reader, channel_id, data);
			} else {
				Debug.LogError ("MessageHandlers undefined: " + type);
			}
		}
	}
}
