using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Spawns Survive 1's enemies at its place; each one killed drops a point where it died.
	/// </summary>
	public class Survive01EnemySpawner : MonoBehaviour
	{
		protected SurviveGameSession session;

		protected virtual void Start()
		{
			session = FindObjectOfType<SurviveGameSession>();
		}

		protected void spawn_one(string prefabName)
		{
			var enemy = (Enemy)PoolManager.Pool(prefabName, transform.position, transform.rotation);
			enemy.Destroyed += enemy_destroyed;
		}

		void enemy_destroyed(Enemy enemy)
		{
			enemy.Destroyed -= enemy_destroyed;
			session.DropPoint(enemy.transform.position + enemy.DropPos);
		}
	}
}
