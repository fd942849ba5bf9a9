/*
 * Drives the game's networked client code against an in-process RoomServer and, in some tests,
 * against a second raw NetworkSocket that speaks the client protocol by hand. The constructor
 * points the transport, the broadcasts and Config at one loopback address and registers a
 * ClientManager prefab. Dispose puts the defaults back and clears the static handlers the game
 * leaves set. Tests move time only through Step, which pumps the engine host, then the server,
 * then the peer. Until repeats Step until a condition holds. Connect and Arena build the scenes,
 * and JoinPeer, PeerSend and PeerRead let assertions read the bytes the peer received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Oblerio.Tests
{
	/// The room client against the room server stand-in, in-process on 127.0.0.4.
	public class RoomTests : EngineTest
	{
		/// <summary>
		/// Null until StartServer runs, so Step skips it. Tests that stop the server call
		/// StartServer again, which makes a new instance.
		/// </summary>
		RoomServer server;
		/// <summary>
		/// Set by the ClientManagerSpawner callback registered in Connect.
		/// </summary>
		ClientConnection client;
		/// <summary>
		/// Set when the scene builder returned by Arena runs.
		/// </summary>
		PlayersManager players;
		/// <summary>
		/// Set only by JoinPeer.
		/// </summary>
		NetworkSocket peer;
		/// <summary>
		/// Every payload the peer receives, in arrival order. PeerRead takes the first match by
		/// type byte, so an earlier message of a type hides any later one of that type.
		/// </summary>
		readonly List<byte[]> peer_got = new List<byte[]> ();
		/// <summary>
		/// Every host log line of this test. ServerLogged and the health report count match against
		/// it.
		/// </summary>
		readonly List<string> logged = new List<string> ();

		public RoomTests ()
		{
			NetworkTransport.BindAddress = Config.ServerIP = "127.0.0.4";
			NetworkTransport.BroadcastAddresses = new List<string> { "127.0.0.4" };
			Host.Logged += logged.Add;
			// -1 marks "not yet heard from the server", so a test can wait for the real count, as
			// the invite test waits for 0.
			ClientManager.OnlineClientsCount = ClientManager.OnlinePlayersCount = -1;
			Host.Prefab ("ClientManager", go => {
				var connection = go.AddComponent<ClientConnection> ();
				// A 1 s reconnect interval keeps the waits short in the reconnect and lost-server
				// tests.
				connection.ReconnectInterval = 1f;
				go.AddComponent<ClientManager> ().Connection = connection;
			});
		}

		public override void Dispose ()
		{
			// Removed before the reset, so this instance's list takes no more lines.
			Host.Logged -= logged.Add;
			// The ClientManager lives as long as the game and never unsubscribes.
			typeof (Game).GetField ("OnChangeScene", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, null);
			// Static callbacks set by a test would otherwise fire into the next test's objects.
			ClientManager.OnlineClientsCountChanged = null;
			ClientManager.OnInviteToMultiplayer = null;
			base.Dispose ();
			// Restored after base.Dispose, so the reset still runs with this test's addresses in
			// place.
			NetworkTransport.BindAddress = Config.ServerIP = "127.0.0.1";
			NetworkTransport.BroadcastAddresses = new List<string> { "127.0.0.1" };
		}

		void StartServer ()
		{
			server = new RoomServer ();
			server.Start ();
		}

		/// A frame of the game, then of the server and the peer; the sleep lets the link move.
		void Step (int frames = 1)
		{
			// Order per frame: the game, then the server, then the peer. The null checks let Step
			// run before StartServer or JoinPeer.
			for (int i = 0; i < frames; i++)
			{
				Host.Frames (1);
				server?.Update ();
				peer?.Update ();
				Thread.Sleep (1);
			}
		}

		void Until (Func<bool> done, int frames = 600)
		{
			// The condition is checked before each step, so a condition that already holds runs no
			// frame. After the budget the assertion fails the test instead of letting it hang.
			for (int i = 0; i < frames && !done (); i++)
				Step ();
			Assert.True (done ());
		}

		bool ServerLogged (string text)
		{
			// Only lines with the "RoomServer:" prefix count, so a client line with the same
			// ending does not satisfy a server check.
			return logged.Any (line => line.StartsWith ("RoomServer:") && line.EndsWith (text));
		}

		/// Loads a scene with the ClientManagerSpawner, starts the server once the client listens, waits for the client id.
		void Connect (string scene, Action build = null)
		{
			Host.AddScene (scene, () => {
				Object ("ClientManagerSpawner").AddComponent<ClientManagerSpawner> ();
				build?.Invoke ();
			});
			Host.LoadScene (scene);
			// The Until below reads client, so the spawned manager's connection must arrive within
			// the first steps.
			ClientManagerSpawner.OnClientManagerSpawn (manager => client = manager.Connection);
			Step ();
			// The server starts one frame after the scene loads, so the client is already running
			// when the server comes up.
			StartServer ();
			Until (() => client.IsConnected);
		}

		static T[] Parts<T> (GameObject go, int count) where T : Component
		{
			// Adds count children named Part0, Part1 and so on under go, each with one new T. For
			// example, count 2 gives Part0 and Part1.
			return Enumerable.Range (0, count).Select (i => Object ("Part" + i, go.transform).AddComponent<T> ()).ToArray ();
		}

		/// A room scene as the multiplayer levels have it: room manager, session with PlayersManager, body and camera spawners.
		Action Arena (bool team_based = false, Action build = null)
		{
			// Registered with no setup. The shots test counts "Hit" instances by their pool name.
			Host.Prefab ("PlayerSpawnFX", null);
			Host.Prefab ("Hit", null);
			// One clip shared by every weapon's shoot and empty sounds.
			var clip = new[] { new AudioClip () };
			var camera = Host.Prefab ("PlayerCamera", go => {
				var cam = go.AddComponent<PlayerCamera> ();
				cam.Direction = cam.Aim = go.transform;
			});
			// The local body, which PlayerBodySpawn receives through its LocalPlayer component.
			var body = Host.Prefab ("LocalBody", go => {
				go.AddComponent<NetworkObject> ();
				go.AddComponent<TeamPlayer> ().BodyRenders = Parts<Renderer> (go, 1);
				go.AddComponent<PlayerHealth> ();
				go.AddComponent<LocalPlayer> ();
			});
			// The children's names are the keys the shots test uses in
			// WeaponManagerRemote.Weapons. Shootgun gets two traces, one for each pellet the test
			// sends.
			var weapons = Host.Prefab ("Weapons", go => {
				Object ("AssaultRifle", go.transform).AddComponent<AssaultRifle> ().BulletTrace = Parts<LineRenderer> (go, 1)[0];
				var heavy = Object ("HeavyRifle", go.transform).AddComponent<HeavyRifle> ();
				heavy.BulletTrace = Parts<LineRenderer> (go, 1)[0];
				heavy.Particles = heavy.gameObject.AddComponent<ParticleSystem> ();
				Object ("Shootgun", go.transform).AddComponent<Shootgun> ().BulletTraces = Parts<LineRenderer> (go, 2);
				// Runs after all three weapons exist, so each one gets the clip and the "Hit"
				// prefab name.
				foreach (var weapon in go.GetComponentsInChildren<BaseWeapon> ())
				{
					weapon.ShootSounds = weapon.EmptySounds = clip;
					weapon.HitPrefabName = "Hit";
				}
			});
			var remote = Host.Prefab ("RemoteBody", go => {
				go.AddComponent<NetworkObject> ();
				go.AddComponent<TeamPlayer> ().BodyRenders = Parts<Renderer> (go, 1);
				go.AddComponent<RemotePlayerMove> ();
				var marker = Object ("Marker", go.transform);
				// The marker starts inactive, so the test can see ApplyHit turn it on.
				marker.SetActive (false);
				go.AddComponent<PlayerHitMarker> ().Marker = marker;
				go.AddComponent<RemotePlayer> ().NameCanvasRoot = go.transform;
				var shots = go.AddComponent<WeaponManagerRemote> ();
				shots.WeaponsPrefab = weapons;
				// The shots test checks this AudioSource's played clips and this Light's enabled
				// state.
				shots.AudioSource = go.AddComponent<AudioSource> ();
				shots.MuzleFlashLight = go.AddComponent<Light> ();
			});
			// The prefabs above are registered at call time. The room itself is returned as a
			// builder, so Connect can run it inside the scene's AddScene callback.
			return () => {
				Object ("Room").AddComponent<RoomManager> ();
				var session = Object ("Session");
				// GameSession is the same id the peer puts in its JoinRoom, PlayerSpawn and
				// LeaveRoom messages.
				session.AddComponent<NetworkObject> ().ID = RoomObjectID.GameSession;
				players = session.AddComponent<PlayersManager> ();
				players.RemotePlayerPrefab = remote;
				players.TeamBased = team_based;
				// Index 0 is Team1 and index 1 is Team2, the order the auto-join test relies on.
				players.TeamTextures = new[] { RoomObjectID.Team1, RoomObjectID.Team2 }
					.Select (team => new PlayersManager.TeamTexture { TeamID = team, Texture = new Texture () }).ToArray ();
				session.AddComponent<TeamPlayerSpawnManager> ();
				Object ("BodySpawn").AddComponent<PlayerBodySpawn> ().Prefab = body.GetComponent<LocalPlayer> ();
				Object ("CameraSpawn").AddComponent<CameraSpawn> ().Prefab = camera.GetComponent<PlayerCamera> ();
				build?.Invoke ();
			};
		}

		/// A second client on the transport, speaking the client protocol: it says who it is, joins the room and spawns.
		int JoinPeer (Vector3 position, RoomObjectID team = RoomObjectID.Team1)
		{
			// Replaces any earlier peer. Step pumps only the latest one.
			peer = new NetworkSocket ();
			peer.OnConnection += link => link.OnReceive += (l, channel, data) => peer_got.Add (data.ToArray ());
			peer.Start ();
			peer.Connect (Config.ServerIP, Config.ServerPort);
			// PeerSend uses the first connection, so it waits for exactly one before sending.
			Until (() => peer.Connections.Count == 1);
			// Name "Peer" and scene "Arena". The first int of the server's ClientInfo reply is the
			// id given to the peer.
			PeerSend (NetworkMessageType.ClientInfo, "1.0", "Peer", -1, -1L, "Arena");
			int id = PeerRead (NetworkMessageType.ClientInfo).ReadInt32 ();
			PeerSend (NetworkMessageType.JoinRoom, RoomObjectID.GameSession, (byte)RoomType.DeathMatch, -1, team);
			// The returned id is the key under which PlayersManager.Players holds the peer's
			// player.
			PeerSend (NetworkMessageType.PlayerSpawn, RoomObjectID.GameSession, id, position, team);
			return id;
		}

		void PeerSend (NetworkMessageType type, params object[] values)
		{
			// RoomServer.Message builds the bytes, which go on the reliable channel of the peer's
			// first connection.
			peer.Connections.Values.First ().Send (peer.ReliableChannelID, RoomServer.Message (type, values));
		}

		/// Waits for the peer's first message of that type; the reader stands past the type.
		NetworkReader PeerRead (NetworkMessageType type)
		{
			// The first byte of each payload is the message type.
			Until (() => peer_got.Any (data => data[0] == (byte)type));
			var reader = new NetworkReader (peer_got.First (data => data[0] == (byte)type));
			reader.ReadByte ();
			return reader;
		}

		[Fact]
		public void ClientFindsTheServerByBroadcastAndReconnectsAfterPause ()
		{
			Connect ("Lobby");
			// Found by the broadcast, before the 3 s fallback to Config's address.
			Assert.True (Time.time < 3f);
			// Captured to show that the reconnect keeps the same client id.
			int id = client.ClientID, drops = 0;
			client.OnDisconnect += () => drops++;
			var broadcast_sizes = new List<int> ();
			client.Socket.OnBroadcast += (address, port, data) => broadcast_sizes.Add (data.Length);

			// Pausing the host drops the link. After 30 steps exactly one disconnect was seen, and
			// the server logged it.
			Host.Pause (true);
			Step (30);
			Assert.Equal (1, drops);
			// The client comes back by itself, using the 1 s reconnect interval from the prefab.
			Until (() => client.IsConnected);
			Assert.Equal (id, client.ClientID);
			Assert.True (ServerLogged ("disconnected"));
			// The server's broadcast carries no payload, and none is made up from the receive buffer.
			Until (() => broadcast_sizes.Count > 0, 1500);
			Assert.Equal (0, broadcast_sizes[0]);
		}

		[Fact]
		public void AFallbackConnectThatFailsLeavesTheClientToTheNextBroadcast ()
		{
			// With an empty address the 3 s fallback connect fails. The server starts only after
			// 3.5 s, so only a later broadcast can connect the client.
			Config.ServerIP = "";
			Host.Scene (() => Object ("ClientManagerSpawner").AddComponent<ClientManagerSpawner> ());
			ClientManagerSpawner.OnClientManagerSpawn (manager => client = manager.Connection);
			// Host.Run moves time without Step, so neither server nor peer is pumped here.
			Host.Run (3.5f);
			StartServer ();
			Until (() => client.IsConnected);
		}

		[Fact]
		public void CountsInvitesAndSceneNoticesReachTheServerAndBack ()
		{
			var counts = new List<int> ();
			string invite = null;
			// Records each count change. After connecting the list holds exactly one value, 1.
			ClientManager.OnlineClientsCountChanged = counts.Add;
			ClientManager.OnInviteToMultiplayer = (inviter, state, room) => invite = inviter + " " + state + " " + room;
			// An empty Arena scene, so ChangeScene can load it without a room.
			Host.AddScene ("Arena", () => { });
			Connect ("Lobby");
			Until (() => ClientManager.OnlinePlayersCount == 0);
			Assert.Equal (new[] { 1 }, counts);

			// Inviter 7, state 1 as a byte, room 42L. The handler joins them with spaces, which
			// gives "7 1 42".
			server.Send (client.ClientID, NetworkMessageType.InviteToMultiplayer, 7, (byte)1, 42L);
			Until (() => invite != null);
			Assert.Equal ("7 1 42", invite);

			// The scene change reaches the server as LoadScene and SceneLoaded, logged with the
			// client id in front.
			Game.ChangeScene ("Arena");
			Until (() => ServerLogged (client.ClientID + " SceneLoaded Arena"));
			Assert.True (ServerLogged (client.ClientID + " LoadScene"));
		}

		[Fact]
		public void TwoClientsInOneRoomSeeEachOtherSpawnMoveAndLeave ()
		{
			// An empty Lobby scene for the final ChangeScene.
			Host.AddScene ("Lobby", () => { });
			Connect ("Arena", Arena ());
			Until (() => players.LocalPlayer != null);
			// The local body's UID is the client id.
			Assert.Equal (client.ClientID, players.LocalPlayer.net.UID);

			int id = JoinPeer (new Vector3 (5f, 0f, 5f));
			Until (() => players.Players.Count == 1);
			var remote = players.Players[id].PlayerBody;
			Assert.Equal (id, remote.UID);
			Assert.Equal ("Peer", players.Players[id].Name);
			Assert.Equal (new Vector3 (5f, 0f, 5f), remote.transform.position);
			// The count is 2: the game's client and the peer.
			Until (() => ClientManager.OnlinePlayersCount == 2);

			// The peer gets the game's body in the layout PlayersManager reads, and its positions under the client id.
			var spawn = PeerRead (NetworkMessageType.PlayerSpawn);
			// Layout: session id, owner id, a string this test skips, then the body's UID. The
			// client id fills both id slots.
			Assert.Equal ((int)RoomObjectID.GameSession, spawn.ReadInt32 ());
			Assert.Equal (client.ClientID, spawn.ReadInt32 ());
			spawn.ReadString ();
			Assert.Equal (client.ClientID, spawn.ReadInt32 ());
			Assert.Equal (client.ClientID, PeerRead (NetworkMessageType.PlayerPosition).ReadInt32 ());

			// The wait is for x past 7.5, not exactly 8, so the test does not depend on the body
			// landing on the target exactly.
			PeerSend (NetworkMessageType.PlayerPosition, id, new Vector3 (8f, 0f, 5f), 90f, true);
			Until (() => remote.transform.position.x > 7.5f);
			// A bullet hit on the body goes to its owner and shows the marker; a respawn moves the body.
			remote.GetComponent<RemotePlayer> ().ApplyHit (0, HitSourceType.PlayerShoot, Vector3.zero, Vector3.forward, Vector3.one, 1);
			Assert.True (remote.GetComponent<PlayerHitMarker> ().Marker.activeSelf);
			Assert.Equal (id, PeerRead (NetworkMessageType.ApplyHit).ReadInt32 ());
			// The peer's copy of the game's body took a hit: the game's body takes it.
			PeerSend (NetworkMessageType.ApplyHit, client.ClientID, 0, (int)HitSourceType.PlayerShoot, Vector3.zero, Vector3.forward, Vector3.one, 3);
			// Health falling to 7 shows the peer's hit was applied to the game's own body.
			Until (() => players.LocalPlayer.Health.Health == 7);
			PeerSend (NetworkMessageType.PlayerRespawn, id, new Vector3 (0f, 0f, 9f));
			// Unlike the move above, the respawn is waited for as an exact position.
			Until (() => remote.transform.position.Equals (new Vector3 (0f, 0f, 9f)));

			PeerSend (NetworkMessageType.LeaveRoom, RoomObjectID.GameSession);
			// After LeaveRoom the player entry goes first. One more Step is needed before Unity's
			// equality reports the destroyed body as null.
			Until (() => players.Players.Count == 0);
			Step ();
			Assert.True (remote == null);
			// A second notice for the same player is harmless.
			server.Send (client.ClientID, NetworkMessageType.DisconnectRemote, RoomObjectID.GameSession, id);
			Step (5);
			// No host errors shows the duplicate DisconnectRemote was ignored.
			Assert.Empty (Host.Errors);

			// Leaving the scene tells the room.
			PeerSend (NetworkMessageType.JoinRoom, RoomObjectID.GameSession, (byte)RoomType.DeathMatch, -1, RoomObjectID.Team1);
			// The peer rejoins so it is in the room to hear the game's client leave. A second
			// JoinRoom reply marks the rejoin as done.
			Until (() => peer_got.Count (data => data[0] == (byte)NetworkMessageType.JoinRoom) == 2);
			Game.ChangeScene ("Lobby");
			var gone = PeerRead (NetworkMessageType.DisconnectRemote);
			// The first int is skipped. The second is the id of the client that left.
			gone.ReadInt32 ();
			Assert.Equal (client.ClientID, gone.ReadInt32 ());
		}

		[Fact]
		public void RemoteShotsReplayOnTheShootersBody ()
		{
			Connect ("Arena", Arena ());
			Until (() => players.LocalPlayer != null);
			int id = JoinPeer (Vector3.zero);
			Until (() => players.Players.Count == 1);
			var shots = players.Players[id].PlayerBody.GetComponent<WeaponManagerRemote> ();
			Vector3 from = Vector3.up, to = new Vector3 (0f, 1f, 10f), back = new Vector3 (0f, 0f, -1f);

			// Each message carries the shooter id, the muzzle point, the hit point and a normal.
			// The heavy shot gets a zero normal.
			PeerSend (NetworkMessageType.ShootAssaultRifle, id, from, to, back);
			PeerSend (NetworkMessageType.ShootHeavyRifle, id, from, to, Vector3.zero);
			// 2 is the pellet count, followed by a point and a normal for each pellet. The second
			// pellet's zero normal gives it no impact.
			PeerSend (NetworkMessageType.ShootShootgun, id, from, 2, to, back, to + Vector3.right, Vector3.zero);
			// Three shots, three played sounds.
			Until (() => shots.AudioSource.played.Count == 3);
			Assert.True (shots.MuzleFlashLight.enabled);
			var rifle = (AssaultRifle)shots.Weapons["AssaultRifle"];
			var heavy = (HeavyRifle)shots.Weapons["HeavyRifle"];
			var shotgun = (Shootgun)shots.Weapons["Shootgun"];
			Assert.True (rifle.BulletTrace.enabled && heavy.BulletTrace.enabled && shotgun.BulletTraces[1].enabled);
			Assert.Equal (new[] { from, to }, rifle.BulletTrace.positions);
			// The second pellet's trace ends at its own hit point, to + right.
			Assert.Equal (to + Vector3.right, shotgun.BulletTraces[1].positions[1]);
			Assert.Equal (1, heavy.Particles.playCount);
			// Impacts only where a normal came: the rifle and the first pellet.
			Assert.Equal (2, UnityEngine.Object.FindObjectsOfType<PoolObject> ().Count (o => o.PoolName == "Hit"));

			// 60 more steps let every trace that was checked turn off again.
			Step (60);
			Assert.False (rifle.BulletTrace.enabled || heavy.BulletTrace.enabled || shotgun.BulletTraces[0].enabled);
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void HealthMonitorReportsEveryFiveSeconds ()
		{
			// The reports are checked with the host set to a Linux player.
			Host.Platform = RuntimePlatform.LinuxPlayer;
			Connect ("Arena", Arena (build: () => Object ("Health").AddComponent<NetworkObject> ().gameObject.AddComponent<HealthMonitor> ()));
			// Counts lines ending with the exact report this host setup produces.
			Func<int> reports = () => logged.Count (line => line.EndsWith ("DeviceHealth -1 serial '' battery 100"));
			Until (() => reports () == 1);
			// The first report comes at 5 s or later and the second at 10 s or later.
			Assert.True (Time.time >= 5f);
			Until (() => reports () == 2);
			Assert.True (Time.time >= 10f);
		}

		[Fact]
		public void PartySearchConnectsAfterThreeSecondsAndReconnects ()
		{
			ServerConnection link = null;
			Host.Scene (() => {
				var go = Object ("PartySearch");
				link = go.AddComponent<ServerConnection> ();
				go.AddComponent<OnlinePartySearch> ().AutoReconnectInterval = 1f;
			});
			byte[] got = null;
			// Host.Scene has already run the builder here, since link is used at once. got keeps
			// only the first payload.
			link.OnReceived += data => got = got ?? data.ToArray ();
			Step ();
			// A connect that fails at once does not keep the search from connecting.
			link.Connect ("", Config.ServerPort);
			StartServer ();
			Until (() => link.connected);
			// The connect happens at 3 s or later.
			Assert.True (Time.time >= 3f);

			// A ClientInfo named "Party" with an empty scene. The server answers with its own
			// ClientInfo.
			link.SendReliable (RoomServer.Message (NetworkMessageType.ClientInfo, "1.0", "Party", -1, -1L, ""));
			Until (() => got != null);
			Assert.Equal ((byte)NetworkMessageType.ClientInfo, got[0]);

			// After the server stops, the link drops. Even with a new server it is still down 30
			// steps later, and it reconnects only after that.
			server.Stop ();
			Until (() => !link.connected);
			StartServer ();
			Step (30);
			Assert.False (link.connected);
			Until (() => link.connected);
		}

		[Fact]
		public void AutoJoinTeamPicksTheSmallerTeamAndItsSpawnPoint ()
		{
			// A team game with two spawn points; Team2's point is at (-10, 0, 0).
			Connect ("Arena", Arena (true, () => {
				Object ("Point1").AddComponent<TeamSpawnPoint> ().TeamID = RoomObjectID.Team1;
				var point = Object ("Point2").AddComponent<TeamSpawnPoint> ();
				point.TeamID = RoomObjectID.Team2;
				point.transform.position = new Vector3 (-10f, 0f, 0f);
			}));
			int id = JoinPeer (Vector3.zero, RoomObjectID.Team1);
			Until (() => players.Players.Count == 1);
			var remote = players.Players[id].PlayerBody.GetComponent<TeamPlayer> ();
			Assert.Equal (RoomObjectID.Team1, remote.TeamID);
			// The peer's Team1 body is drawn with texture index 0.
			Assert.Same (players.TeamTextures[0].Texture, remote.BodyRenders[0].material.mainTexture);
			// In a team game there is no local body until a team is joined.
			Assert.Null (players.LocalPlayer);

			// Team1 has the peer and Team2 has no one, so AutoJoinTeam picks Team2 and spawns at
			// its point, with texture index 1.
			players.AutoJoinTeam ();
			Assert.Equal (RoomObjectID.Team2, players.LocalPlayer.Team.TeamID);
			Assert.Equal (new Vector3 (-10f, 0f, 0f), players.LocalPlayer.transform.position);
			Assert.Same (players.TeamTextures[1].Texture, players.LocalPlayer.Team.BodyRenders[0].material.mainTexture);
		}

		[Fact]
		public void LostServerShowsTheNoticeReloadsTheRoomAndRejoins ()
		{
			Connect ("Arena", Arena (build: () => Object ("Connecting").AddComponent<Canvas> ().gameObject.AddComponent<ConnectingToServerCanvas> ()));
			Until (() => players.LocalPlayer != null);
			int id = client.ClientID;
			var notice = UnityEngine.Object.FindObjectOfType<ConnectingToServerCanvas> ().GetComponent<Canvas> ();
			Assert.False (notice.enabled);

			server.Stop ();
			Until (() => players.LocalPlayer == null);
			// Looked up again rather than reused, as the room reload may replace the canvas.
			notice = UnityEngine.Object.FindObjectOfType<ConnectingToServerCanvas> ().GetComponent<Canvas> ();
			Assert.True (notice.enabled);
			StartServer ();
			Until (() => players.LocalPlayer != null);
			Assert.False (notice.enabled);
			// The rejoined body keeps the original client id as its UID.
			Assert.Equal (id, players.LocalPlayer.net.UID);
			Assert.Empty (Host.Errors);
		}
	}
}
