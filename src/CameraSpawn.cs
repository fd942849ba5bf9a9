using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Makes a camera rig from its prefab on Awake. The player's camera comes from the spawner that starts in the
	/// scene; the pause menu's own spawner starts when the menu opens, and it is never the player's.
	/// </summary>
	public class CameraSpawn : PrefabSpawner<PlayerCamera>
	{
		public PlayerCamera Prefab;

		static CameraSpawn player_spawner;
		static List<Action<PlayerCamera>> player_callbacks = new List<Action<PlayerCamera>>();

		void Awake()
		{
			var cam = Instantiate(Prefab);
			cam.transform.SetParent(transform, false);
			Spawned(cam);
		}

		void Start()
		{
			if (GetComponentInParent<PauseMenu>() != null)
				return;
			player_spawner = this;
			var list = player_callbacks.ToArray();
			player_callbacks.Clear();
			foreach (var callback in list)
				OnSpawn(callback);
		}

		public static void OnCameraSpawn(Action<PlayerCamera> callback)
		{
			if (player_spawner != null)
				player_spawner.OnSpawn(callback);
			else
				player_callbacks.Add(callback);
		}
	}
}
