using System.Collections;
using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The body this device plays: its team, weapons, movement and health, and the player's camera.
	/// </summary>
	public class LocalPlayer : Player
	{
		[HideInInspector]
		public TeamPlayer Team;
		[HideInInspector]
		public WeaponManagerLocal Shoot;
		[HideInInspector]
		public PlayerClientMove Move;
		[HideInInspector]
		public PlayerHealth Health;

		public string PlayerName;

		protected override void Awake()
		{
			base.Awake();
			Team = GetComponent<TeamPlayer>();
			Shoot = GetComponent<WeaponManagerLocal>();
			Move = GetComponent<PlayerClientMove>();
			Health = GetComponent<PlayerHealth>();
			PlayerName = SystemInfo.deviceModel;
			uid = new NetUid();

			CameraSpawn.OnCameraSpawn(OnCameraSpawn);
		}

		void Start()
		{
			if (net.manager != null)
			{
				StartCoroutine(send_position());
				net.AddMessageHandler(NetworkMessageType.ApplyHit, OnApplyHit);
			}
			if (net.peers != null)
				net.peers.OnConnection += send_spawn;
		}

		/// <summary>
		/// On a peer-to-peer network each new peer gets this body as PlayerSpawn: uid, start time, device, position.
		/// </summary>
		void send_spawn(NetworkManager peers, NetworkConnection cn)
		{
			var writer = new TpsNetworkWriter();
			writer.Write(NetworkMessageType.PlayerSpawn);
			writer.Write(uid);
			writer.Write(peers.StartTime);
			writer.Write(PlayerName);
			writer.Write(transform.position);
			peers.SendReliable(cn.ID, writer.AsArray());
		}

		/// <summary>
		/// In a room the body's position goes to the other players 20 times a second.
		/// </summary>
		IEnumerator send_position()
		{
			var wait = new WaitForSeconds(0.05f);
			while (true)
			{
				yield return wait;
				var writer = net.InitWriter(NetworkMessageType.PlayerPosition);
				writer.Write(transform.position);
				writer.Write(transform.rotation.eulerAngles.y);
				writer.Write(Move != null && Move.IsGrounded);
				net.SendUnReliable(writer.AsArray());
			}
		}

		/// <summary>
		/// A hit that another player's copy of this body took, in the layout RemotePlayer sends it.
		/// </summary>
		void OnApplyHit(PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader)
		{
			Health.ApplyHit(reader.ReadInt32(), (HitSourceType)reader.ReadInt32(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadInt32());
		}

		void OnCameraSpawn(PlayerCamera cam)
		{
			Camera = cam;
		}

		public void HideBody()
		{
			foreach (var r in GetComponentsInChildren<Renderer>())
				r.enabled = false;
		}
	}
}
