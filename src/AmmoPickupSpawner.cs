using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Puts an ammo pickup at its place; collecting it gives the player's weapons AmmoCount rounds.
	/// </summary>
	public class AmmoPickupSpawner : MonoBehaviour
	{
		public string PickupPrefabName = "AmmoPickup";
		public int AmmoCount = 100;

		public event Action<AmmoPickupSpawner> OnPickuped;

		protected BasePickup pickup;

		protected virtual void Start()
		{
			spawn();
		}

		protected void spawn()
		{
			pickup = (BasePickup)PoolManager.Pool(PickupPrefabName, transform.position, transform.rotation);
			pickup.OnPickuped += pickuped;
		}

		void pickuped(BasePickup p)
		{
			p.OnPickuped -= pickuped;
			pickup = null;
			FindObjectOfType<WeaponManagerLocal>().AddAmmo(AmmoCount);
			Pickuped();
		}

		protected virtual void Pickuped()
		{
			if (OnPickuped != null)
				OnPickuped(this);
		}
	}

	/// <summary>
	/// Also puts a new pickup out whenever the player's weapons run empty.
	/// </summary>
	public class AmmoPickupSpawnerOnEmpty : AmmoPickupSpawner
	{
		public new event Action<AmmoPickupSpawnerOnEmpty> OnPickuped;

		protected override void Start()
		{
			base.Start();
			FindObjectOfType<PlayerBodySpawn>().OnSpawn((body) => ((LocalPlayer)body).Shoot.OnAmmoCountChanged += ammo_changed);
		}

		void ammo_changed(WeaponManagerLocal weapons, int diff)
		{
			if (weapons.AmmoCount == 0 && pickup == null)
				spawn();
		}

		protected override void Pickuped()
		{
			if (OnPickuped != null)
				OnPickuped(this);
		}
	}
}
