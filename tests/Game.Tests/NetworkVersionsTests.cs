/*
 * Tests LAN and match networking in two ways. Instance loads fresh copies of the engine, plugin,
 * game and test assemblies into a collectible load context, so two game instances with separate
 * static state run in one process. They are driven by reflection through Deathmatch's static
 * methods. The other tests use the single engine of the test itself and cover the match GUI,
 * broadcast discovery, movement scripts on a host, server handover and score merging. Run steps
 * this engine and any instances in lockstep, with short sleeps, until a condition holds or about a
 * thousand steps pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// The LAN deathmatch scene of one game instance, and what a test reads of it.
	public static class Deathmatch
	{
		/// <summary>
		/// Two loopback addresses: each instance binds one and broadcasts to both, so they can hear
		/// each other.
		/// </summary>
		public const string A = "127.0.0.81", B = "127.0.0.82";
		/// <summary>
		/// These hold the texts of the last Start. Each Instance loads its own copy of this
		/// assembly, so each instance keeps its own pair.
		/// </summary>
		static Text scores, win;

		public static void Start (string address)
		{
			Host.Reset ();
			// A fresh temporary prefs file per start keeps the instances from sharing stored
			// prefs.
			Host.PlayerPrefsFile = Path.GetTempFileName ();
			NetworkTransport.BindAddress = address;
			NetworkTransport.BroadcastAddresses = new List<string> { A, B };
			var cam = Host.Prefab ("PlayerCamera", go => go.AddComponent<PlayerCamera> ());
			var remote = Host.Prefab ("RemotePlayer", go => go.AddComponent<RemotePlayer> ());
			Host.AddScene ("Deathmatch", () => {
				Add<CameraSpawn> ().Prefab = cam.GetComponent<PlayerCamera> ();
				Add<Player> ();
				Add<SingleLevelNetworkManager> ().RemotePlayerPrefab = remote;
				// A limit of 2 lets the two-instance test win with its second Score call.
				Add<NetworkScores> ().ScoreLimit = 2;
				var table = Add<GameScoresCanvas> ();
				table.ScoresText = scores = Add<Text> ();
				table.WinnerText = Add<Text> ();
				table.WaitPlayersText = Add<Text> ();
				table.Image = Add<Image> ();
				var canvas = Add<WinCanvas> ();
				canvas.Text = win = Add<Text> ();
				canvas.WinPanel = Add<Image> ();
				canvas.FailPanel = Add<Image> ();
			});
			Host.LoadScene ("Deathmatch");
		}

		public static T Add<T> () where T : Component { return new GameObject (typeof (T).Name).AddComponent<T> (); }
		public static void Frames (int count) { Host.Frames (count); }
		public static bool IsServer () { return NetworkManager.IsServer; }
		public static int Remotes () { return UnityEngine.Object.FindObjectOfType<SingleLevelNetworkManager> ().RemotePlayers.Count; }
		public static void Score () { UnityEngine.Object.FindObjectOfType<NetworkScores> ().AddScore (); }
		public static string Scores () { return scores.text; }
		public static string Win () { return win.text; }
		public static int Errors () { return Host.Errors.Count; }
		public static void Stop () { Host.Reset (); }
	}

	/// A game instance with its own engine: UnityEngine, Plugins, Game and this assembly loaded anew, driven through Deathmatch.
	sealed class Instance : AssemblyLoadContext, IDisposable
	{
		/// <summary>
		/// Only these four assemblies are loaded again per instance. For any other name, Load
		/// returns null and the default context resolves it, so those assemblies stay shared.
		/// </summary>
		static readonly string[] own = { "UnityEngine", "Plugins", "Game", "Game.Tests" };
		readonly Type scene;

		/// <summary>
		/// Passing true makes the context collectible, which is what lets Dispose call Unload.
		/// </summary>
		public Instance () : base (true)
		{
			// Deathmatch is resolved from this context's copy of the test assembly, so its statics
			// and the engine it drives belong to this instance alone.
			scene = LoadFromAssemblyName (typeof (Deathmatch).Assembly.GetName ()).GetType (typeof (Deathmatch).FullName);
		}

		protected override Assembly Load (AssemblyName name)
		{
			return own.Contains (name.Name) ? LoadFromAssemblyPath (Path.Combine (AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}

		/// <summary>
		/// Looks up a public static Deathmatch method by name and invokes it. Value results come
		/// back boxed, which is why the tests cast them.
		/// </summary>
		public object Call (string method, params object[] args) { return scene.GetMethod (method).Invoke (null, args); }

		/// <summary>
		/// Stop resets the instance's engine before Unload releases its assemblies.
		/// </summary>
		public void Dispose ()
		{
			Call ("Stop");
			Unload ();
		}
	}

	public class NetworkVersionsTests : EngineTest
	{
		public override void Dispose ()
		{
			base.Dispose ();
			NetworkTransport.BindAddress = "127.0.0.1";
			NetworkTransport.BroadcastAddresses = new List<string> { "127.0.0.1" };
		}

		/// Steps this engine and the other instances, waiting a little for the sockets, until the condition holds.
		static void Run (Func<bool> until, params Instance[] others)
		{
			// At most 1000 steps, each one frame here and one in every other instance, plus a 2 ms
			// sleep for the sockets. The assert after the loop fails the test if the condition
			// never held.
			for (int i = 0; i < 1000 && !until (); i++) {
				Host.Frames (1);
				foreach (var other in others) other.Call ("Frames", 1);
				Thread.Sleep (2);
			}
			Assert.True (until ());
		}

		[Fact]
		public void TwoInstancesFindEachOtherElectTheOlderAndKeepScoresToTheWinner ()
		{
			using (var a = new Instance ())
			using (var b = new Instance ()) {
				a.Call ("Start", Deathmatch.A);
				// Three frames for a before b starts make a the older instance, which the election
				// should make server.
				a.Call ("Frames", 3);
				b.Call ("Start", Deathmatch.B);
				// Each side must see exactly one remote, and b must not be the server.
				Run (() => (int)a.Call ("Remotes") == 1 && (int)b.Call ("Remotes") == 1 && !(bool)b.Call ("IsServer"), a, b);
				Assert.True ((bool)a.Call ("IsServer"));

				a.Call ("Score");
				// Both instances run on the same device, so b's score table lists a's single point
				// under SystemInfo.deviceModel.
				Run (() => ((string)b.Call ("Scores")).Contains ("01 " + SystemInfo.deviceModel), a, b);
				// The second point reaches ScoreLimit 2. a shows its win text at once, while b
				// shows the winner once the update arrives.
				a.Call ("Score");
				Assert.Equal ("YOU WIN!!!", a.Call ("Win"));
				Run (() => (string)b.Call ("Win") == "WINNER:\n" + SystemInfo.deviceModel, a, b);
				Assert.Equal (0, (int)a.Call ("Errors") + (int)b.Call ("Errors"));

				a.Call ("Stop");
				// With a gone, b has no remotes left and takes over as server.
				Run (() => (int)b.Call ("Remotes") == 0 && (bool)b.Call ("IsServer"), b);
			}
		}

		[Fact]
		public void MatchGuiJoinsAListedMatchAndCreatesOneThatHostsMp01 ()
		{
			// A match named Friends is created from another object, so it is listed when the lobby
			// draws its GUI.
			Object ("OtherDevice").AddComponent<NetworkMatch> ().CreateMatch ("Friends", match => { });
			NetworkManager2 manager = null;
			Host.AddScene ("Lobby", () => {
				var go = Object ("Network");
				manager = go.AddComponent<NetworkManager2> ();
				go.AddComponent<MatchDiscovery> ();
				go.AddComponent<TpsMatchDiscovery> ();
			});
			Host.AddScene ("MP-01", () => Object ("Arena"));
			Host.LoadScene ("Lobby");
			Host.Frames (1);
			Host.ClickGui ("Friends");
			Host.Frames (1);
			Assert.True (manager.isClient && NetworkClient.active);

			// The client is stopped before Create Room, which then hosts, loads MP-01 and leaves
			// onlineScene null.
			manager.StopAll ();
			Host.ClickGui ("Create Room");
			Host.Frames (1);
			Assert.True (manager.isHost && manager.isServer);
			Assert.Equal ("MP-01", Application.loadedLevelName);
			Assert.Null (manager.onlineScene);
		}

		[Fact]
		public void DiscoveryClientJoinsANetworkManagerBroadcastAndServerBroadcastsItsLevel ()
		{
			var heard = new List<string> ();
			Host.Logged += heard.Add;
			NetworkTransport.BroadcastAddresses = new List<string> { "127.0.0.81" };
			NetworkTransport.BindAddress = "127.0.0.83";
			int other_game = NetworkTransport.AddHost (new HostTopology (new ConnectionConfig (), 1), 0);
			NetworkTransport.BindAddress = "127.0.0.81";
			NetworkManager2 manager = null;
			NetworkDiscovery client = null;
			Host.Scene (() => {
				manager = Object ("Network").AddComponent<NetworkManager2> ();
				client = Object ("Discovery").AddComponent<NetworkDiscovery> ();
			});
			client.isClient = true;
			client.Initialize ();
			byte error;
			// A longer broadcast first, on the same port and key: its tail must not stick to the next one.
			var longer = Encoding.Unicode.GetBytes ("vrtps:127.0.0.83:7777:Lobby:Lobby:0");
			NetworkTransport.StartBroadcastDiscovery (other_game, 47777, 1000, 1, 1, longer, longer.Length, 1000, out error);
			// The "] vrtps:" text is looked for in the lines Host.Logged collects, which the
			// client's log produces when it hears a broadcast.
			Run (() => heard.Any (line => line.Contains ("] vrtps:127.0.0.83:7777")));
			NetworkTransport.StopBroadcastDiscovery ();
			var announce = Encoding.Unicode.GetBytes ("NetworkManager:127.0.0.83:7778");
			NetworkTransport.StartBroadcastDiscovery (other_game, 47777, 1000, 1, 1, announce, announce.Length, 1000, out error);
			Run (() => manager.client != null);
			Assert.Equal ("127.0.0.83", manager.networkAddress);
			Assert.Equal (7778, manager.networkPort);
			Assert.True (manager.isClient);

			NetworkTransport.StopBroadcastDiscovery ();
			var server = Object ("Server").AddComponent<NetworkDiscovery> ();
			server.isServer = true;
			server.Initialize ();
			// A server discovery started in the scene broadcasts its port 7778 and the level
			// MP-01, which shows in the collected log.
			Run (() => heard.Any (line => line.Contains ("] vrtps:") && line.Contains (":7778:MP-01")));
			Host.Logged -= heard.Add;

			// Both stopped and started again, the client joins the server's broadcast.
			manager.StopClient ();
			client.StopClient ();
			client.StartAsClient ();
			server.StopBroadcast ();
			server.StartAsServer ("MP-01");
			Run (() => manager.client != null);
			// This time the client joins the scene's own server: same port 7778, but not the other
			// game's address.
			Assert.NotEqual ("127.0.0.83", manager.networkAddress);
			Assert.Equal (7778, manager.networkPort);
		}

		/// Sets the references the movement scripts of a body hold in the scene file.
		static Rigidbody Body (Transform camera, params Type[] scripts)
		{
			var go = Object ("Body");
			// Bodies are local players unless the caller changes this afterwards, as the remote
			// body does.
			go.AddComponent<NetworkIdentity> ().isLocalPlayer = true;
			go.AddComponent<CapsuleCollider> ();
			var refs = new Dictionary<string, object> {
				["Camera"] = camera, ["Rigidbody"] = go.AddComponent<Rigidbody> (),
				["Model"] = go.AddComponent<Animator> (), ["CameraTarget"] = Object ("Target").transform,
			};
			// Each instance field, public or not, whose name is a key in refs gets that object.
			// Other fields keep their defaults. If a field's type cannot hold the value, SetValue
			// throws.
			foreach (var type in scripts) {
				var script = go.AddComponent (type);
				foreach (var field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (refs.ContainsKey (field.Name)) field.SetValue (script, refs[field.Name]);
			}
			return (Rigidbody)refs["Rigidbody"];
		}

		[Fact]
		public void InputMovesBodiesOnTheHostAndAHitPushesABox ()
		{
			Rigidbody first = null, second = null, box = null, remote = null;
			Host.Scene (() => {
				Object ("Network").AddComponent<UnityEngine.Networking.NetworkManager> ();
				var camera = Object ("Camera").transform;
				first = Body (camera, typeof (PlayerMoveInput2), typeof (PlayerMoveServer), typeof (PlayerMoveClient));
				second = Body (camera, typeof (PlayerMoveInput), typeof (PlayerMoveMotor), typeof (PlayerMoveRemote));
				// The host's copy of another client's body: its input comes by command.
				remote = Body (camera, typeof (PlayerMoveMotor), typeof (PlayerMoveRemote));
				remote.GetComponent<NetworkIdentity> ().isLocalPlayer = false;
				box = Object ("Box").AddComponent<Rigidbody> ();
				box.gameObject.AddComponent<NetworkBox> ();
			});
			UnityEngine.Networking.NetworkManager.singleton.StartHost ();
			Host.SetAxis ("Vertical", 1f);
			Host.Frames (3);
			// The hit pushes the box with a force of 5 along z, and the remote body gets forward
			// input directly through its motor.
			box.GetComponent<NetworkBox> ().ApplyHit (0, HitSourceType.PlayerShoot, Vector3.zero, new Vector3 (0f, 0f, 5f), box.position, 10);
			remote.GetComponent<PlayerMoveMotor> ().Move (new PlayerMoveInputState (new Vector2 (0f, 1f), false, Vector3.forward, Vector3.right, Vector3.up, 0f));
			Host.Run (0.5f);
			// All four bodies must pass z = 1 after 0.5 s: the two local ones from the Vertical
			// axis, the box from the hit and the remote one from the command.
			Assert.True (first.position.z > 1f && second.position.z > 1f && box.position.z > 1f && remote.position.z > 1f);
			Assert.Empty (Host.Errors);
		}

		/// The LAN manager with peers that joined at given start times (this device started now).
		class Peers : SingleLevelNetworkManager
		{
			public NetworkConnection Join (int id, long ticks_from_now)
			{
				// start_time is this manager's StartTime plus the offset, so a negative offset
				// marks a peer that started earlier, that is, an older peer.
				var cn = new NetworkConnection { ID = id, Address = "127.0.0.8" + id, start_time = StartTime + ticks_from_now, manager = this };
				connections_by_id.Add (id, cn);
				RemotePlayers.Add (id, Deathmatch.Add<RemotePlayer> ());
				return cn;
			}

			/// <summary>
			/// Simulates the transport's disconnect event for that connection.
			/// </summary>
			public void Leave (int id) { OnDisconnectEvent (id, 0, null, 0, 0, 0); }

			/// <summary>
			/// Simulates a one-byte data message carrying only the message type.
			/// </summary>
			public void Data (int id, NetworkMessageType type) { OnDataEvent (id, 0, new[] { (byte)type }, 1, 1, 0); }
		}

		[Fact]
		public void ALeavingServerIsReplacedByTheOldestPeerWhichTakesItsObjects ()
		{
			Object ("Player").AddComponent<Player> ();
			var peers = Object ("Network").AddComponent<Peers> ();
			// Start offsets: younger +100, older -100, server -200. This device sits at 0.
			var younger = peers.Join (1, 100);
			var older = peers.Join (2, -100);
			var server = peers.Join (3, -200);
			server.is_server = true;
			var owned = Object ("Box").AddComponent<NetworkObject> ();
			server.AddOwnedObject (owned);

			// After the server leaves, the oldest remaining peer is older (-100), so it becomes
			// server and receives the owned box, and this device stays a client.
			peers.Leave (3);
			// A message that comes after its connection is gone is dropped.
			peers.Data (3, NetworkMessageType.ServerOff);
			Assert.False (NetworkManager.IsServer);
			Assert.True (older.is_server && !younger.is_server);
			Assert.Equal (new[] { owned }, older.owned_objects);
			Assert.Empty (server.owned_objects);

			// With older gone, this device (0) is older than younger (+100) and becomes server.
			// Older's owned list is left empty.
			peers.Leave (2);
			Assert.True (NetworkManager.IsServer);
			Assert.Empty (older.owned_objects);
		}

		static ScoreItem Score (int uid, int score, int update) { return new ScoreItem { uid = uid, score = score, update = update }; }

		[Fact]
		public void MergedScoresKeepTheNewerUpdateAndSortHighestFirst ()
		{
			var scores = new ScoreList { Score (1, 3, 5), Score (2, 4, 1) };
			// uid 1 keeps its own score 3, because update 5 beats 4. uid 2 takes the incoming 6,
			// because 2 beats 1. uid 3 is added with 1. Sorting highest first gives 6, 3, 1.
			scores.Merge (new ScoreList { Score (1, 9, 4), Score (2, 6, 2), Score (3, 1, 0) });
			scores.Sort ();
			Assert.Equal (new[] { 6, 3, 1 }, scores.Select (item => item.score));
		}
	}
}
