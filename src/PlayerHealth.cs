using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The local player's health; hits take from it, and reaching zero is the player's death.
	/// </summary>
	public class PlayerHealth : MonoBehaviour, IHitHandler
	{
		public int MaxHealth = 10;

		[HideInInspector]
		public int Health;

		/// <summary>
		/// The instance id of what killed the player.
		/// </summary>
		public event Action<int> OnDead;

		void Awake()
		{
			Health = MaxHealth;
		}

		public void AddHealth(int amount)
		{
			Health += amount;
		}

		public bool ApplyHit(int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount)
		{
			if (Health <= 0)
				return false;

			Health -= amount;
			if (Health <= 0 && OnDead != null)
				OnDead(source_id);
			return true;
		}
	}
}
