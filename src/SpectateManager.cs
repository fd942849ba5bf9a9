/*
 * Spectator mode that points the camera at remote players one at a time by enabling their
 * AlignSpectatorCamera. Activate hides the aim, stores a callback and picks a player. While
 * enabled, Update cycles players on Click and leaves on Back. Remote spawns and disconnects from
 * PlayersManager pick a new target when none is set or the watched player left. The camera must
 * have spawned before Activate runs.
 */
using System;
using UnityEngine;

namespace Oblerio {
	public class SpectateManager : MonoBehaviour {
		PlayerInputAction change_player_action;
		PlayerInputAction back_action;
		PlayersManager players;

		int player_index;
		AlignSpectatorCamera aligner;

		Action DisableCallback;

		void Awake () {
			players = GetComponent<PlayersManager> ();
			players.OnRemomePlayerSpawn += Players_OnRemomePlayerSpawn;
			players.OnRemomePlayerDisconnect += Players_OnRemomePlayerDisconnect;

			FindObjectOfType<CameraSpawn> ().OnSpawn (OnCameraSpawn);
		}

		void Start () {
			Debug.Log ("[Spectate] Start ()");
			change_player_action = PlayerInput.GetAction ("Click");
			back_action = PlayerInput.GetAction ("Back");
		}

		PlayerCamera camera;

		void OnCameraSpawn (PlayerCamera cam) {
			camera = cam;
		}

		public void Activate (Action DisableCallback) {
			Debug.Log ("[Spectate] Activate ()");
			enabled = true;
			camera.Aim.gameObject.SetActive (false);
			this.DisableCallback = DisableCallback;
			ChangePlayer ();
		}

		void Deactivate () {
			Debug.Log ("[Spectate] Deactivate ()");
			enabled = false;
			camera.Aim.gameObject.SetActive (true);
			if (aligner != null) {
				aligner.enabled = false;
				aligner = null;
			}
			if (DisableCallback != null) {
				DisableCallback ();
				// Cleared after use, so the callback runs once per activation.
				DisableCallback = null;
			}
		}

		void Update () {
			if (change_player_action.WasPressed) {
				ChangePlayer ();
			}

			if (back_action.WasPressed) {
				Deactivate ();
			}
		}

		void ChangePlayer () {
			if (aligner != null) {
				aligner.enabled = false;
				aligner = null;
			}

			// Advances before choosing and wraps to 0; e.g. with 3 players, index 2 goes to 0, and
			// the first Activate with 2 players picks index 1.
			player_index++;

			if (player_index >= players.Players.Count) {
				player_index = 0;
			}

			Debug.Log ("[Spectate] ChangePlayer: players count - " + players.Players.Count);

			PlayerInfo player = players.Players.GetPlayer(player_index);

			// An empty table leaves no target, so a later remote spawn selects one.
			if (player != null) {
				aligner = player.PlayerBody.GetComponent<AlignSpectatorCamera> ();
				aligner.enabled = true;

				Debug.Log ("[Spectate] Selected player: " + player.Name);
			} else {
				Debug.Log ("[Spectate] ChangePlayer: player == null");
			}
		}

		void Players_OnRemomePlayerSpawn (PlayerInfo player) {
			Debug.Log ("[Spectate] OnRemomePlayerSpawn: " + (aligner == null));
			if (enabled && aligner == null) {
				ChangePlayer ();
			}
		}

		void Players_OnRemomePlayerDisconnect (PlayerInfo player) {
			AlignSpectatorCamera play_aligner = player.PlayerBody.GetComponent<AlignSpectatorCamera> ();
			if (play_aligner == aligner) {
				ChangePlayer ();
			}
		}
	}
}
