/*
 * Spawns the ClientManager from the resource named ClientManager and passes the instance to
 * callers; when no spawner is found, the callback is dropped.
 */
using System;
using UnityEngine;

namespace Oblerio {

public class ClientManagerSpawner : StaticResourceSpawner<ClientManager> {
	protected override ClientManager Spawn () {
		Resource = "ClientManager";
		return base.Spawn ();
	}

	public static void OnClientManagerSpawn (Action<ClientManager> callback) {
		var spawner = FindObjectOfType<ClientManagerSpawner>();
		if (spawner) {
			spawner.OnSpawn(callback);
		}
	}
}

} // namespace
