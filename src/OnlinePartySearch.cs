/*
 * After three seconds, if still enabled, connects the sibling ServerConnection to the configured
 * server, and retries AutoReconnectInterval seconds after each disconnect when that interval is
 * above zero.
 */
using System.Collections;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {
public class OnlinePartySearch : MonoBehaviour {
	/// Reconnect interval if 0 then no reconnect if any
	/// Reconnect interval when disconnected in seconds
	public float AutoReconnectInterval;

	ServerConnection connection;
	
	IEnumerator Start () {
		yield return new WaitForSeconds(3f);
		if (enabled) {
			connection = GetComponent<ServerConnection>();
			connection.OnDisconnected += Connection_OnDisconnected;
			Connect();
		}
	}

	void Connect () {
		if (connection.connecting || connection.connected) {
			return;
		}
		connection.Connect (Config.ServerIP, Config.ServerPort);
	}

	void Connection_OnDisconnected () {
		if (AutoReconnectInterval > 0) {
			// Called by name, so renaming Connect breaks the retry.
			Invoke ("Connect", AutoReconnectInterval);
		}
	}
}

} // namespace
