/*
 * Tests the room-based multiplayer match by delivering network messages straight to the handlers
 * of scene objects. room adds the room manager and a players object to a scene being built, and
 * keeps its PlayersManager in a field. remote spawns remote players through that manager's
 * handler, so room must run first. arena builds the match scene, loads it, wires the client
 * connection and joins room 3. Each test then feeds match events (start, flag delivery, deaths,
 * win or fail, scene load, disconnects) and steps time through Host to check the outcome.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class MultiplayerSessionTests : SessionTest
	{
		/// <summary>
		/// room sets this each time a scene builder runs it. remote delivers through players.net,
		/// so it works only after the scene holding room has been built and loaded.
		/// </summary>
		PlayersManager players;

		/// Inside a scene builder: the room's manager, and the players' object that the room messages reach.
		GameObject room ()
		{
			Object ("Room").AddComponent<RoomManager> ();
			var go = Object ("Players");
			go.AddComponent<NetworkObject> ().ID = RoomObjectID.GameSession;
			players = go.AddComponent<PlayersManager> ();
			players.RemotePlayerPrefab = Host.Prefab ("Remote", r => {
				r.AddComponent<RemotePlayerMove> ();
				r.AddComponent<AlignSpectatorCamera> ().enabled = false;
			});
			return go;
		}

		/// Through PlayersManager's own PlayerSpawn handler, as the room server relays it.
		void remote (int id, Vector3 position)
		{
			// The payload is written field by field: the id, a name built from it (id 2 gives
			// "P2"), the id a second time, the position, a zero float and true.
			Deliver (players.net, NetworkMessageType.PlayerSpawn, w => {
				w.Write (id);
				w.Write ("P" + id);
				w.Write (id);
				w.Write (position);
				w.Write (0f);
				w.Write (true);
			});
		}

		/// The match scene, joined to room 3 as client 7.
		CaptureTheFlagGameSession arena (out MatchCanvas canvas)
		{
			Placeholders ();
			var body = BodyPrefab ();
			CaptureTheFlagGameSession session = null;
			MatchCanvas match = null;
			Host.AddScene ("Arena", () => {
				var client = Object ("Client").AddComponent<ClientConnection> ();
				// Client 7 becomes the local player's id, which the win test checks through
				// local.net.UID.
				client.enabled = false;
				client.ClientID = 7;
				PlayerAndCamera (body);
				var go = room ();
				session = go.AddComponent<CaptureTheFlagGameSession> ();
				session.RebootTimeout = 2f;
				Object ("Respawn").AddComponent<RespawnSequence> ();
				match = Object ("Match").AddComponent<MatchCanvas> ();
				match.TimeText = Object ("Time", match.transform).AddComponent<Text> ();
				match.RedText = Object ("Red", match.transform).AddComponent<Text> ();
				match.BlueText = Object ("Blue", match.transform).AddComponent<Text> ();
			});
			Host.LoadScene ("Arena");
			// The room manager gets the scene's client connection after the load and before any
			// frame runs. Two frames then let the scene start before the JoinRoom message for room
			// 3 arrives.
			UnityEngine.Object.FindObjectOfType<RoomManager> ().Connection = UnityEngine.Object.FindObjectOfType<ClientConnection> ();
			Host.Frames (2);
			Deliver (session.net, NetworkMessageType.JoinRoom, w => w.Write (3));
			canvas = match;
			return session;
		}

		[Fact]
		public void MultiplayerWinRebootsTheRoundAndReportsTheResult ()
		{
			Host.IsMobilePlatform = false;
			var session = arena (out var canvas);
			remote (2, new Vector3 (5f, 0f, 0f));
			remote (4, new Vector3 (-5f, 0f, 0f));
			var local = session.player;
			Assert.Equal (7, local.net.UID);

			// The match starts with 90 seconds. After 1.01 s, 88.99 s remain and the clock reads
			// 01:29, while Team1's flag score of 3 shows on the red text as 03.
			Deliver (session.net, NetworkMessageType.StartMatch, w => w.Write (90f));
			Deliver (session.net, NetworkMessageType.FlagDelivered, w => { w.Write (RoomObjectID.Team1); w.Write (3); });
			Host.Run (1.01f);
			Assert.Equal ("01:29", canvas.TimeText.text);
			Assert.Equal ("03", canvas.RedText.text);

			// A remote death hides that body and leaves the death effect.
			Deliver (session.net, NetworkMessageType.PlayerDead, w => { w.Write (2); w.Write (new Vector3 (5f, 1f, 0f)); });
			Assert.False (players.Players[2].PlayerBody.gameObject.activeSelf);
			Assert.Equal (1, Count ("PlayerDeath"));

			string result = null;
			session.OnMatchResult += (message, win) => result = message + win;
			// Three damage before the win lets the reboot be checked: once RebootTimeout (2 s) has
			// passed, health is back to 10.
			local.Health.ApplyHit (0, HitSourceType.PlayerShoot, Vector3.zero, Vector3.forward, Vector3.zero, 3);
			Deliver (session.net, NetworkMessageType.GameSessionWin);
			Assert.Equal ("YOU WIN!!!True", result);
			Assert.False (local.Shoot.enabled);
			// Within 0.25 s of the win, three more death effects appear (the count goes from 1 to
			// 4) and remote 4's body is hidden. Shooting returns only after 2.25 s in total, past
			// the 2 s RebootTimeout.
			Host.Run (0.25f);
			Assert.Equal (4, Count ("PlayerDeath"));
			Assert.False (players.Players[4].PlayerBody.gameObject.activeSelf);
			Host.Run (2f);
			Assert.True (local.Shoot.enabled);
			Assert.Equal (10, local.Health.Health);
			Assert.Empty (Host.Errors);

			Deliver (session.net, NetworkMessageType.LoadScene, w => w.Write (""));
			Host.Frames (1);
			// Unity's overloaded == makes a destroyed component compare equal to null, so this
			// checks that the reload destroyed the local player while the active scene stays
			// Arena.
			Assert.True (local == null);
			Assert.Equal ("Arena", Game.ActiveScene);
		}

		[Fact]
		public void OnAMobileHeadsetAWinAndAFailRebootWithNoListener ()
		{
			var session = arena (out _);
			var local = session.player;
			// No OnMatchResult handler is attached here, so both results must reboot without a
			// listener. Each 2.3 s run outlasts the 2 s RebootTimeout before the next result is
			// delivered.
			foreach (var result in new[] { NetworkMessageType.GameSessionWin, NetworkMessageType.GameSessionFail }) {
				Deliver (session.net, result);
				Assert.False (local.Shoot.enabled);
				Host.Run (2.3f);
				Assert.True (local.Shoot.enabled);
			}
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void SpectatingCyclesTheRemotePlayersAndCallsBackOnce ()
		{
			SpectateManager spectate = null;
			Host.Prefab ("PlayerSpawnFX", null);
			Host.Scene (() => {
				PlayerAndCamera (BodyPrefab ());
				var go = room ();
				spectate = go.AddComponent<SpectateManager> ();
				spectate.enabled = false;
			});
			Host.Frames (2);
			var cam = UnityEngine.Object.FindObjectOfType<PlayerCamera> ();
			// Remotes 1, 2 and 3 stand at x = 10, 20 and 30, so the camera position shows which
			// one is watched.
			for (int id = 1; id <= 3; id++) remote (id, new Vector3 (id * 10f, 0f, 0f));
			int calls = 0;

			spectate.Activate (() => calls++);
			Host.Frames (2);
			Assert.False (cam.Aim.gameObject.activeSelf);
			// Spectating starts on remote 2. Each Click moves to the next one: from 2 to 3, then
			// wrapping from 3 back to 1.
			Assert.Equal (new Vector3 (20f, 0f, 0f), cam.transform.position);
			Host.SetButton ("Click", true);
			Host.Frames (2);
			Host.SetButton ("Click", false);
			Assert.Equal (new Vector3 (30f, 0f, 0f), cam.transform.position);
			Host.SetButton ("Click", true);
			Host.Frames (2);
			Host.SetButton ("Click", false);
			Assert.Equal (new Vector3 (10f, 0f, 0f), cam.transform.position);

			// The watched player leaves: the next one is picked.
			Deliver (players.net, NetworkMessageType.DisconnectRemote, w => w.Write (1));
			Host.Frames (2);
			// Remote 1 was being watched; after it leaves, the camera moves to remote 3 at x = 30.
			Assert.Equal (new Vector3 (30f, 0f, 0f), cam.transform.position);

			Host.SetButton ("Back", true);
			Host.Frames (2);
			Host.SetButton ("Back", false);
			Host.Frames (2);
			// Back ends spectating: the aim shows again, the Activate callback has run exactly
			// once, and the manager is disabled.
			Assert.True (cam.Aim.gameObject.activeSelf);
			Assert.Equal (1, calls);
			Assert.False (spectate.enabled);
		}
	}
}
