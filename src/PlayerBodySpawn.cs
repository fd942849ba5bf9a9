using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Makes the local player's body at this spawner: at the start, or in a room when the room is joined.
	/// </summary>
	public class PlayerBodySpawn : PrefabSpawner<Player>
	{
		public LocalPlayer Prefab;

		void Start()
		{
			if (FindObjectOfType<PlayersManager>() == null)
				Spawn();
		}

		public static LocalPlayer Spawn()
		{
			var spawner = FindObjectOfType<PlayerBodySpawn>();
			var player = Instantiate(spawner.Prefab);
			player.transform.position = spawner.transform.position;
			player.transform.rotation = spawner.transform.rotation;
			spawner.Spawned(player);
			return player;
		}
	}
}
