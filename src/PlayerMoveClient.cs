/*
 * Drives what a client sees of a player. RpcMove stores the server's position, rotation, velocity
 * and grounded state. Remote copies lose their Rigidbody in Start and then lerp toward the stored
 * pose in Update. Every client moves the camera target ahead along the velocity. FixedUpdate feeds
 * that velocity, in the player's local frame, to the Animator. Each callback returns early when no
 * NetworkClient is active.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	// Basic server player move to sync player position/rotation
	// On server side networking this same as normal but not inheritance from client-side move script
	// Avoid changes this one on client side!
	public class PlayerMoveClient : NetworkBehaviour
	{	
		PlayerMoveServer server;
		
		// Extra movement
		[SerializeField]
		Animator Model;
		[SerializeField]
		Rigidbody Rigidbody;
		[SerializeField]
		Transform CameraTarget;
		[SerializeField]
		float LerpRate = 15;
		[SerializeField]
		float CameraTargetDisplace = 7;
		
		[HideInInspector]
		public bool IsGrounded;

		Transform trans;
		Vector3 CameraTargetOriginalPos;
		
		Vector3 Pos = Vector3.zero;
		Quaternion Rot = Quaternion.identity;
		Vector3 Vel = Vector3.zero;

		
		[ClientCallback]
		void Start ()
		{
			if (!NetworkClient.active) {
				return;
			}
			
			server = GetComponent<PlayerMoveServer> ();
			
			trans = Rigidbody.transform;
			CameraTargetOriginalPos = CameraTarget.localPosition;			

			if (!isLocalPlayer) {
				// Only the local player keeps physics, so on remote copies the rigidbody cannot
				// fight the interpolation in Update.
				Destroy (Rigidbody);
			}
		}
		
		[ClientRpc]
		public void RpcMove (Vector3 Pos, Quaternion Rot, Vector3 Vel, bool IsGrounded)
		{
			this.Pos = Pos;
			this.Rot = Rot;
			this.Vel = Vel;
			this.IsGrounded = IsGrounded;		
		}
		
		


		[ClientCallback]
		void Update ()
		{
			if (!NetworkClient.active) {
				return;
			}
			
			if (!isLocalPlayer) {				
				// With a LerpRate of 15 and a deltaTime of 0.02, t is 0.3, so each frame covers
				// 30% of the remaining distance.
				trans.position = Vector3.Lerp (trans.position, Pos, Time.deltaTime * LerpRate);
				trans.rotation = Quaternion.Lerp (trans.rotation, Rot, Time.deltaTime * LerpRate);
			}
			
			if (isClient) {
				// Leads the camera target by the velocity divided by 7. For example, Vel (7,0,0)
				// puts the target one unit ahead. The fixed 0.05 lerp smooths this per frame, not
				// per unit of time.
				Vector3 target_pos = trans.position + Vel / CameraTargetDisplace;
				
				CameraTarget.position = Vector3.Lerp (CameraTarget.position, target_pos, 0.05f);
			}
		}

		
		
		[ClientCallback]
		void FixedUpdate ()
		{
			if (!NetworkClient.active) {
				return;
			}
						
			// Skips the frame while trans is still unassigned.
			if (trans) {
				// Converting to local space makes z the forward speed and x the sideways speed for
				// the animator.
				Vector3 vel = trans.InverseTransformDirection (Vel);

				Model.SetFloat ("speed", vel.magnitude);
				Model.SetFloat ("direct_speed", vel.z);
				Model.SetFloat ("side_speed", vel.x);
			}
		}
	} // end class
} // end namespace
