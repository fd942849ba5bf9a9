/*
 * Checks behaviours that need no network, each on its own test host scene. A test builds the scene
 * with Host.Scene, sets input, time or static settings, then asserts on active state, time scale,
 * camera rects, transforms, animator values and UI text. Host.Frames advances an exact number of
 * frames and Host.Run advances seconds. Static settings a test changes, the lens distance and the
 * build type, are set back before the test ends.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	public class SceneBehaviourTests : EngineTest
	{
		[Fact]
		public void ToggleCamerasFreezesTimeAndSwapsCamerasOnFire1 ()
		{
			GameObject cam1 = null, cam2 = null;
			Host.Scene (() => {
				cam1 = Object ("Cam1");
				cam2 = Object ("Cam2");
				var toggle = Object ("Toggle").AddComponent<ToggleCameras> ();
				toggle.Cam1 = cam1;
				toggle.Cam2 = cam2;
			});
			// After the first frame Cam1 is on and Cam2 is off.
			Host.Frames (1);
			Assert.True (cam1.activeSelf);
			Assert.False (cam2.activeSelf);

			Host.SetButton ("Fire1", true);
			Host.Frames (1);
			Assert.Equal (0f, Time.timeScale);
			Assert.False (cam1.activeSelf);
			Assert.True (cam2.activeSelf);

			// Fire1 is released for a frame between the two presses, so the second press counts as
			// a new one.
			Host.SetButton ("Fire1", false);
			Host.Frames (1);
			Host.SetButton ("Fire1", true);
			Host.Frames (1);
			Assert.Equal (1f, Time.timeScale);
			// Unfreezing brings back a time scale of 1 and a fixed step of 0.02.
			Assert.Equal (0.02f, Time.fixedDeltaTime);
			Assert.True (cam1.activeSelf);
		}

		[Fact]
		public void ViewSizeSplitsTheScreenByTheLensDistance ()
		{
			Camera left = null, right = null;
			// At distance 0 each camera gets half the width and the full height.
			FibrumController.distanceBetweenLens = 0f;
			Host.Scene (() => {
				left = Object ("LCamera").AddComponent<Camera> ();
				left.gameObject.AddComponent<ViewSize> ();
				right = Object ("RCamera").AddComponent<Camera> ();
				right.gameObject.AddComponent<ViewSize> ();
			});
			Host.Frames (1);
			Assert.Equal (new Rect (0f, 0f, 0.5f, 1f), left.rect);
			Assert.Equal (new Rect (0.5f, 0f, 0.5f, 1f), right.rect);

			FibrumController.distanceBetweenLens = 0.06f;
			Host.Frames (2);
			// At 0.06 the left view starts at x 0.03 with width 0.47 (0.5 - 0.03). Both views lose
			// 0.05 top and bottom, which gives y 0.05 and height 0.9.
			Assert.Equal (new Rect (0.03f, 0.05f, 0.47f, 0.9f), left.rect);
			Assert.Equal (new Rect (0.5f, 0.05f, 0.47f, 0.9f), right.rect);
			// The distance is static and would carry into later tests.
			FibrumController.distanceBetweenLens = 0f;
		}

		[Fact]
		public void StepByStepActivationLogsThenActivatesEachObjectInTurn ()
		{
			GameObject a = null, b = null;
			Text log = null;
			Host.Scene (() => {
				a = Object ("DoorA");
				b = Object ("DoorB");
				a.SetActive (false);
				b.SetActive (false);
				log = Object ("Log").AddComponent<Text> ();
				var steps = Object ("Steps").AddComponent<StepByStepActivation> ();
				steps.LogText = log;
				steps.Objects = new[] { a, b };
			});
			// Timeline: at 2.1 s DoorA is logged but still off; at 4.1 s DoorA is on; at 8.1 s
			// DoorB is logged and on. Each name is logged before its object turns on.
			Host.Run (2.1f);
			Assert.Equal ("DoorA\n", log.text);
			Assert.False (a.activeSelf);
			Host.Run (2f);
			Assert.True (a.activeSelf);
			Assert.False (b.activeSelf);
			Host.Run (4f);
			Assert.Equal ("DoorA\nDoorB\n", log.text);
			Assert.True (b.activeSelf);
		}

		[Fact]
		public void SpawnersPlaceTheirObjectsAndLevelPartsTurn ()
		{
			Transform body = null, point = null, volume = null, runner = null, wheel = null, rider = null;
			Host.Scene (() => {
				point = Object ("Point").transform;
				point.gameObject.tag = "SpawnPoint";
				point.position = new Vector3 (3f, 0f, 4f);
				point.rotation = Quaternion.Euler (0f, 90f, 0f);
				body = Object ("Body").transform;
				// The body is its own PlayerBody.
				PlayerTests.Set (body.gameObject.AddComponent<PlayerSpawnPosition> (), "PlayerBody", body);
				volume = Object ("Volume").transform;
				volume.position = point.position;
				volume.gameObject.AddComponent<SpawnVolumeSettings> ().Prefab = Host.Prefab ("Settings", null);
				runner = Object ("Runner").transform;
				runner.gameObject.AddComponent<Animator> ();
				runner.gameObject.AddComponent<Player03> ().CameraDirection = Object ("Camera").transform;
				runner.GetComponent<Player03> ().CameraDirection.rotation = Quaternion.Euler (0f, 90f, 0f);
				wheel = Object ("Wheel").transform;
				wheel.gameObject.AddComponent<LevelPart06Rotate01> ();
				rider = Object ("Rider", wheel).transform;
				rider.gameObject.AddComponent<LevelPart06Rotate02> ();
			});
			Host.SetAxis ("Horizontal", 1f);
			Host.SetAxis ("Vertical", 1f);
			Host.Run (1f);
			Assert.Equal (point.position, body.position);
			// The body takes both the position and the 90° yaw of the spawn point.
			Assert.Equal (90f, body.rotation.eulerAngles.y, 1);
			// The volume's first child is the spawned Settings prefab, at the volume's position.
			Assert.Equal (point.position, volume.GetChild (0).position);
			Assert.Equal (1f, runner.GetComponent<Animator> ().GetFloat ("speed"), 3);
			// Turning toward 135 degrees (45 from a camera at 90), not chasing its own facing.
			Assert.InRange (runner.rotation.eulerAngles.y, 70f, 135f);
			// After 1 s the wheel has turned 5° about z, while the rider on it keeps pointing up.
			Assert.Equal (5f, wheel.rotation.eulerAngles.z, 1);
			Assert.Equal (0f, Vector3.Angle (rider.up, Vector3.up), 1);
		}

		[Fact]
		public void LogoShowsOnlyOnRiftAndHudRowsStackForTheirTime ()
		{
			var row = Host.Prefab ("Row", r => {
				var hud_row = r.AddComponent<HudLogRow> ();
				hud_row.Text = r.AddComponent<Text> ();
				hud_row.Height = 30f;
				// The image's 0.5 alpha is what the second row reports as InitPanelAlpha.
				r.AddComponent<Image> ().color = new Color (0f, 0f, 0f, 0.5f);
			});
			var logos = new Canvas[2];
			// One Logo scene per build type, Rift first. The assertion below expects the canvases
			// enabled in that order: true, then false.
			foreach (var type in new[] { BuildType.WindowsRift, BuildType.Windows }) {
				PlatformInfo.BuildType = type;
				Host.Scene (() => Object ("Logo").AddComponent<LogoCanvas> ().gameObject.AddComponent<Canvas> ());
				Host.Frames (1);
			}
			PlatformInfo.BuildType = BuildType.None;
			Assert.Equal (new[] { true, false }, UnityEngine.Object.FindObjectsOfType<Canvas> ().Select (c => c.enabled));

			Host.Scene (() => Object ("Hud").AddComponent<HudLogCanvas> ().RowPrefab = row.GetComponent<HudLogRow> ());
			HudLogCanvas.Write ("one");
			// "one" has no duration and "two" has 1 s. The second row sits one Height (30) below
			// the first, and after 1.5 s only "one" is left.
			HudLogCanvas.Write ("two", 1f);
			Host.Frames (1);
			var rows = UnityEngine.Object.FindObjectsOfType<HudLogRow> ();
			Assert.Equal (new[] { "one", "two" }, rows.Select (r => r.Text.text));
			Assert.Equal (-30f, rows[1].transform.localPosition.y);
			Assert.Equal (0.5f, rows[1].InitPanelAlpha);
			Host.Run (1.5f);
			Assert.Equal ("one", UnityEngine.Object.FindObjectOfType<HudLogRow> ().Text.text);
		}
	}
}
