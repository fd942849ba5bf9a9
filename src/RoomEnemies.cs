using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A room's enemies, one per EnemySpawner below it; the mission level brings as many spawners into
	/// play, in their order.
	/// </summary>
	public class RoomEnemies : MonoBehaviour
	{
		public event Action<RoomEnemies, EnemySpawner, Enemy> OnEnemyDestroyed;

		EnemySpawner[] spawners;

		void Awake()
		{
			spawners = GetComponentsInChildren<EnemySpawner>();
			foreach (var spawner in spawners)
				spawner.OnEnemyDestroyed += enemy_destroyed;
		}

		void enemy_destroyed(EnemySpawner spawner, Enemy enemy)
		{
			if (OnEnemyDestroyed != null)
				OnEnemyDestroyed(this, spawner, enemy);
		}

		/// <summary>
		/// Returns how many enemies came; a killed spawner stays killed.
		/// </summary>
		public int Activate(int level)
		{
			int count = 0;
			for (int i = 0; i < spawners.Length && i < level; i++)
			{
				spawners[i].Activate();
				if (spawners[i].SpawnedEnemy != null)
					count++;
			}
			return count;
		}

		public void Deactivate()
		{
			foreach (var spawner in spawners)
				spawner.Deactivate();
		}
	}
}
