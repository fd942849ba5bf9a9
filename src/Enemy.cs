using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A pooled enemy: hits take its Health, and at zero it leaves its death effect, raises Destroyed and
	/// goes back to the pool. Release alone is no kill.
	/// </summary>
	public class Enemy : PoolObject, IHitHandler
	{
		public int Health = 1;
		public string DeathPrefabName;

		/// <summary>
		/// Where its point drops, from its position.
		/// </summary>
		public Vector3 DropPos;

		public event Action<Enemy> Destroyed;

		int health;

		protected override void OnEnable()
		{
			base.OnEnable();
			health = Health;
		}

		public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount)
		{
			if (health <= 0)
				return false;

			health -= amount;
			if (health <= 0)
			{
				PoolManager.Pool(DeathPrefabName, transform.position, transform.rotation);
				if (Destroyed != null)
					Destroyed(this);
				Release();
			}
			return true;
		}
	}
}
