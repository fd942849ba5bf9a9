using System;
using UnityEngine;
using UnityEngine.Networking;


namespace Oblerio
{
		// Basic server player move to sync player position/rotation
		// On server side networking this same as normal but not inheritance from client-side move script
		// Avoid changes this one on client side!
		public class PlayerMoveInput2 : NetworkBehaviour
		{				
				PlayerMoveServer server;
				public Transform Camera;

				[HideInInspector]
				public Vector2 InputVector;
				bool jump = false; // If jump press state, start from true and stop with next physics step

				[ClientCallback]
				void Start ()
				{
						if (!NetworkClient.active) {
								return;
						}

						// Input is kept only on the local player; remote copies remove this
						// component.
						if (!isLocalPlayer) {
								Destroy (this);
								return;
						}

						server = GetComponent<PlayerMoveServer> ();
				}

				[ClientCallback]
				void Update ()
				{
						if (!NetworkClient.active) {
								return;
						}

						// Latches a press seen in any Update until the next FixedUpdate, so
						// presses between physics steps are not lost.
						if (!jump) {
								jump = Input.GetKeyDown (KeyCode.Space) || Input.GetKeyDown (KeyCode.Joystick1Button1) || Input.GetKeyDown (KeyCode.Joystick1Button2) || Input.GetKeyDown (KeyCode.Joystick1Button3);
						}
				}

				[ClientCallback]
				void FixedUpdate ()
				{
						if (!NetworkClient.active) {
								return;
						}
						InputVector = new Vector2 (Input.GetAxis ("Horizontal"), Input.GetAxis ("Vertical"));

						// Diagonals are clamped to length 1, e.g. (1,1) becomes about
						// (0.707,0.707).
						if (InputVector.magnitude > 1.0f) {
								InputVector.Normalize (); // this not quite correct but usefull enough in some cases
						}
						// Camera axes and yaw are passed so the move is relative to where the
						// player looks.
						server.Move (InputVector, jump, Camera.forward, Camera.right, Camera.up, (Camera.rotation.eulerAngles.y));

						// Cleared after sending so one press makes exactly one jump.
						jump = false;
				}
		} // end class
} // namespace
