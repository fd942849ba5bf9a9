/*
 * Tests the local player's weapons and movement in a scene that the constructor builds afresh for
 * each test. The constructor registers prefabs for a three-weapon set, a camera rig and a player
 * body with movement, health, weapons and a weapons canvas. It then builds a floor, the camera and
 * body spawners, and a target box ten units ahead carrying two PlayerHealth handlers. It runs 0.3
 * s so the spawners create the body and its camera, and reads them back. Tests drive input through
 * Host buttons and axes, advance time with Host.Run, and read ammo, target health, traces, pooled
 * hit effects, sounds and positions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// The local body from its spawner, its camera rig, its weapons and a target with two hit handlers.
	public class PlayerTests : EngineTest
	{
		LocalPlayer body;
		PlayerCamera cam;
		GameObject target, floor;
		PlayerHealth[] hits;
		WeaponsCanvas canvas;
		/// <summary>
		/// Two separate clips let the tests tell a shot sound from an empty sound in the played
		/// list.
		/// </summary>
		readonly AudioClip shot = new AudioClip (), empty = new AudioClip ();

		WeaponManagerLocal weapons { get { return body.Shoot; } }
		/// <summary>
		/// Damage is read from the first handler only, counted down from its MaxHealth of 100.
		/// </summary>
		int damage { get { return 100 - hits[0].Health; } }
		/// <summary>
		/// The sight is searched by its clone name on every read, so it is null whenever no sight
		/// instance exists.
		/// </summary>
		Transform sight { get { return UnityEngine.Object.FindObjectsOfType<Transform> ().FirstOrDefault (t => t.name == "Sight(Clone)"); } }

		public PlayerTests ()
		{
			var weapons_prefab = Host.Prefab ("Weapons", w => {
				var rifle = Object ("Rifle", w.transform).AddComponent<AssaultRifle> ();
				rifle.BulletTrace = rifle.gameObject.AddComponent<LineRenderer> ();
				var heavy = Object ("Heavy", w.transform).AddComponent<HeavyRifle> ();
				heavy.BulletTrace = heavy.gameObject.AddComponent<LineRenderer> ();
				heavy.Particles = heavy.gameObject.AddComponent<ParticleSystem> ();
				var gun = Object ("Shotgun", w.transform).AddComponent<Shootgun> ();
				gun.BulletTraces = new[] { 1, 2, 3 }.Select (i => Object ("Trace", gun.transform).AddComponent<LineRenderer> ()).ToArray ();
				gun.Spread = 0.01f;
				foreach (var weapon in w.GetComponentsInChildren<BaseWeapon> ()) {
					weapon.HitPrefabName = "Hit";
					weapon.ShootSounds = new[] { shot };
					weapon.EmptySounds = new[] { empty };
					// A Frequency of 4 is what the fire-rate test counts on: about one second of
					// holding Shoot spends four rounds.
					weapon.Frequency = 4f;
				}
			});
			// Hit effects live 0.5 s, so the rifle test's 0.6 s wait leaves none active.
			Host.Prefab ("Hit", h => h.AddComponent<PoolObject> ().LifeTime = 0.5f);
			var rig = Host.Prefab ("Camera", c => {
				var pc = c.AddComponent<PlayerCamera> ();
				pc.Direction = Object ("Head", c.transform).transform;
				pc.Aim = Object ("Aim", pc.Direction).transform;
				pc.Aim.localPosition = new Vector3 (0f, 0f, 20f);
			});
			var body_prefab = Host.Prefab ("Body", b => {
				b.tag = "Player";
				b.AddComponent<LocalPlayer> ();
				b.AddComponent<TeamPlayer> ();
				b.AddComponent<PlayerHealth> ();
				var rb = b.AddComponent<Rigidbody> ();
				rb.useGravity = false;
				b.AddComponent<CapsuleCollider> ().center = new Vector3 (0f, 1f, 0f);
				var move = b.AddComponent<PlayerClientMove> ();
				move.Rigidbody = rb;
				move.Model = Object ("Model", b.transform).AddComponent<Animator> ();
				// A mask of -1 has every layer bit set, so any collider, the floor included,
				// counts as ground.
				Set (move, "GroundedLayerMask", (LayerMask)(-1));
				var shoot = b.AddComponent<WeaponManagerLocal> ();
				shoot.WeaponsPrefab = weapons_prefab;
				shoot.WeaponSightPrefab = Host.Prefab ("Sight", null);
				shoot.BulletSpawnPosition = Object ("Muzzle", b.transform).transform;
				// Muzzle, camera spawn and target centre all sit at height 1.5, so a straight shot
				// runs along z at y = 1.5.
				shoot.BulletSpawnPosition.localPosition = new Vector3 (0f, 1.5f, 0f);
				shoot.AudioSource = b.AddComponent<AudioSource> ();
				shoot.MuzleFlashLight = b.AddComponent<Light> ();
				var c = Object ("WeaponsCanvas", b.transform).AddComponent<WeaponsCanvas> ();
				c.Weapons = shoot;
				c.ActiveColor = Color.red;
				c.GamepadIcon = Object ("Gamepad", c.transform);
				c.Icons = new[] { 1, 2, 3 }.Select (i => Object ("Icon", c.transform).AddComponent<Image> ()).ToArray ();
			});
			Host.Scene (() => {
				floor = Object ("Floor");
				floor.transform.position = new Vector3 (0f, -0.5f, 0f);
				floor.AddComponent<BoxCollider> ().size = new Vector3 (100f, 1f, 100f);
				var spawn = Object ("CameraSpawn").AddComponent<CameraSpawn> ();
				spawn.Prefab = rig.GetComponent<PlayerCamera> ();
				spawn.transform.position = new Vector3 (0f, 1.5f, 0f);
				Object ("BodySpawn").AddComponent<PlayerBodySpawn> ().Prefab = body_prefab.GetComponent<LocalPlayer> ();
				target = Object ("Target");
				target.transform.position = new Vector3 (0f, 1.5f, 10f);
				// The box is 1 deep around z = 10, so its front face is at z = 9.5. Traces end
				// there, the hit effect sits 0.1 nearer at 9.4, and the sight sits at 9.45.
				target.AddComponent<BoxCollider> ().size = new Vector3 (4f, 4f, 1f);
				// Two handlers on one object check that a hit reaches every handler of the
				// collider.
				hits = new[] { target.AddComponent<PlayerHealth> (), target.AddComponent<PlayerHealth> () };
				foreach (var h in hits) h.MaxHealth = 100;
			});
			Host.Run (0.3f);
			body = UnityEngine.Object.FindObjectOfType<LocalPlayer> ();
			cam = body.Camera;
			canvas = body.GetComponentInChildren<WeaponsCanvas> ();
		}

		/// Sets a private serialized field, as the prefab would.
		internal static void Set (object target, string field, object value)
		{
			// Writes a non-public instance field by name. A missing name makes GetField return
			// null, and the SetValue call then throws.
			target.GetType ().GetField (field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue (target, value);
		}

		/// <summary>
		/// Holds the button for one frame plus the given seconds, then releases it and runs 0.3 s
		/// more. Every Press therefore advances time by at least 0.3 s.
		/// </summary>
		static void Press (string button, float seconds = 0f)
		{
			Host.SetButton (button, true);
			Host.Frames (1);
			if (seconds > 0f) Host.Run (seconds);
			Host.SetButton (button, false);
			Host.Run (0.3f);
		}

		[Fact]
		public void AssaultRifleSpendsARoundAndHitsEveryHandlerOfTheAimedCollider ()
		{
			Host.SetButton ("Shoot", true);
			Host.Frames (1);
			// One frame of holding fires one rifle round: ammo goes from 100 to 99, and each
			// handler loses 1 health.
			Assert.Equal (99, weapons.AmmoCount);
			Assert.All (hits, h => Assert.Equal (99, h.Health));
			var trace = weapons.CurrentWeapon.GetComponent<LineRenderer> ();
			Assert.True (trace.enabled);
			Assert.Equal (new Vector3 (0f, 1.5f, 9.5f), trace.positions[1]);
			var hit = UnityEngine.Object.FindObjectOfType<PoolObject> ();
			Assert.Equal (new Vector3 (0f, 1.5f, 9.4f), hit.transform.position);
			Assert.Equal (new[] { shot }, body.GetComponent<AudioSource> ().played);
			Assert.True (body.GetComponent<Light> ().enabled);
			Host.SetButton ("Shoot", false);
			Host.Run (0.6f);
			Assert.False (trace.enabled);
			Assert.Null (UnityEngine.Object.FindObjectOfType<PoolObject> ());
			Press ("Shoot");
			// The next shot reuses the same pooled hit object instead of creating a new one.
			Assert.Same (hit, UnityEngine.Object.FindObjectOfType<PoolObject> ());
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void HeavyRifleAndShotgunSpendAndDamageByTheirRulesAndSoundEmpty ()
		{
			Press ("SwitchWeapon");
			Press ("Shoot");
			// One heavy shot spends 10 rounds (100 to 90) and deals 6 damage.
			Assert.Equal (90, weapons.AmmoCount);
			Assert.Equal (6, damage);
			weapons.SetAmmo (3);
			Press ("Shoot");
			// With only 3 rounds left, the shot spends all 3 and adds 3 damage (6 to 9). The
			// following shot without ammo deals nothing and plays the empty sound.
			Assert.Equal (0, weapons.AmmoCount);
			Assert.Equal (9, damage);
			Press ("Shoot");
			Assert.Equal (9, damage);
			Assert.Same (empty, body.GetComponent<AudioSource> ().played.Last ());

			Press ("SwitchWeapon");
			weapons.AddAmmo (10);
			Press ("Shoot");
			// The second switch selects the shotgun. With 10 rounds added, one shot spends 3,
			// leaving 7, and deals 6 damage (9 to 15).
			Assert.Equal (7, weapons.AmmoCount);
			Assert.Equal (15, damage);
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void FireRateLimitsShotsAndAPausedGameNeverFires ()
		{
			Press ("Shoot", 59f / 60f);
			// One frame plus 59/60 s of holding at Frequency 4 fires four rounds, 100 to 96.
			Assert.Equal (96, weapons.AmmoCount);
			Time.timeScale = 0f;
			// With timeScale at 0, a full second of holding spends nothing.
			Press ("Shoot", 1f);
			Assert.Equal (96, weapons.AmmoCount);
		}

		[Fact]
		public void ShotsSpareTheOwnPlayerAndTeamMates ()
		{
			target.tag = "Player";
			Press ("Shoot");
			target.tag = "RemotePlayer";
			var team = target.AddComponent<TeamPlayer> ();
			Press ("Shoot");
			// Nothing is hit when the target is tagged Player, nor when it carries a TeamPlayer on
			// the default team, which matches the body's own unset TeamPlayer.
			Assert.Equal (0, damage);
			team.TeamID = RoomObjectID.Team1;
			Press ("Shoot");
			// Only once the target is on Team1 does a rifle shot land for 1 damage.
			Assert.Equal (1, damage);
		}

		[Fact]
		public void SwitchingWrapsAndTheCanvasHighlightsTheCurrentWeaponUntilShowTimeout ()
		{
			Assert.True (canvas.Icons[0].enabled);
			Assert.True (canvas.GamepadIcon.activeSelf);
			Host.Run (1f);
			// The icon and gamepad hint show for 1 s after spawn, then hide.
			Assert.False (canvas.Icons[0].enabled);
			Assert.False (canvas.GamepadIcon.activeSelf);

			var changes = new List<int> ();
			weapons.WeaponChanged += (m, w, i) => changes.Add (i);
			Press ("SwitchWeapon");
			Assert.IsType<HeavyRifle> (weapons.CurrentWeapon);
			Assert.Equal (new[] { canvas.InactiveColor, Color.red, canvas.InactiveColor }, canvas.Icons.Select (i => i.color));
			Assert.True (canvas.Icons[1].enabled);
			Assert.False (canvas.GamepadIcon.activeSelf);
			Host.Run (1f);
			Assert.False (canvas.Icons[1].enabled);

			Press ("SwitchWeapon");
			Press ("SwitchWeapon");
			// Switching runs from 0 to 1 to 2 and wraps back to 0. Only the current weapon's
			// object stays active.
			Assert.Equal (new[] { 1, 2, 0 }, changes);
			Assert.Equal (new[] { true, false, false }, weapons.Weapons.Select (w => w.gameObject.activeSelf));
		}

		[Fact]
		public void SightSitsOnSurfacesFarFromTheAimAndTheAimHidesWithoutAmmo ()
		{
			// The target face at z = 9.5 is far enough from the aim, 20 units ahead of the head,
			// to carry the sight. Moved so its face is at 16.5, it is close to the aim and the
			// sight is removed.
			Assert.Equal (new Vector3 (0f, 1.5f, 9.45f), sight.position);
			target.transform.position = new Vector3 (0f, 1.5f, 17f);
			Host.Frames (1);
			Assert.Null (sight);

			target.transform.position = new Vector3 (0f, 1.5f, 10f);
			weapons.SetAmmo (0);
			Host.Frames (1);
			// With no ammo the aim hides. One added round shows it again, and firing that round
			// hides it once more.
			Assert.False (cam.Aim.gameObject.activeSelf);
			Assert.Null (sight);
			weapons.AddAmmo (1);
			Host.Frames (1);
			Assert.True (cam.Aim.gameObject.activeSelf);
			Press ("Shoot");
			Assert.False (cam.Aim.gameObject.activeSelf);
		}

		[Fact]
		public void BodyMovesWhereTheCameraFacesUntilInputIsDisabled ()
		{
			cam.Direction.rotation = Quaternion.Euler (0f, 90f, 0f);
			Host.SetAxis ("Vertical", 1f);
			Host.Run (0.5f);
			Assert.True (body.transform.position.x > 4f);
			Assert.Equal (0f, body.transform.position.z, 3);
			// A head turned 90° about y makes the Vertical axis move the body along +x and turn it
			// to face 90°.
			Assert.Equal (90f, body.transform.rotation.eulerAngles.y, 1);
			Assert.True (body.Move.Model.GetFloat ("speed") > 0f);

			body.Move.DisableInput ();
			// 0.2 s lets the body settle after input is disabled, before its x position is
			// compared over a further 0.5 s.
			Host.Run (0.2f);
			var x = body.transform.position.x;
			Host.Run (0.5f);
			Assert.Equal (x, body.transform.position.x);
		}

		[Fact]
		public void BodyJumpsLandsAndStandsOnSlopesUnder60Degrees ()
		{
			var grounded = new List<bool> ();
			body.Move.IsGroundedChanged += grounded.Add;
			Press ("Jump");
			var height = body.transform.position.y;
			Assert.True (height > 1f);
			// A second press in the air gives no second jump.
			Press ("Jump");
			Assert.True (body.transform.position.y < height);
			Host.Run (2f);
			// The jump and the landing each raise IsGroundedChanged exactly once, first false and
			// then true.
			Assert.Equal (new[] { false, true }, grounded);
			Assert.Equal (0f, body.transform.position.y, 0);

			foreach (var angle in new[] { 45f, 70f }) {
				floor.transform.rotation = Quaternion.Euler (0f, 0f, angle);
				// The floor, tilted by the angle about z, is lowered by 1.1/cos(angle): about 1.56
				// at 45° and 3.22 at 70°. The body should stand on the 45° slope but not on the
				// 70° one.
				floor.transform.position = new Vector3 (0f, 0.75f - 1.1f / Mathf.Cos (angle * Mathf.Deg2Rad), 0f);
				body.transform.position = Vector3.zero;
				Host.Frames (2);
				Assert.Equal (angle < 60f, body.Move.IsGrounded);
			}
		}
	}
}
