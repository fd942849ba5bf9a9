/*
 * Spawns one pooled enemy of the configured type at this object's position while active. It
 * records when that enemy is destroyed so later activations do not spawn again. Deactivating
 * returns a living enemy to the pool without marking it killed.
 */
using UnityEngine;
using System;

namespace Oblerio
{
	public class EnemySpawner : MonoBehaviour
	{
		public EnemyType EnemyType;
		public event Action<EnemySpawner, Enemy> OnEnemyDestroyed;
		[HideInInspector]
		public Enemy SpawnedEnemy;
		[HideInInspector]
		public bool IsKilled;
		[HideInInspector]
		public bool IsActive = true;
		public void Activate()
		{
			IsActive = true;
			Activated();
		}
		public void Deactivate()
		{
			IsActive = false;
			Deactivated();
		}
		protected virtual void Activated()
		{
			if (!IsKilled)
				Spawn();
		}
		protected virtual void Deactivated()
		{
			if (SpawnedEnemy != null)
			{
				// Unhook before releasing so this spawner stops hearing from the enemy it gives
				// back.
				SpawnedEnemy.Destroyed -= EnemyDestroyed;
				SpawnedEnemy.Release();
				SpawnedEnemy = null;
			}
		}
		public void Spawn()
		{
			SpawnedEnemy = (Enemy)PoolManager.Pool(EnemyType.ToString(), transform.position, transform.rotation);
			SpawnedEnemy.Destroyed += EnemyDestroyed;
		}
		void EnemyDestroyed(Enemy enemy)
		{
			// Once set, Activated skips spawning, and nothing here clears it.
			IsKilled = true;
			SpawnedEnemy.Destroyed -= EnemyDestroyed;
			SpawnedEnemy = null;
			if (OnEnemyDestroyed != null)
				OnEnemyDestroyed(this, enemy);
		}
	}
}
