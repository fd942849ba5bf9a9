/*
 * Shows a canvas only while the room connection is down. The canvas hangs at DistanceToCamera in
 * front of the spawned camera's direction and is hidden on joining a room. Connect and disconnect
 * events are followed only after the room reports its client ready, since Connection is set only
 * then.
 */
using UnityEngine;

namespace Oblerio
{
	public class ConnectingToServerCanvas : MonoBehaviour
	{
		private Canvas canvas;
		private ClientConnection Connection;
		public float DistanceToCamera = 20f;
		
		void Start()
		{
			canvas = GetComponent<Canvas>();
			FindObjectOfType<CameraSpawn>().OnSpawn(OnCameraSpawn);
			FindObjectOfType<PlayersManager>().OnJoinedToRoom += OnJoinedToGame;
		}
		
		void OnCameraSpawn(PlayerCamera cam)
		{
			transform.SetParent(cam.Direction, false);
			transform.localPosition = new Vector3(0, 0, DistanceToCamera);
			transform.localRotation = Quaternion.identity;
		}
		
		void OnJoinedToGame()
		{
			canvas.enabled = false;
			
			var room = FindObjectOfType<RoomManager>();
			// OnEnable is called by hand here because Unity's own OnEnable ran before Start, while
			// Connection was still null, and subscribed nothing.
			room.OnClientReady(delegate() 
				{
					Connection = room.Connection;
					OnEnable();
				});
		}
		
		void OnEnable()
		{
			if (Connection != null)
			{
				Connection.OnConnect += Connection_OnConnect;
				Connection.OnDisconnect += Connection_OnDisconnect;
			}
		}
		/// <summary>
		/// Removes the same two handlers, so a disabled canvas stops reacting until re-enabled.
		/// </summary>
		void OnDisable()
		{
			if (Connection != null)
			{
				Connection.OnConnect -= Connection_OnConnect;
				Connection.OnDisconnect -= Connection_OnDisconnect;
			}
		}
		
		void Connection_OnConnect()
		{
			canvas.enabled = false;
		}
		void Connection_OnDisconnect()
		{
			canvas.enabled = true;
		}
	}
}
