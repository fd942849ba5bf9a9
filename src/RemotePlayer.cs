using Oblerio;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio {
	public class RemotePlayer : Player, IHitHandler {
		public PlayerInfo PlayerInfo;
		public Text NameText;
		public Transform NameCanvasRoot;

		PlayerHitMarker hit_marker;

		Transform PlayerCameraTransform;

		RemotePlayerMove move;

		void Start () {
			hit_marker = GetComponent<PlayerHitMarker> ();
			move = GetComponent<RemotePlayerMove> ();

			net.AddMessageHandler (NetworkMessageType.PlayerRespawn, OnPlayerRespawn);
			net.AddMessageHandler (NetworkMessageType.ApplyHit, OnApplyHit);

			FindObjectOfType<CameraSpawn> ().OnSpawn (OnPlayerCameraSpawn);
		}

		void OnPlayerCameraSpawn (PlayerCamera cam) {
			PlayerCameraTransform = cam.Direction;
		}

		void Update () {
			if (PlayerCameraTransform != null) {
				// Using the camera's up as world up keeps the label level with the camera's roll.
				NameCanvasRoot.LookAt (
					PlayerCameraTransform.position,
					PlayerCameraTransform.rotation * Vector3.up
				);
			}
		}

		public bool ApplyHit (int source_id, HitSourceType source_type, Vector3 source, Vector3 direction, Vector3 point, int amount) {
			if (source_type != HitSourceType.PlayerShoot) {
				return false;
			}

			// show hit marker
			var writer = net.InitWriter (NetworkMessageType.ApplyHit);
			writer.Write (source_id);
			writer.Write ((int)source_type);
			writer.Write (source);
			writer.Write (direction);
			writer.Write (point);
			writer.Write (amount);
			net.SendReliable (writer.AsArray ());
			hit_marker.Hit ();
			// Returns false on both paths; the hit is only forwarded, not applied here.
			return false;
		}

		void OnPlayerRespawn (PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader) {
			transform.position = reader.ReadVector3 ();
			// Both interpolation endpoints are set so movement does not blend from the old
			// position.
			move.RemoteCurrent.position = transform.position;
			move.RemotePrev.position = transform.position;
			gameObject.SetActive (true);
		}

		void OnApplyHit (PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader) {
			hit_marker.Hit ();
		}
	}
}
