/*
 * Keeps a physics box in step across the network. The server runs the rigidbody physics and, every
 * 0.1 seconds, sends its position and rotation to clients through RpcMoveBox. Clients store that
 * pose in server_pos and server_rot and ease the box toward it each frame. ApplyHit pushes the box
 * with an impulse, and only on the server.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	[RequireComponent (typeof (NetworkIdentity))]
	public class NetworkBox : NetworkBehaviour, IHitHandler
	{
		new private Rigidbody rigidbody;


		private float LerpRate = 10.0f;
		private Vector3 server_pos = Vector3.zero;
		private Quaternion server_rot = Quaternion.identity;


		void Awake ()
		{
			rigidbody = GetComponent<Rigidbody> ();

			// Starting from the current pose stops a client from pulling the box toward the origin
			// before the first RPC arrives.
			server_pos = transform.position;
			server_rot = transform.rotation;
		}

		void Start ()
		{
			if (!isServer) {
				// Its only server modify movement of boxes

				rigidbody.useGravity = false;
				// Being kinematic, the client body ignores forces, so only the MovePosition and
				// MoveRotation calls in Update move it.
				rigidbody.isKinematic = true;
			}
		}


		[Server]
		void OnEnable ()
		{
			// Update clients

			StartCoroutine ("update_clients");
		}

		[Server]
		IEnumerator update_clients ()
		{
			// Every 0.1 second updates clients
			while (enabled) {
				yield return new WaitForSeconds (0.1f);

				RpcMoveBox (rigidbody.position, rigidbody.rotation);
			}
		}



		[Server]
		public virtual bool ApplyHit (int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point,
				int amount)
		{
			rigidbody.AddForceAtPosition (direction, point, ForceMode.Impulse);
			return false;
		}

		[ClientRpc (channel = 1)]
		void RpcMoveBox (Vector3 pos, Quaternion rot)
		{
			server_pos = pos;
			server_rot = rot;
		}
			
		[Client]
		void Update ()
		{
			// Clients just interpolate they movement

			if (isServer) {
				// Movement updated by physics
				return;
			}

			// The lerp factor is GameTime.Delta * 10. With a delta of 0.02, t is 0.2, so the box
			// closes 20% of the remaining gap each frame. Lerp clamps t to 1, so any delta of 0.1
			// or more snaps it straight to the server pose.
			rigidbody.MovePosition (Vector3.Lerp (rigidbody.position, server_pos, GameTime.Delta * LerpRate));						
			rigidbody.MoveRotation (Quaternion.Lerp (rigidbody.rotation, server_rot, GameTime.Delta * LerpRate));			
		}
	}
}
