/*
 * Resets any pickup that hits or enters this volume; both physics callbacks pass the other object
 * to one handler.
 */
using UnityEngine;

namespace Oblerio
{
	public class BoundingArea : MonoBehaviour
	{
		void OnCollisionEnter(Collision collision)
		{
			collided(collision.gameObject);
		}

		void OnTriggerEnter(Collider other)
		{
			collided(other.gameObject);
		}

		void collided(GameObject other)
		{
			// Objects without a BasePickup are ignored.
			var pickup = other.GetComponent<BasePickup>();
			if (pickup != null)
			{
				pickup.Reset();
			}
		}
	}
}
