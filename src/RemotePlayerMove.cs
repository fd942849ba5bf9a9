/*
 * Eases a remote body each frame toward the latest position and yaw its owner sent. Start seeds
 * both states from the body's own pose and then registers the PlayerPosition handler. The handler
 * shifts the current state into RemotePrev and reads the new one; Update reads only RemoteCurrent.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	/// <summary>
	/// Moves a remote body toward the last position its owner sent.
	/// </summary>
	public class RemotePlayerMove : NetworkComponent
	{
		public class RemoteState
		{
			public Vector3 position;
			public float rotation_y;
		}

		public float LerpRate = 15f;

		[HideInInspector]
		public bool IsGrounded;
		[HideInInspector]
		public RemoteState RemoteCurrent = new RemoteState();
		[HideInInspector]
		public RemoteState RemotePrev = new RemoteState();

		void Start()
		{
			// Without this seed, RemoteCurrent stays at the origin, and Update would pull the body
			// toward (0,0,0) until the first message arrives.
			RemoteCurrent.position = RemotePrev.position = transform.position;
			RemoteCurrent.rotation_y = RemotePrev.rotation_y = transform.rotation.eulerAngles.y;
			net.AddMessageHandler(NetworkMessageType.PlayerPosition, OnPlayerPosition);
		}

		/// <summary>
		/// Layout is position, yaw, grounded, as LocalPlayer sends it.
		/// </summary>
		void OnPlayerPosition(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
		{
			RemotePrev.position = RemoteCurrent.position;
			RemotePrev.rotation_y = RemoteCurrent.rotation_y;
			RemoteCurrent.position = reader.ReadVector3();
			RemoteCurrent.rotation_y = reader.ReadSingle();
			IsGrounded = reader.ReadBoolean();
		}

		void Update()
		{
			// The step closes a fraction of the gap rather than moving at a set speed. At 60 fps
			// with LerpRate 15, t is 0.25, so a quarter of the remaining distance goes each frame.
			// Frames longer than 1/15 s give t above 1, which Lerp clamps, so the body lands on
			// the target.
			transform.position = Vector3.Lerp(transform.position, RemoteCurrent.position, Time.deltaTime * LerpRate);
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, RemoteCurrent.rotation_y, 0f), Time.deltaTime * LerpRate);
		}
	}
}
