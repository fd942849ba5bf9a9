/*
 * Waits for the first pickup from the AmmoPickupSpawner on the same object, then activates every
 * non-null ActivateGameObjects entry and deactivates itself. Later pickups are ignored because the
 * handler unsubscribes.
 */
using UnityEngine;

namespace Oblerio
{
	public class SurviveMissionStart : MonoBehaviour
	{
		public GameObject[] ActivateGameObjects;

		void Start()
		{
			var spawner = GetComponent<AmmoPickupSpawner>();
			spawner.OnPickuped += HandleOnPickuped;
		}

		void HandleOnPickuped(AmmoPickupSpawner spawner)
		{
			spawner.OnPickuped -= HandleOnPickuped;
			foreach (var o in ActivateGameObjects)
			{
				if (o != null)
				{
					o.SetActive(true);
				}
			}
			gameObject.SetActive(false);
		}

	}
}
