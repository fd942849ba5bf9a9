/*
 * Keeps the local player's room and team state and the table of remote players, driven by room
 * messages through net. Once the client is ready, it asks to join a room. The JoinRoom reply
 * stores the room ID. Non-team games then spawn the local player straight into Team1, while team
 * games wait for JoinTeam or AutoJoinTeam. PlayerSpawn messages add remote players,
 * DisconnectRemote removes them, and events report each step to listeners such as the spectator
 * camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Oblerio {
	public class PlayersManager : NetworkComponent {
		[Serializable]
		public class TeamTexture {
			public RoomObjectID TeamID;
			public Texture Texture;
		}

		public class PlayersDictionary : Dictionary <int, PlayerInfo> {
			public PlayerInfo GetPlayer (int index) {
				// Indexes by dictionary enumeration order in O(n); an index past the end, a
				// negative index or an empty table gives null.
				if (index >= Count || Count == 0) return null;
				int i = 0;
				foreach (PlayerInfo pi in Values) {
					if (i == index) return pi;
					i++;
				}
				return null;
			}
		}

		[HideInInspector]
		public RoomManager Manager;

		[HideInInspector]
		public LocalPlayer LocalPlayer;

		/// <summary>
		/// The initial value is sent as is in the first join request; the JoinRoom reply overwrites
		/// it.
		/// </summary>
		[HideInInspector]
		public int RoomId = -1;

		public RoomType JoinGameType = RoomType.DeathMatch;

		[HideInInspector]
		public RoomObjectID TeamID;

		public bool TeamBased;

		public GameObject RemotePlayerPrefab;

		public TeamTexture[] TeamTextures;

		public PlayersDictionary Players = new PlayersDictionary ();

		public event System.Action OnJoinedToRoom;

		public event System.Action OnLocalPlayerSpawn;
		public event System.Action<PlayerInfo> OnRemomePlayerSpawn;
		public event System.Action<PlayerInfo> OnRemomePlayerDisconnect;

		protected virtual void Start () {
			Manager = net.manager;
			Manager.OnClientReady (OnClientReady);
			Game.OnChangeScene += Game_OnChangeScene;
			net.AddMessageHandler (NetworkMessageType.JoinRoom, OnJoinRoom);
			net.AddMessageHandler (NetworkMessageType.PlayerSpawn, OnPlayerSpawn);
			net.AddMessageHandler (NetworkMessageType.DisconnectRemote, OnDisconnectRemote);
		}

		private void Game_OnChangeScene () {
			// Unsubscribes itself, so LeaveRoom is sent only for the first scene change after
			// Start.
			Game.OnChangeScene -= Game_OnChangeScene;

			var writer = net.InitWriter (NetworkMessageType.LeaveRoom);
			net.SendReliable (writer);
		}

		private void OnClientReady () {
			var writer = net.InitWriter (NetworkMessageType.JoinRoom);
			// Field order: room type, room ID, team ID.
			writer.Write (JoinGameType);
			writer.Write (RoomId);
			writer.Write (TeamID);
			net.SendReliable (writer);
		}

		private void OnJoinRoom (PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader) {
			// Once a local player exists, further JoinRoom replies are ignored.
			if (LocalPlayer != null) return;

			RoomId = reader.ReadInt32 ();
			Debug.Log ("OnJoinRoom: " + RoomId);

			if (OnJoinedToRoom != null) {
				OnJoinedToRoom ();
			}

			if (!TeamBased) {
				JoinTeam (RoomObjectID.Team1);
			}
		}

		/// <summary>
		/// Counts only remote players, and each remote body must carry a TeamPlayer. A tie goes to
		/// Team2: e.g. 2 and 2 gives Team2, while 1 and 2 gives Team1.
		/// </summary>
		public void AutoJoinTeam () {
			int team1Count = 0;
			int team2Count = 0;

			foreach (PlayerInfo pi in Players.Values) {
				TeamPlayer tp = pi.PlayerBody.GetComponent<TeamPlayer> ();
				if (tp.TeamID == RoomObjectID.Team1) {
					team1Count++;
				} else {
					team2Count++;
				}
			}

			if (team1Count < team2Count) {
				JoinTeam (RoomObjectID.Team1);
			} else {
				JoinTeam (RoomObjectID.Team2);
			}
		}

		public void JoinTeam (RoomObjectID team_id) {
			LocalPlayer = PlayerBodySpawn.Spawn ();
			// Uses the client ID as the local body's network UID, which the PlayerSpawn message
			// below carries.
			LocalPlayer.net.UID = Manager.Connection.ClientID;

			if (TeamBased) {
				// team player
				TeamID = team_id;
				LocalPlayer.Team.TeamID = TeamID;
				ApplyTeamColor (LocalPlayer.GetComponent<TeamPlayer> (), TeamID);
			}

			if (OnLocalPlayerSpawn != null) {
				OnLocalPlayerSpawn ();
			}

			var writer = net.InitWriter (NetworkMessageType.PlayerSpawn);
			writer.Write (LocalPlayer.net.UID);
			writer.Write (LocalPlayer.transform.position);
			// The team is sent even when the game is not team based.
			writer.Write (team_id);
			net.SendReliable (writer);

			PoolManager.Pool ("PlayerSpawnFX", LocalPlayer.transform.position, Quaternion.identity);

			Debug.Log ("OnJoinGame: " + LocalPlayer.net.UID);
		}

		void ApplyTeamColor (TeamPlayer team_player, RoomObjectID team_id) {
			foreach (TeamTexture tt in TeamTextures) {
				// Every matching entry is applied, so with duplicates the last one wins; with
				// none, the renderers keep their texture.
				if (tt.TeamID == team_id) {
					foreach (Renderer r in team_player.BodyRenders) {
						// Renderer.material gives each renderer its own material instance, so only
						// this player is retextured.
						r.material.mainTexture = tt.Texture;
					}
				}
			}
		}

		private void OnPlayerSpawn (PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader) {
			// Read order must match the message: ID, name, UID, position, Y rotation, grounded,
			// then team ID only for team games.
			int remote_id = reader.ReadInt32 ();
			string remote_name = reader.ReadString ();
			int remote_uid = reader.ReadInt32 ();
			Vector3 remote_position = reader.ReadVector3 ();
			float remote_rotation = reader.ReadSingle ();
			bool remote_grounded = reader.ReadBoolean ();

			// Spawn FX
			PoolManager.Pool ("PlayerSpawnFX", remote_position, Quaternion.identity);

			// create PlayerInfo
			PlayerInfo rpi = new PlayerInfo ();
			rpi.ID = remote_id;
			rpi.Name = remote_name;
			// Add throws if this ID is already in the table.
			Players.Add (rpi.ID, rpi);

			// Spawn player
			var remote_player_go = Instantiate (RemotePlayerPrefab);
			var remote_player_move = remote_player_go.GetComponent<RemotePlayerMove> ();
			remote_player_move.net.UID = remote_uid;
			remote_player_move.transform.position = remote_position;
			remote_player_move.transform.rotation = Quaternion.Euler (0.0f, remote_rotation, 0.0f);
			remote_player_move.IsGrounded = remote_grounded;

			rpi.PlayerBody = remote_player_move.net;

			if (TeamBased) {
				TeamPlayer tp = rpi.PlayerBody.GetComponent<TeamPlayer>();
				// read team_id
				tp.TeamID = reader.ReadRoomObjectID ();
				ApplyTeamColor (rpi.PlayerBody.GetComponent<TeamPlayer> (), tp.TeamID);
			}

			if (OnRemomePlayerSpawn != null) {
				OnRemomePlayerSpawn (rpi);
			}

			Debug.Log ("Remote: " + rpi.ID + " | " + rpi.Name + " | " + remote_uid);
		}

		private void OnDisconnectRemote (PlayerInfo pi, NetworkMessageType type, UnityEngine.Networking.NetworkReader reader) {
			int remote_id = reader.ReadInt32 ();

			if (Players.ContainsKey (remote_id)) {
				PlayerInfo rpi = Players [remote_id];
				// Removed before the event fires, so listeners see the updated table.
				Players.Remove (remote_id);

				if (rpi.PlayerBody != null) {
					// remove player body
					Destroy (rpi.PlayerBody.gameObject);
				}

				if (OnRemomePlayerDisconnect != null) {
					OnRemomePlayerDisconnect (rpi);
				}

				Debug.Log ("OnDisconnectRemote: (" + remote_id + ") " + rpi.Name);
			} else {
				Debug.Log ("OnDisconnectRemote: (" + remote_id + ") PLAYER NOT FOUND");
			}
		}
	}
}
