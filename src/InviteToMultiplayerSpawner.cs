/*
 * Spawns the InviteToMultiplayer resource as soon as this object wakes.
 */
using UnityEngine;

namespace Oblerio {
public class InviteToMultiplayerSpawner : ResourceSpawner<InviteToMultiplayer> {
	void Awake () {
		Resource = "InviteToMultiplayer";
		Spawn ();
	}
}
}
