/*
 * Places PlayerBody at a spawn point chosen at random. Start collects the objects tagged
 * SpawnPoint once and spawns immediately. Respawn reuses that same list, and validate logs an
 * error and skips the move when the list is empty.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Oblerio;

namespace Oblerio
{
	public class PlayerSpawnPosition : MonoBehaviour
	{
		[SerializeField]
		Transform PlayerBody;

		GameObject[] points;

		
		void Start ()
		{			
			points = GameObject.FindGameObjectsWithTag ("SpawnPoint");
			
			Respawn (); // local position
		}

		public void Respawn ()
		{									
			if (!validate ()) {
				return;
			}

			// The int overload of Range excludes its upper bound, so with 3 points the index is 0,
			// 1 or 2.
			int spawn_point = UnityEngine.Random.Range (0, points.Length);
			GameObject go = points [spawn_point];
			
			PlayerBody.position = go.transform.position;
			PlayerBody.rotation = go.transform.rotation;
		}


		
		void RpcSpawn (Vector3 pos, Vector3 rot)
		{
			PlayerBody.position = pos;
			// Treats rot as Euler angles in degrees.
			PlayerBody.rotation = Quaternion.Euler (rot);
		}

		bool validate ()
		{
			if (points.Length > 0) {
				return true;
			}

			Debug.LogError ("[PlayerSpawnPosition] no Spawn Points (" + this.gameObject.name + ")");
			return false;
		}

	} // end class
} // end nemespace
