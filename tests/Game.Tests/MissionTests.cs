/*
 * Plays the game's mission sessions in scenes built from code. SessionTest supplies the prefabs
 * and helpers. MissionTests uses them to build a Survive01, Survive02 or BreakThrough01 scene,
 * loads it and steps time while checking counts, texts and scene changes. BodyPrefab,
 * PlayerAndCamera and Placeholders run before the scene loads, because the body, enemies, pickups
 * and effects are fetched by prefab name. Count looks up pooled objects by pool name, Hit and
 * KillAll apply damage the way a player shot does, and Deliver feeds a room message straight to an
 * object's handler.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// Placeholders the sessions' scenes are built from.
	public abstract class SessionTest : EngineTest
	{
		/// The local body: tagged "Player", with health and an assault rifle.
		protected static LocalPlayer BodyPrefab ()
		{
			// Gravity is off so the body stays where it spawns. The rifle gets a trace, the Hit
			// effect name, and one sound for both shooting and empty clicks.
			return Host.Prefab ("Body", go => {
				go.tag = "Player";
				var rb = go.AddComponent<Rigidbody> ();
				rb.useGravity = false;
				go.AddComponent<CapsuleCollider> ();
				go.AddComponent<PlayerHealth> ();
				var weapons = go.AddComponent<WeaponManagerLocal> ();
				weapons.BulletSpawnPosition = go.transform;
				weapons.AudioSource = go.AddComponent<AudioSource> ();
				weapons.WeaponSightPrefab = Host.Prefab ("Sight", null);
				weapons.WeaponsPrefab = Host.Prefab ("Weapons", w => {
					var rifle = w.AddComponent<AssaultRifle> ();
					rifle.BulletTrace = w.AddComponent<LineRenderer> ();
					rifle.HitPrefabName = "Hit";
					rifle.ShootSounds = rifle.EmptySounds = new[] { new AudioClip () };
					rifle.Frequency = 100f;
				});
				go.AddComponent<LocalPlayer> ();
			}).GetComponent<LocalPlayer> ();
		}

		/// Inside a scene builder: the player's camera rig looking down +z, and the body's spawner.
		protected static void PlayerAndCamera (LocalPlayer body)
		{
			var rig = Host.Prefab ("Rig", go => {
				var cam = go.AddComponent<PlayerCamera> ();
				cam.Direction = go.transform;
				// Aim is a child 10 units along the rig's local z, so with an unrotated rig at the
				// origin it lies at (0, 0, 10).
				cam.Aim = Object ("Aim", go.transform).transform;
				cam.Aim.localPosition = new Vector3 (0f, 0f, 10f);
			});
			Object ("Camera").AddComponent<CameraSpawn> ().Prefab = rig.GetComponent<PlayerCamera> ();
			Object ("Spawn").AddComponent<PlayerBodySpawn> ().Prefab = body;
		}

		/// Every enemy type, the point and ammo pickups, and the effects.
		protected static void Placeholders ()
		{
			// There is one prefab per EnemyType name, each with a collider and an Enemy that
			// spawns Boom on death. Some tests register Enemy03 or Enemy02 again afterwards to
			// give that type more settings.
			foreach (var name in Enum.GetNames (typeof (EnemyType)))
				Host.Prefab (name, go => {
					go.AddComponent<BoxCollider> ();
					go.AddComponent<Enemy> ().DeathPrefabName = "Boom";
				});
			Pickup<PointPickup> ("PointPickup");
			Pickup<BasePickup> ("AmmoPickup");
			// These are empty prefabs, for effects that only need to spawn.
			foreach (var name in new[] { "Hit", "Boom", "PlayerDeath", "PlayerSpawnFX" })
				Host.Prefab (name, null);
		}

		protected static void Pickup<T> (string name) where T : BasePickup
		{
			Host.Prefab (name, go => {
				// Pickups are triggers with a gravity-free rigidbody, so they float where they are
				// dropped and report overlaps instead of colliding.
				go.AddComponent<BoxCollider> ().isTrigger = true;
				go.AddComponent<Rigidbody> ().useGravity = false;
				go.AddComponent<T> ();
			});
		}

		protected static int Count (string pool)
		{
			// Counts the pooled objects found by FindObjectsOfType whose PoolName equals pool.
			return UnityEngine.Object.FindObjectsOfType<PoolObject> ().Count (p => p.PoolName == pool);
		}

		/// As a weapon's shot does.
		protected static void Hit (IHitHandler target, int amount = 1)
		{
			// Source id 0, with a player shot coming along +z at the origin; amount is the damage.
			target.ApplyHit (0, HitSourceType.PlayerShoot, Vector3.zero, Vector3.forward, Vector3.zero, amount);
		}

		protected static void KillAll ()
		{
			// Gives a 99-point hit to every enemy found.
			foreach (var enemy in UnityEngine.Object.FindObjectsOfType<Enemy> ()) Hit (enemy, 99);
		}

		/// As RoomManager routes a room message: the reader stands after [type byte][object id].
		protected static void Deliver (NetworkObject to, NetworkMessageType type, Action<NetworkWriter> write = null)
		{
			// The type and the UID are written only to be read back, which leaves the reader at
			// the payload that write added. The handler registered for type then gets a null
			// connection.
			var writer = new NetworkWriter ();
			writer.Write (type);
			writer.Write (to.UID);
			if (write != null) write (writer);
			var reader = new TpsNetworkReader (writer.ToArray ());
			reader.ReadMessageType ();
			reader.ReadInt32 ();
			to.MessageHandlers[type] (null, type, reader);
		}
	}

	public class MissionTests : SessionTest
	{
		SurviveGameSession survive1 (LocalPlayer body, Action build = null)
		{
			SurviveGameSession session = null;
			Host.AddScene ("Survive01", () => {
				PlayerAndCamera (body);
				session = Object ("Session").AddComponent<SurviveGameSession> ();
				// Kills drop PointPickup, and a dead player respawns after one second; game over
				// loads Over.
				session.DropPrefabName = "PointPickup";
				session.RespawnTimeout = 1f;
				Object ("Respawn").AddComponent<RespawnSequence> ();
				Object ("GameOver").AddComponent<GameOverSequence> ().GameOverScene = "Over";
				Object ("Complete").AddComponent<CompleteSequence> ();
				if (build != null) build ();
			});
			Host.AddScene ("Menu", () => { });
			Host.AddScene ("Over", () => { });
			Host.LoadScene ("Survive01");
			return session;
		}

		[Fact]
		public void Survive1PacksComeAtTheirPointCountsAndTheTotalCompletesTheMission ()
		{
			// Stored progress 1 for Survive01 and a fixed random seed make each run spawn the same
			// way. At the end the session raises the progress to 2.
			PlayerPrefs.SetInt ("mission.levels.Survive01", 1);
			UnityEngine.Random.InitState (7);
			Placeholders ();
			var body = BodyPrefab ();
			Text counter = null;
			var session = survive1 (body, () => {
				var canvas = Object ("Counter").AddComponent<SurvivePointPickupCounterCanvas> ();
				canvas.text = counter = canvas.gameObject.AddComponent<Text> ();
				canvas.image = canvas.gameObject.AddComponent<Image> ();
				var levels = Object ("Levels");
				levels.AddComponent<Survive01Level05> ();
				levels.AddComponent<Survive01Level08> ();
				levels.SetActive (false);
				var start = Object ("Start");
				start.AddComponent<AmmoPickupSpawner> ();
				// The mission start activates the Levels object only when the session starts, so
				// the two level scripts begin inactive.
				start.AddComponent<SurviveMissionStart> ().ActivateGameObjects = new[] { levels };
			});
			Host.Frames (3);
			// The ammo pickup at the body started the second level, Survive01Level08.
			Assert.Equal (200, session.player.Shoot.AmmoCount);
			// The second level set the point total to 120 and placed five Enemy10, with no Enemy08
			// yet.
			Assert.Equal (120, session.PointCountTotal);
			Assert.Equal (5, Count ("Enemy10"));
			Assert.Equal (0, Count ("Enemy08"));

			// Killed where the body stands, each drops a point it picks up.
			for (int i = 0; i < 5; i++) {
				Hit (UnityEngine.Object.FindObjectOfType<Enemy> ());
				Host.Frames (3);
			}
			Assert.Equal ("5/120", counter.text);
			Assert.Equal (2, Count ("Enemy08"));
			// DropPoint at the origin puts points under the body, so each is picked up within
			// three frames. Seven points bring five Enemy02.
			for (int i = 5; i < 7; i++) {
				session.DropPoint (Vector3.zero);
				Host.Frames (3);
			}
			Assert.Equal (5, Count ("Enemy02"));
			// Twenty seconds later, Enemy05 have appeared as well.
			Host.Run (20f);
			Assert.True (Count ("Enemy05") > 0);

			for (int i = 7; i < 120; i++) {
				session.DropPoint (Vector3.zero);
				Host.Frames (3);
			}
			// Reaching 120 of 120 slows time to 0.1. 3.1 seconds later the session is back on
			// Menu, the progress is 2 and time runs at 1 again.
			Assert.Equal ("120/120", counter.text);
			Assert.Equal (0.1f, Time.timeScale);
			Host.Run (3.1f);
			Assert.Equal ("Menu", Game.ActiveScene);
			Assert.Equal (2, MissionStats.GetLevelsDone ("Survive01"));
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void Survive1DeathRespawnsWithMoreHealthAndAmmoWhileLivesLastThenIsGameOver ()
		{
			Placeholders ();
			var session = survive1 (BodyPrefab ());
			// Two lives let the first death respawn.
			session.LivesCount = 2;
			Host.Frames (3);
			var player = session.player;
			string log = "";
			Host.Logged += line => log += line;

			// Ten damage kills the fresh body: the death effect spawns and shooting stops. After
			// the one-second respawn timeout the body returns with 15 health and 110 ammo.
			player.Health.ApplyHit (0, HitSourceType.EnemyShoot, Vector3.zero, Vector3.forward, Vector3.zero, 10);
			Assert.Equal (1, Count ("PlayerDeath"));
			Assert.False (player.Shoot.enabled);
			Host.Run (1.1f);
			Assert.Equal (15, player.Health.Health);
			Assert.Equal (110, player.Shoot.AmmoCount);
			Assert.True (player.Shoot.enabled);

			// Fifteen damage kills the respawned body. This time the session logs game over with 0
			// points and loads Over.
			player.Health.ApplyHit (0, HitSourceType.EnemyShoot, Vector3.zero, Vector3.forward, Vector3.zero, 15);
			Host.Frames (1);
			Assert.Contains ("Analytics: Session game.over points 0", log);
			Assert.Equal ("Over", Game.ActiveScene);
		}

		Survive02GameSession survive2 (LocalPlayer body, out Survive02CompleteCanvas results)
		{
			Survive02GameSession session = null;
			Survive02CompleteCanvas canvas = null;
			Host.AddScene ("Survive02", () => {
				PlayerAndCamera (body);
				var spawner = Object ("Ammo").AddComponent<AmmoPickupSpawnerOnEmpty> ();
				session = Object ("Session").AddComponent<Survive02GameSession> ();
				session.AmmoSpawner = spawner;
				// The session starts with no spare lives, one enemy spawn point and four turret
				// points.
				session.LivesCount = 0;
				session.EnemySpawnPoints = new[] { Object ("EnemyPoint").transform };
				session.TurretSpawnPoints = Enumerable.Range (0, 4).Select (i => Object ("Turret" + i).transform).ToArray ();
				Object ("Over").AddComponent<Survive02GameOverSequence> ().GameOverScene = "Over";
				Object ("Complete").AddComponent<Survive02CompleteSequence> ();
				var score = Object ("Score");
				score.AddComponent<Canvas> ();
				score.AddComponent<Text> ();
				score.AddComponent<Survive02ScoreCounter> ().WaveChangeFX = score.AddComponent<ParticleSystem> ();
				canvas = Object ("Results").AddComponent<Survive02CompleteCanvas> ();
				canvas.Canvas = canvas.gameObject.AddComponent<Canvas> ();
				canvas.CompleteText = Object ("Complete", canvas.transform).AddComponent<Text> ();
				canvas.GameOverText = Object ("GameOver", canvas.transform).AddComponent<Text> ();
				canvas.ResultText = Object ("Result", canvas.transform).AddComponent<Text> ();
				canvas.ProgressImage = canvas.gameObject.AddComponent<Image> ();
			});
			Host.AddScene ("Menu", () => { });
			Host.AddScene ("Over", () => { });
			Host.LoadScene ("Survive02");
			results = canvas;
			return session;
		}

		[Fact]
		public void Survive2WavesAdvanceOnKillsPayTheirRewardsAndGameOverContinuesOnAHeldClick ()
		{
			Placeholders ();
			var session = survive2 (BodyPrefab (), out var results);
			Host.Frames (3);
			var counter = UnityEngine.Object.FindObjectOfType<Survive02ScoreCounter> ();
			// The first ammo pickup started the waves; the seventh pays a life and one health.
			for (int i = 0; i < 200 && counter.Score < 22; i++) {
				Host.Run (0.5f);
				KillAll ();
			}
			Assert.Equal (8, counter.Wave);
			Assert.Equal (1, session.LivesCount);
			Assert.Equal (11, session.player.Health.Health);

			// 11 damage takes all the health. 5.1 seconds later the game-over results stop time
			// and show seven waves, score 22 and the time.
			session.player.Health.ApplyHit (0, HitSourceType.EnemyShoot, Vector3.zero, Vector3.forward, Vector3.zero, 11);
			Host.Run (5.1f);
			Assert.Equal (0f, Time.timeScale);
			Assert.True (results.Canvas.enabled);
			Assert.True (results.GameOverText.enabled);
			Assert.StartsWith ("Waves - 07\nScore - 22\nTime - 00:", results.ResultText.text);
			// Holding Click for 1.1 seconds moves on to Over and restores normal time.
			Host.SetButton ("Click", true);
			Host.Run (1.1f);
			Assert.Equal ("Over", Game.ActiveScene);
			Assert.Equal (1f, Time.timeScale);
		}

		[Fact]
		public void Survive2WaveAskingForMoreTurretsThanPointsCompletesOnceThePlacedOnesAreKilled ()
		{
			Placeholders ();
			var session = survive2 (BodyPrefab (), out _);
			// With the ammo spawner off, only the wave built here runs.
			session.AmmoSpawner.enabled = false;
			// Six turrets are asked for but only four turret points exist, so four Enemy07 appear
			// within seven seconds. Killing them completes the wave.
			new Survive02EnemyWave (session).AddTurret ("Enemy07", 6).SpawnWave (3);
			Host.Run (7f);
			Assert.Equal (4, Count ("Enemy07"));
			KillAll ();
			Host.Frames (1);
			// The wave completed: the session moved on to its next wave.
			Assert.Equal (1, UnityEngine.Object.FindObjectOfType<Survive02ScoreCounter> ().Wave);
		}

		[Fact]
		public void Survive2CompletionKeepsTheBestTimeShowsTheResultsAndGoesOnOnAHeldClick ()
		{
			Placeholders ();
			// A stored best of 100 seconds would read 01:40. Completing after about 2 seconds
			// stores the shorter time, so the best time now starts with 00:0.
			PlayerPrefs.SetInt ("mission.time.Survive02", 100);
			var session = survive2 (BodyPrefab (), out var results);
			Host.Run (2f);
			session.Complete ();
			// 5.1 seconds after completion, the results show Complete with wave 01 and score 00.
			Host.Run (5.1f);
			Assert.True (results.CompleteText.enabled);
			Assert.StartsWith ("Waves - 01\nScore - 00\nTime - 00:0", results.ResultText.text);
			Assert.Equal ("00:0", MissionTimer.GetLevelTimeString ("Survive02", "").Substring (0, 4));
			// Holding Click for 1.1 seconds leaves the results for Menu.
			Host.SetButton ("Click", true);
			Host.Run (1.1f);
			Assert.Equal ("Menu", Game.ActiveScene);
		}

		[Fact]
		public void ShownRoomSpawnsItsEnemiesForTheLevelAndCountsThePointsTheyDrop ()
		{
			PlayerPrefs.SetInt ("mission.levels.BreakThrough01", 1);
			Placeholders ();
			var body = BodyPrefab ();
			Section section = null;
			BreakThrough01Room room = null;
			// Registered after Placeholders, so Enemy03 drops its point one unit above where it
			// dies.
			Host.Prefab ("Enemy03", go => {
				go.AddComponent<BoxCollider> ();
				var enemy = go.AddComponent<Enemy> ();
				enemy.DeathPrefabName = "Boom";
				enemy.DropPos = Vector3.up;
			});
			Host.AddScene ("BreakThrough01", () => {
				PlayerAndCamera (body);
				Object ("Session").AddComponent<BreakThrough01GameSession> ();
				section = Object ("Section").AddComponent<Section> ();
				room = Object ("Room").AddComponent<BreakThrough01Room> ();
				room.RoomSection = section;
				room.gameObject.AddComponent<BreakThrough01RoomEnemies> ();
				// Three spawners at x 0, 5 and 10, all at z 5.
				for (int i = 0; i < 3; i++) {
					var spawner = Object ("Spawner" + i, room.transform).AddComponent<BreakThrough01EnemySpawner> ();
					spawner.EnemyType = EnemyType.Enemy03;
					spawner.transform.position = new Vector3 (i * 5f, 0f, 5f);
				}
			});
			Host.LoadScene ("BreakThrough01");
			Host.Frames (4);

			// Showing the section spawns enemies for the level: two of them, worth two points in
			// total.
			section.Visible = true;
			Assert.Equal (2, room.PointCountTotal);
			Assert.Equal (2, Count ("Enemy03"));
			// The rifle's shot down +z kills the first; its point drops one unit above it.
			Host.SetButton ("Shoot", true);
			Host.Frames (1);
			Host.SetButton ("Shoot", false);
			Assert.Equal (1, Count ("Enemy03"));
			var point = UnityEngine.Object.FindObjectOfType<PointPickup> ();
			Assert.Equal (new Vector3 (0f, 1f, 5f), point.transform.position);
			// The spawned body is moved onto the point. Two frames later the room counts it and
			// the pickup is gone from the pool.
			body = UnityEngine.Object.FindObjectOfType<LocalPlayer> ();
			body.transform.position = point.transform.position;
			Host.Frames (2);
			Assert.Equal (1, room.PointCountCollected);
			Assert.Equal (0, Count ("PointPickup"));

			// Hiding the section removes its enemies. Showing it again spawns only for what is
			// still uncollected: a total of 1, with the enemy at (5, 0, 5).
			section.Visible = false;
			Assert.Equal (0, Count ("Enemy03"));
			section.Visible = true;
			Assert.Equal (1, room.PointCountTotal);
			Assert.Equal (new Vector3 (5f, 0f, 5f), UnityEngine.Object.FindObjectOfType<Enemy> ().transform.position);
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void Enemy02ShieldsOpenCloseExplodeAndRestoreAndTheBoundingAreaResetsPickups ()
		{
			Placeholders ();
			var clip = new AudioClip ();
			Host.Prefab ("Enemy02", go => {
				go.AddComponent<BoxCollider> ();
				go.AddComponent<AudioSource> ();
				var enemy = go.AddComponent<Enemy02> ();
				enemy.DeathPrefabName = "Boom";
				enemy.ShieldHits = new[] { clip };
				enemy.OpenScale = 2f;
				var shield = Object ("Shield", go.transform);
				// The shield sits one unit along -z from the enemy: with the enemy at (0, 0, 5) it
				// is at (0, 0, 4).
				shield.transform.localPosition = new Vector3 (0f, 0f, -1f);
				shield.AddComponent<BoxCollider> ();
				shield.AddComponent<Enemy02Shield> ();
			});
			var e02 = (Enemy02)PoolManager.Pool ("Enemy02", new Vector3 (0f, 0f, 5f), Quaternion.identity);
			var shield02 = e02.GetComponentInChildren<Enemy02Shield> ();
			Host.Frames (1);
			// A shield hit plays the one ShieldHits clip. 2.05 seconds later the shield stands
			// opened at x -2, and two seconds after that it is closed at (0, 0, 4).
			Hit (shield02);
			Assert.Same (clip, e02.GetComponent<AudioSource> ().played.Single ());
			Host.Run (2.05f);
			Assert.Equal (new Vector3 (-2f, 0f, 4f), shield02.transform.position);
			Host.Run (2f);
			Assert.Equal (new Vector3 (0f, 0f, 4f), shield02.transform.position);

			// Killing the enemy breaks the shield off with a Rigidbody of its own.
			Hit (e02);
			Assert.Null (shield02.transform.parent);
			Assert.NotNull (shield02.GetComponent<Rigidbody> ());
			// After ten frames the pool hands back the same enemy with the shield reattached in
			// place. The shield's Rigidbody is gone a frame later.
			Host.Frames (10);
			Assert.Same (e02, PoolManager.Pool ("Enemy02", new Vector3 (0f, 0f, 5f), Quaternion.identity));
			Assert.Same (e02.transform, shield02.transform.parent);
			Assert.Equal (new Vector3 (0f, 0f, 4f), shield02.transform.position);
			Host.Frames (1);
			Assert.Null (shield02.GetComponent<Rigidbody> ());

			Host.Scene (() => {
				var area = Object ("Area").AddComponent<BoxCollider> ();
				area.isTrigger = true;
				area.transform.position = new Vector3 (0f, 0f, -5f);
				area.gameObject.AddComponent<BoundingArea> ();
			});
			// At -10 on z for 0.3 seconds, the pickup would move 3 units to z -5. The check finds
			// it back at its spawn point, z -2, with zero velocity.
			var pickup = PoolManager.Pool ("AmmoPickup", new Vector3 (0f, 0f, -2f), Quaternion.identity);
			pickup.GetComponent<Rigidbody> ().velocity = new Vector3 (0f, 0f, -10f);
			Host.Run (0.3f);
			Assert.Equal (new Vector3 (0f, 0f, -2f), pickup.transform.position);
			Assert.Equal (Vector3.zero, pickup.GetComponent<Rigidbody> ().velocity);
		}
	}
}
