using System;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A pooled pickup: the player's body (its collider is tagged "Player") collects it by touching it.
	/// </summary>
	public class BasePickup : PoolObject
	{
		public event Action<BasePickup> OnPickuped;

		Vector3 start_position;
		Quaternion start_rotation;

		protected override void OnEnable()
		{
			base.OnEnable();
			start_position = transform.position;
			start_rotation = transform.rotation;
		}

		void OnTriggerEnter(Collider other)
		{
			if (!other.CompareTag("Player"))
				return;

			if (OnPickuped != null)
				OnPickuped(this);
			Release();
		}

		/// <summary>
		/// Back where it was placed, at rest.
		/// </summary>
		public void Reset()
		{
			transform.position = start_position;
			transform.rotation = start_rotation;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
	}

	public class PointPickup : BasePickup
	{
	}
}
