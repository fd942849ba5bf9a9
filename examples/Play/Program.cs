// The start: plays the engine's part for the scripts. It registers what they load by name (blank placeholders
// for art), builds the boot scene, the missions menu and the Survive 1 mission as a scene file would hold them,
// and runs frames. Given a mission's name it clicks that mission's button as the gaze pointer would, plays the
// mission with the fire action held, and prints the HUD texts the scripts set.
using System;
using System.Linq;
using Oblerio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Registers named resources and prefabs with Host, builds three scenes from builder lambdas, then
/// drives frames and prints the enabled HUD texts. The scene lambdas capture the prefabs made
/// earlier in Main (rig, body, button), so every load builds fresh scene objects from the same
/// prefabs. All registration happens before Host.LoadScene, because scene components look prefabs
/// up by name. Main returns 1 only when no button opens the named mission, and 0 in every other
/// case.
/// </summary>
static class Program
{
	static GameObject Node (string name, Transform parent = null)
	{
		var go = new GameObject (name);
		// SetParent with false keeps the local values, so a new child sits exactly on its parent.
		if (parent != null) go.transform.SetParent (parent, false);
		return go;
	}

	static Text Label (string name, Transform parent, string text = "")
	{
		var label = Node (name, parent).AddComponent<Text> ();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Only enabled texts that are not empty are printed, and newlines become " | " so each label
	/// stays on one line.
	/// </summary>
	static void Print (string title)
	{
		Console.WriteLine ("== " + title);
		foreach (var text in UnityEngine.Object.FindObjectsOfType<Text> ())
			if (text.enabled && text.text != "") Console.WriteLine ("   " + text.name + ": " + text.text.Replace ("\n", " | "));
	}

	static int Main (string[] args)
	{
		Host.Reset ();
		Host.Resource ("HardcodeMixer", new AudioMixer ());
		// One enemy prefab is registered per EnemyType name, so any type a level pools is found,
		// and all of them share this setup.
		foreach (var name in Enum.GetNames (typeof (EnemyType)))
			Host.Prefab (name, go => {
				go.AddComponent<BoxCollider> ();
				var enemy = go.AddComponent<Enemy> ();
				enemy.DeathPrefabName = "Boom";
				// The point drops back at the player, who stands 10 units in front.
				enemy.DropPos = new Vector3 (0f, 0f, -10f);
			});
		// A trigger collider on a Rigidbody without gravity lets the player's collider raise
		// OnTriggerEnter while the pickup stays in place.
		foreach (var name in new[] { "PointPickup", "AmmoPickup" })
			Host.Prefab (name, go => {
				go.AddComponent<BoxCollider> ().isTrigger = true;
				go.AddComponent<Rigidbody> ().useGravity = false;
				if (name == "PointPickup") go.AddComponent<PointPickup> (); else go.AddComponent<BasePickup> ();
			});
		foreach (var name in new[] { "Hit", "Boom", "PlayerDeath" })
			Host.Prefab (name, go => go.AddComponent<PoolObject> ().LifeTime = 1f);

		var rig = Host.Prefab ("CameraRig", go => {
			var cam = go.AddComponent<PlayerCamera> ();
			cam.Direction = go.transform;
			cam.Aim = Node ("Aim", go.transform).transform;
			cam.Aim.localPosition = new Vector3 (0f, 0f, 10f);
		}).GetComponent<PlayerCamera> ();
		var body = Host.Prefab ("Body", go => {
			// BasePickup only collects on colliders tagged "Player".
			go.tag = "Player";
			go.AddComponent<Rigidbody> ().useGravity = false;
			go.AddComponent<CapsuleCollider> ();
			go.AddComponent<PlayerHealth> ();
			var weapons = go.AddComponent<WeaponManagerLocal> ();
			weapons.BulletSpawnPosition = go.transform;
			weapons.AudioSource = go.AddComponent<AudioSource> ();
			weapons.WeaponSightPrefab = Host.Prefab ("Sight", null);
			weapons.WeaponsPrefab = Host.Prefab ("Weapons", w => {
				var rifle = Node ("AssaultRifle", w.transform).AddComponent<AssaultRifle> ();
				rifle.BulletTrace = rifle.gameObject.AddComponent<LineRenderer> ();
				rifle.HitPrefabName = "Hit";
				// The same clip array serves both shooting and firing empty.
				rifle.ShootSounds = rifle.EmptySounds = new[] { new AudioClip () };
				rifle.Frequency = 4f;
			});
			go.AddComponent<LocalPlayer> ();
		}).GetComponent<LocalPlayer> ();
		var button = Host.Prefab ("MissionButton", go => {
			var b = go.AddComponent<StartVrMissionButton> ();
			b.Text = Label ("Text", go.transform);
			b.Price = Label ("Price", go.transform);
			b.Time = Label ("Time", go.transform);
			b.Question = Label ("Question", go.transform);
			b.BlockedImage = Node ("BlockedImage", go.transform).AddComponent<Image> ();
		});

		Host.AddScene ("Boot", () => Node ("Boot").AddComponent<ResetScene> ().VersionText = Label ("Version", null, "Oblerio"));
		Host.AddScene ("Menu", () => {
			Node ("CameraSpawn").AddComponent<CameraSpawn> ().Prefab = rig;
			Node ("Store").AddComponent<StoreManager> ();
			var menu = Node ("Missions");
			menu.AddComponent<VrMissionsMenu> ();
			menu.AddComponent<VrMissionsButtons> ().ButtonPrefab = button;
		});
		Host.AddScene ("Survive01", () => {
			Node ("CameraSpawn").AddComponent<CameraSpawn> ().Prefab = rig;
			Node ("PlayerBodySpawn").AddComponent<PlayerBodySpawn> ().Prefab = body;
			var session = Node ("Session").AddComponent<SurviveGameSession> ();
			session.DropPrefabName = "PointPickup";
			Node ("Respawn").AddComponent<Survive01RespawnSequence> ();
			Node ("GameOver").AddComponent<GameOverSequence> ().GameOverScene = "Menu";
			Node ("Complete").AddComponent<CompleteSequence> ();
			var counter = Node ("PointCounter").AddComponent<SurvivePointPickupCounterCanvas> ();
			counter.text = counter.gameObject.AddComponent<Text> ();
			counter.image = counter.gameObject.AddComponent<Image> ();
			var levels = Node ("Levels");
			// The levels sit 10 units ahead of the origin, where the body spawns. An enemy there
			// with DropPos (0, 0, -10) drops its point back at z = 0, within the player's reach.
			levels.transform.position = new Vector3 (0f, 0f, 10f);
			levels.AddComponent<Survive01Level05> ();
			levels.AddComponent<Survive01Level06> ();
			// The levels start inactive and are listed in ActivateGameObjects for the mission
			// start.
			levels.SetActive (false);
			var start = Node ("MissionStart");
			start.AddComponent<AmmoPickupSpawner> ();
			start.AddComponent<SurviveMissionStart> ().ActivateGameObjects = new[] { levels };
		});

		Host.LoadScene ("Boot");
		Host.Frames (1);
		Print ("Boot");
		// Two more frames let the boot scene's scripts run before the menu is printed; the title
		// shows the scene that is active.
		Host.Frames (2);
		Print ("Missions menu (" + Game.ActiveScene + ")");
		// With no mission name, only the boot and menu texts are printed.
		if (args.Length == 0) return 0;

		// The first button whose Level equals the argument is used when several match.
		var mission = UnityEngine.Object.FindObjectsOfType<StartVrMissionButton> ().FirstOrDefault (b => b.Level == args[0]);
		if (mission == null) {
			Console.WriteLine ("No mission button opens " + args[0]);
			return 1;
		}
		// One second of play lets the scene change take effect.
		mission.OnGazeTrigger ();
		Host.Run (1f);
		if (Game.ActiveScene != args[0]) {
			Console.WriteLine ("== " + args[0] + " did not open; still in " + Game.ActiveScene);
			// A mission that stays closed still exits with 0.
			return 0;
		}
		// Shoot stays held for the rest of the run. The loop prints after 10, 20 and 30 seconds
		// and stops when second reaches 40.
		Host.SetButton ("Shoot", true);
		for (int second = 10; second <= 30; second += 10) {
			Host.Run (10f);
			Print (args[0] + " after " + second + " s");
		}
		return 0;
	}
}
