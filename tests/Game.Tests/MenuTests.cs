/*
 * Drives the game's menus through the test host. Each test registers scenes or prefabs with
 * builder callbacks, loads a scene, then advances it with Host.Frames or Host.Run. Input goes in
 * through Host.SetButton, SetKey and SetAxis before the test checks texts, active objects, time
 * scale and the active scene. Every line the host logs is collected in log, so analytics events
 * can be matched by prefix. The constructor subscribes to that log, and Dispose unsubscribes and
 * resets the static state some tests change: the bought flag for level_002, the build type and the
 * online player count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Oblerio.Tests
{
	/// Boot, missions menu, pause menu, volume and the invite popup.
	public class MenuTests : EngineTest
	{
		readonly List<string> log = new List<string> ();

		public MenuTests () { Host.Logged += log.Add; }

		public override void Dispose ()
		{
			Host.Logged -= log.Add;
			// These three values are static and outlive the test instance. Left set, they would
			// change how later tests see paid levels, the GearVR build check and the online count.
			InAppBilling.MarkBought ("level_002", false);
			PlatformInfo.BuildType = BuildType.None;
			ClientManager.OnlinePlayersCount = 0;
			base.Dispose ();
		}

		/// <summary>
		/// Registers a conversion from stored version 0.9 to the current GameConfig version. Runs
		/// is static, so it counts across both boots of the test that uses it.
		/// </summary>
		class UpgradeConverter : VersionConverter
		{
			public static int Runs;
			void Start () { AddConverter ("0.9", GameConfig.Data.Version); }
			public override void Exec () { Runs++; }
		}

		/// <summary>
		/// A weapon whose shot does nothing, which is enough for WeaponManagerLocal to hold a
		/// weapon in the multiplayer pause test.
		/// </summary>
		class NoWeapon : BaseWeapon
		{
			protected override IEnumerator Shoot (Vector3 from_pos, Vector3 to_pos) { yield break; }
			public override void ListenRemoteEvents (NetworkObject net) { }
		}

		/// <summary>
		/// Creates a named object under parent, adds a Text to it and sets the starting text.
		/// </summary>
		static Text Label (string name, Transform parent, string text = "")
		{
			var label = Object (name, parent).AddComponent<Text> ();
			label.text = text;
			return label;
		}

		/// The player's camera spawner; its rig is a prefab whose head and aim are its root.
		static PlayerCamera CameraRig ()
		{
			var rig = Host.Prefab ("Camera", go => {
				var cam = go.AddComponent<PlayerCamera> ();
				cam.Direction = cam.Aim = go.transform;
			}).GetComponent<PlayerCamera> ();
			// A scene object spawns the rig from this prefab. The prefab's component is returned
			// so callers can hand it to other spawners.
			Object ("CameraSpawn").AddComponent<CameraSpawn> ().Prefab = rig;
			return rig;
		}

		[Fact]
		public void BootRunsTheConverterOfTheStoredVersionOnceStoresTheVersionAndMovesOn ()
		{
			// The stored version 0.9 makes the first boot run the converter. That boot then stores
			// 1.0, so the second pass through the loop finds nothing to convert and Runs stays at
			// 1.
			PlayerPrefs.SetString ("hardcode.version", "0.9");
			UpgradeConverter.Runs = 0;
			Text version = null;
			Host.AddScene ("Boot", () => {
				version = Label ("Version", null, "Oblerio");
				var boot = Object ("Boot");
				boot.AddComponent<ResetScene> ().VersionText = version;
				boot.AddComponent<UpgradeConverter> ();
			});
			Host.AddScene ("Menu", () => { });
			// Boot is loaded twice. After one frame the version text has gained a line with v1.0,
			// and after a second frame the boot has moved on to Menu.
			for (int run = 0; run < 2; run++) {
				Host.LoadScene ("Boot");
				Host.Frames (1);
				Assert.Equal ("Oblerio\nv1.0", version.text);
				Host.Frames (1);
				Assert.Equal ("Menu", Game.ActiveScene);
			}
			Assert.Equal (1, UpgradeConverter.Runs);
			Assert.Equal ("1.0", PlayerPrefs.GetString ("hardcode.version"));
			Assert.Empty (Host.Errors);
		}

		/// The missions menu with a store; returns the grid's buttons.
		StartVrMissionButton[] MissionsMenu (bool blocked_on_gear_vr = false)
		{
			// Each grid button is cloned from this prefab. Its four labels and its blocked image
			// are the parts the tests read to see a level's state.
			var prefab = Host.Prefab ("MissionButton", go => {
				var b = go.AddComponent<StartVrMissionButton> ();
				b.BlockedOnGearVR = blocked_on_gear_vr;
				b.Text = Label ("Text", go.transform);
				b.Price = Label ("Price", go.transform);
				b.Time = Label ("Time", go.transform);
				b.Question = Label ("Question", go.transform);
				b.BlockedImage = Object ("BlockedImage", go.transform).AddComponent<Image> ();
			});
			Host.AddScene ("Menu", () => {
				Object ("Store").AddComponent<StoreManager> ();
				var menu = Object ("Missions");
				menu.AddComponent<VrMissionsMenu> ();
				menu.AddComponent<VrMissionsButtons> ().ButtonPrefab = prefab;
			});
			foreach (var level in new[] { "Collect01", "Collect02" }) Host.AddScene (level, () => { });
			Host.LoadScene ("Menu");
			// Two frames let the menu components start and fill the grid before the buttons are
			// collected.
			Host.Frames (2);
			return UnityEngine.Object.FindObjectsOfType<StartVrMissionButton> ();
		}

		[Fact]
		public void MissionsGridOpensAFreeLevelAfterTheFadeAndKeepsAPaidOneLocked ()
		{
			// Progress is recorded before the menu scene loads, since the grid reads it when it
			// starts.
			MissionStats.LevelDone ("BreakThrough01", 3);
			var buttons = MissionsMenu ();
			var music = Object ("Music").AddComponent<AudioSource> ();
			music.isPlaying = true;
			music.gameObject.AddComponent<MusicManager> ();
			var main = Object ("Main");
			var options = Object ("Options");
			options.SetActive (false);
			// The switch button closes main, opens options at once and plays the click clip. The
			// test registers that clip under its resource name first.
			var forward = Object ("ToOptions", main.transform).AddComponent<SwitchMenuButton> ();
			forward.OpenMenu = options;
			forward.CloseMenu = main;
			var click = new AudioClip ();
			Host.Resource ("Click_Electronic_10", click);
			forward.OnGazeTrigger ();
			Assert.True (options.activeSelf && !main.activeSelf);
			Assert.Contains (UnityEngine.Object.FindObjectsOfType<AudioSource> (), s => s.played.Contains (click));

			// The grid has 25 buttons. The fourth has no text and shows the question mark and the
			// blocked image, and the menu tracks four paid buttons.
			Assert.Equal (25, buttons.Length);
			Assert.Equal (new[] { "Collect 1", "Collect 2", "Collect 3", "" }, new[] { buttons[0].Text.text, buttons[1].Text.text, buttons[2].Text.text, buttons[3].Text.text });
			Assert.Equal ("Work in Progress", buttons[2].Time.text);
			Assert.Equal ("3/10", buttons[5].Time.text);
			Assert.True (buttons[3].Question.enabled && buttons[3].BlockedImage.enabled);
			Assert.Equal (4, UnityEngine.Object.FindObjectOfType<VrMissionsMenu> ().PaidButtons.Count);

			// Collect 2 is paid: a second after the trigger it shows its price instead of its
			// time, and the scene stays Menu. The empty fourth button starts nothing either.
			buttons[1].OnGazeTrigger ();
			buttons[3].OnGazeTrigger ();
			Host.Run (1f);
			Assert.True (buttons[1].Price.enabled && !buttons[1].Time.enabled);
			Assert.Equal ("Menu", Game.ActiveScene);

			// Collect 1 is free. The music stops within a frame, but the scene only changes once
			// the half-second fade has run.
			buttons[0].OnGazeTrigger ();
			Host.Frames (1);
			Assert.False (music.isPlaying);
			Assert.Equal ("Menu", Game.ActiveScene);
			Host.Run (0.5f);
			Assert.Equal ("Collect01", Game.ActiveScene);
			// The analytics line names the clone of the button prefab and the level it loads.
			Assert.Contains (log, l => l.StartsWith ("Analytics: MissionButton(Clone) level.load name Collect01"));
			Assert.Empty (Host.Errors);
		}

		/// A pause menu of type T over a player body from the prefab that make_body builds.
		static T PauseScene<T> (System.Action<GameObject> make_body) where T : PauseMenu
		{
			T menu = null;
			Host.Scene (() => {
				var rig = CameraRig ();
				// The menu camera prefab carries its own CameraSpawn of the same rig. The body
				// prefab gets a LocalPlayer after make_body has added its parts.
				var menu_camera = Host.Prefab ("MenuCamera", go => go.AddComponent<CameraSpawn> ().Prefab = rig);
				Object ("BodySpawn").AddComponent<PlayerBodySpawn> ().Prefab = Host.Prefab ("Body", make_body).AddComponent<LocalPlayer> ();
				var go = Object ("Pause");
				menu = go.AddComponent<T> ();
				menu.CameraSpawnPrefab = menu_camera.GetComponent<CameraSpawn> ();
				go.AddComponent<AlignMenuCamera> ();
				Object ("Resume", go.transform).AddComponent<UnpauseMenuButton> ();
				Label ("RotateMode", go.transform).gameObject.AddComponent<GamePadLookButton> ().Text = Label ("Label", go.transform);
			});
			// One frame lets the spawners create the player camera and the body before the menu is
			// returned.
			Host.Frames (1);
			return menu;
		}

		[Fact]
		public void PauseStopsTimeAndSwapsToTheMenuCameraAndUnpauseRestores ()
		{
			var menu = PauseScene<PauseMenu> (body => { });
			Object ("GamePad").AddComponent<GamePadLook> ();
			PlayerCamera player_camera = null;
			// The callback runs for the camera already spawned, since player_camera is used on the
			// next lines. At the end the same call checks that unpausing gave back this camera
			// rather than a new one.
			CameraSpawn.OnCameraSpawn (cam => player_camera = cam);
			// The menu's own camera sits under it and starts inactive, so the search includes
			// inactive children.
			var menu_camera = menu.GetComponentsInChildren<PlayerCamera> (true)[0];
			Assert.True (player_camera.gameObject.activeSelf && !menu_camera.gameObject.activeSelf);

			// Pause is held as a button. Four frames let the menu react, stop game time and swap
			// the cameras.
			Host.SetButton ("Pause", true);
			Host.Frames (4);
			Assert.Equal (0f, GameTime.Scale);
			Assert.True (!player_camera.gameObject.activeSelf && menu_camera.gameObject.activeSelf);
			Assert.True (menu.GetComponent<AlignMenuCamera> ().enabled);
			var rotate = menu.GetComponentInChildren<GamePadLookButton> ();
			Assert.Equal ("Smooth Rotation", rotate.Text.text);
			// Each trigger flips the rotate mode and its label.
			rotate.OnGazeTrigger ();
			Assert.Equal ("Fixed Speed Rotation", rotate.Text.text);

			menu.GetComponentInChildren<UnpauseMenuButton> ().OnGazeTrigger ();
			Host.Frames (1);
			Assert.Equal (1f, GameTime.Scale);
			Assert.True (player_camera.gameObject.activeSelf && !menu_camera.gameObject.activeSelf);
			Assert.False (menu.GetComponent<AlignMenuCamera> ().enabled);
			CameraSpawn.OnCameraSpawn (cam => Assert.Same (player_camera, cam));
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void MultiplayerPauseBlocksOnlyTheLocalPlayersInput ()
		{
			var menu = PauseScene<MultiplayerPauseMenu> (body => {
				var shoot = body.AddComponent<WeaponManagerLocal> ();
				shoot.WeaponsPrefab = Host.Prefab ("Weapons", go => Object ("Rifle", go.transform).AddComponent<NoWeapon> ());
				shoot.WeaponSightPrefab = Host.Prefab ("Sight", null);
				shoot.BulletSpawnPosition = body.transform;
				var move = body.AddComponent<PlayerClientMove> ();
				move.Rigidbody = body.AddComponent<Rigidbody> ();
				move.Model = body.AddComponent<Animator> ();
				body.AddComponent<CapsuleCollider> ();
			});
			var player = UnityEngine.Object.FindObjectOfType<LocalPlayer> ();
			// Moving right and pressing Escape together checks the multiplayer menu: it keeps game
			// time at 1 but disables shooting and holds the body still, so velocity x stays 0.
			Host.SetAxis ("Horizontal", 1f);
			Host.SetKey (KeyCode.Escape, true);
			Host.Frames (4);
			Assert.Equal (1f, GameTime.Scale);
			Assert.False (player.Shoot.enabled);
			Assert.Equal (0f, player.Move.Rigidbody.velocity.x);
			Assert.NotNull (menu.GetComponentInChildren<UnpauseMenuButton> ());
			// The rotate-mode button that PauseScene adds is not found under the multiplayer menu.
			Assert.Null (menu.GetComponentInChildren<GamePadLookButton> ());

			menu.GetComponentInChildren<UnpauseMenuButton> ().OnGazeTrigger ();
			// After unpausing, the Horizontal axis, still set, moves the body again within 0.2
			// seconds.
			Host.Run (0.2f);
			Assert.True (player.Shoot.enabled);
			Assert.True (player.Move.Rigidbody.velocity.x > 0f);
			Assert.Empty (Host.Errors);
		}

		[Theory, InlineData (false), InlineData (true)]
		public void ABoughtUnlockOpensPaidLevelsUnlessGearVrBlocksThem (bool gear_vr)
		{
			// The unlock for level_002 is bought. The GearVR build type together with
			// BlockedOnGearVR keeps the paid button locked anyway.
			InAppBilling.MarkBought ("level_002", true);
			if (gear_vr) PlatformInfo.BuildType = BuildType.GearVR;
			var paid = MissionsMenu (true)[1];
			Assert.Equal (gear_vr ? "LOCKED" : "", paid.Time.text);
			paid.OnGazeTrigger ();
			// 0.6 seconds outlasts the half-second fade, so an opened level is active by then.
			Host.Run (0.6f);
			Assert.Equal (gear_vr ? "Menu" : "Collect02", Game.ActiveScene);
		}

		/// Starts the game anew (same PlayerPrefs file) into a menu with music -/+ and effects + buttons.
		static (Text music, Text effects, AudioMixer mixer) VolumeMenu (string prefs)
		{
			// Host.Reset clears the running game. Restoring the same PlayerPrefsFile lets the
			// volumes saved earlier be read again, as on a restart.
			Host.Reset ();
			Host.PlayerPrefsFile = prefs;
			var mixer = new AudioMixer ();
			Host.Resource ("HardcodeMixer", mixer);
			Text music = null, effects = null;
			Host.AddScene ("Options", () => {
				music = Label ("Music", null);
				effects = Label ("Effects", null);
				// Three buttons are made in this order: music down, music up, effects up. The test
				// then picks them by index 0, 1 and 2 in that order.
				foreach (var (type, delta, label) in new[] { (VolumeSettings.VolumeType.MusicVolume, -1, music), (VolumeSettings.VolumeType.MusicVolume, 1, music), (VolumeSettings.VolumeType.EffectsVolume, 1, effects) }) {
					var button = Object (type + " " + delta, label.transform).AddComponent<VolumeChangeButton> ();
					button.VolumeType = type;
					button.VolumeDelta = delta;
					button.VolumeText = label;
				}
			});
			Game.ChangeScene ("Options");
			Host.Frames (2);
			return (music, effects, mixer);
		}

		[Fact]
		public void VolumeStepsClampAtZeroAndFullAndSurviveARestart ()
		{
			var prefs = Host.PlayerPrefsFile;
			var (music, effects, mixer) = VolumeMenu (prefs);
			var gun = new AudioClip ();
			Host.Resource ("gun1", gun);
			Assert.Equal ("100%", music.text);
			var buttons = UnityEngine.Object.FindObjectsOfType<VolumeChangeButton> ();
			// Each step is 25 points. Three presses take music from 100% through 75% and 50% to
			// 25%, which the mixer's MusicVolume gets as -25. Two more presses reach 0%, and the
			// second is held at the floor.
			for (int i = 0; i < 3; i++) buttons[0].OnGazeTrigger ();
			Assert.Equal ("25%", music.text);
			Assert.True (mixer.GetFloat ("MusicVolume", out var db) && db == -25f);
			for (int i = 0; i < 2; i++) buttons[0].OnGazeTrigger ();
			Assert.Equal ("0%", music.text);
			// Effects, already at 100%, stays there, and the press leads to the gun1 clip playing
			// within two frames.
			buttons[2].OnGazeTrigger ();
			Assert.Equal ("100%", effects.text);
			Host.Frames (2);
			Assert.Contains (UnityEngine.Object.FindObjectsOfType<AudioSource> (), s => s.played.Contains (gun));

			(music, effects, mixer) = VolumeMenu (prefs);
			// After the restart music is still 0%, which the mixer reads as -100. One step up
			// gives 25% again.
			Assert.Equal ("0%", music.text);
			Assert.True (mixer.GetFloat ("MusicVolume", out db) && db == -100f);
			buttons = UnityEngine.Object.FindObjectsOfType<VolumeChangeButton> ();
			buttons[1].OnGazeTrigger ();
			Assert.Equal ("25%", music.text);
			Assert.Empty (Host.Errors);
		}

		[Fact]
		public void InvitePopupAcceptsOnAFullHoldAndHidesOnTimeoutWhileTheSettingIsOn ()
		{
			// With ShowTime at 3, a popup left alone hides after three seconds.
			Host.Prefab ("InviteToMultiplayer", go => {
				var popup = go.AddComponent<InviteToMultiplayer> ();
				popup.Canvas = go.AddComponent<Canvas> ();
				popup.Text = Label ("Text", go.transform, "Online: ");
				popup.ProgressImage = Object ("Hold", go.transform).AddComponent<ProgressImage> ();
				popup.ProgressImage.Image = popup.ProgressImage.gameObject.AddComponent<Image> ();
				popup.ShowTime = 3f;
			});
			Host.AddScene (InviteToMultiplayerSettings.MultiplayerScene, () => { });
			InviteToMultiplayer invite = null;
			InviteToMultiplayerSettings setting = null;
			PauseMenuMultiplayerState state = null;
			Host.Scene (() => {
				CameraRig ();
				Object ("Invites").AddComponent<InviteToMultiplayerSpawner> ().OnSpawn (i => invite = i);
				setting = Object ("Setting").AddComponent<InviteToMultiplayerSettings> ();
				setting.Text = Label ("Text", setting.transform);
				var start = Object ("Start");
				start.AddComponent<StartGameButton> ();
				state = start.AddComponent<PauseMenuMultiplayerState> ();
				// The # in the count text is replaced by the online count: 0 at start, and 2 after
				// the change event.
				state.CountText = Label ("Count", start.transform, "# online");
				state.Elements = new MaskableGraphic[] { state.CountText };
			});
			Host.Frames (1);
			Assert.Equal ("ON", setting.Text.text);
			Assert.Equal ("0 online", state.CountText.text);
			// With nobody online, the start button and the count are disabled. The count change
			// event enables them.
			Assert.False (state.GetComponent<StartGameButton> ().enabled || state.CountText.enabled);
			ClientManager.OnlinePlayersCount = 2;
			ClientManager.OnlinePlayersCountChanged (2);
			Assert.Equal ("2 online", state.CountText.text);
			Assert.True (state.GetComponent<StartGameButton> ().enabled && state.CountText.enabled);

			// Turning the setting off suppresses the invite. Turning it back on lets the same
			// invite show its canvas, with the count after "Online: ".
			setting.OnGazeTrigger ();
			ClientManager.OnInviteToMultiplayer (2, 1, 7L);
			Assert.False (invite.Canvas.enabled);
			setting.OnGazeTrigger ();
			ClientManager.OnInviteToMultiplayer (2, 1, 7L);
			Assert.True (invite.Canvas.enabled);
			Assert.Equal ("Online: 2", invite.Text.text);
			// 3.1 seconds passes ShowTime, so the popup hides and logs an ignore with the invite's
			// count, type and id and pressed 0.
			Host.Run (3.1f);
			Assert.False (invite.Canvas.enabled);
			Assert.Contains (log, l => l.StartsWith ("Analytics: InviteToMultiplayer(Clone) multiplayer.invite.ignore count 2 type players id 7 pressed 0"));

			ClientManager.OnInviteToMultiplayer (2, 1, 7L);
			// Holding Click fills the progress. After 0.5 seconds no scene has loaded; after 1.1
			// seconds in total the multiplayer scene is active and the accept is logged.
			Host.SetButton ("Click", true);
			Host.Run (0.5f);
			Assert.Equal ("", Game.ActiveScene);
			Host.Run (0.6f);
			Assert.Equal (InviteToMultiplayerSettings.MultiplayerScene, Game.ActiveScene);
			Assert.Contains (log, l => l.Contains ("multiplayer.invite.accept count 2 type players id 7 pressed 1"));
			Assert.Empty (Host.Errors);
		}
	}
}
