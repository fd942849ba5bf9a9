/*
 * Routes messages that no connection handler claimed to registered network objects, using the
 * Int32 object id that follows the message type. When the client manager spawns, it takes that
 * manager's connection and subscribes to its events. Callbacks queued through OnClientReady run
 * once the client is connected, or at once if it already is. A disconnect reloads the scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio {

public class RoomManager : MonoBehaviour {
	/// Reference to client connection
	[HideInInspector]
	public ClientConnection Connection;

	protected Dictionary<int, NetworkObject> NetworkObjects = new Dictionary<int, NetworkObject>();
	List<System.Action> ClientReadyCallbacks = new List<System.Action>();

	/// <summary>
	/// The callback is queued until connected when no connection is known yet or the connection is
	/// not connected.
	/// </summary>
	public void OnClientReady (System.Action callback) {
		if (Connection == null || Connection.IsConnected == false ) {
			ClientReadyCallbacks.Add(callback);
		}
		else {
			callback();
		}
	}

	void CallClientReadyCallbacks () {
		foreach (Action callback in ClientReadyCallbacks) {
			callback();
		}
		// Cleared after all callbacks have run, so each queued callback runs once.
		ClientReadyCallbacks.Clear();
	}

	void Awake () {
		// On init client manager, get client connection
		ClientManagerSpawner.OnClientManagerSpawn((manager) => {
			Connection = manager.Connection;

			// Set receive handler
			Connection.OnReceive += Conection_OnReceive;

			// Set disconnect handler
			Connection.OnDisconnect += Conection_OnDisconnect;

			if (Connection.IsConnected) {
				CallClientReadyCallbacks();
			}
			else {
				// OnConnect is joined only when not yet connected; OnDestroy still removes it, and
				// removing a handler that was never added has no effect.
				Connection.OnConnect += Connection_OnConnect;
			}
		});
	}

	void OnDestroy () {
		// The connection is set only once the client manager has spawned.
		if (Connection == null) {
			return;
		}
		Connection.OnConnect -= Connection_OnConnect;
		Connection.OnReceive -= Conection_OnReceive;
		Connection.OnDisconnect -= Conection_OnDisconnect;
		Connection = null;
	}

	void Connection_OnConnect () {
		CallClientReadyCallbacks();
	}

	void Conection_OnReceive (NetworkMessageType type, NetworkReader reader, int channel_id, byte[] data) {
		// Every message reaching this method is read as starting with an Int32 object id.
		int oid = reader.ReadInt32();

		if (NetworkObjects.ContainsKey (oid)) {
			NetworkObject no = NetworkObjects[oid];
			NetworkMessageHandlers handlers = no.MessageHandlers;

			// The handler gets null player info, and the cast holds because ClientConnection
			// builds a TpsNetworkReader for every message.
			if (handlers.ContainsKey (type)) {
				// Root player info
				handlers[type](null, type, (TpsNetworkReader)reader );
			}
			else {
				Debug.Log ("NetworkObject don't have handler: (" + oid + ") " + type);
			}
		}
		else {
			// Position messages for unknown objects are skipped silently rather than logged.
			if (type != NetworkMessageType.PlayerPosition &&
				type != NetworkMessageType.BoxPosition) {
				Debug.Log ("NetworkObject not found: (" + oid + ") " + type);
			}
		}
	}

	void Conection_OnDisconnect () {
		Game.ReloadScene();
	}

	/// Add NetworkObject to handler
	public void AddNetworkObject (NetworkObject obj) {
		// If two objects share a UID, the first one registered keeps the slot.
		if (NetworkObjects.ContainsKey (obj.UID) == false) {
			NetworkObjects.Add(obj.UID, obj);
		}
	}

	/// Remove NetworkObject from handler
	public void RemoveNetworkObject (NetworkObject obj) {
		if (NetworkObjects.ContainsKey (obj.UID)) {
			NetworkObjects.Remove (obj.UID);
		}
	}
}

} // namespace
