/*
 * Pause menu toggled by the Pause action, by Back while paused, and by Escape outside the editor.
 * Pausing sets GameTime.Scale to zero, hides the player camera, shows every child of the menu and
 * enables AlignMenuCamera; unpausing reverses each step. Toggle runs as a coroutine so subclasses
 * can override toggle and wait frames, and OnStateChanged reports each flip.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Oblerio
{
	public class PauseMenu : MonoBehaviour
	{
		public CameraSpawn CameraSpawnPrefab;
		
		public event Action<bool> OnStateChanged;

		protected bool in_pause;

		protected LocalPlayer player = null;

		protected PlayerCamera player_camera;
		
		protected PlayerInputAction pause_action;
		protected PlayerInputAction back_action;
		
		protected AlignMenuCamera AlignCamera;
		
		void Awake()
		{
			// CameraSpawn will spawn the camera later
			for (var i = 0; i < transform.childCount; ++i)
				transform.GetChild(i).gameObject.SetActive(false);
			
			// The spawn object is added after the hiding loop and kept inactive, so it only
			// becomes active when pausing turns on every child.
			var spawnObj = Instantiate(CameraSpawnPrefab.gameObject) as GameObject;
			spawnObj.transform.SetParent(transform, false);
			spawnObj.SetActive(false);
			
			var spawn = spawnObj.GetComponent<CameraSpawn>();
			spawn.OnSpawn(OnCameraSpawn);
			
			AlignCamera = GetComponent<AlignMenuCamera>();
			AlignCamera.enabled = false;
			AlignCamera.CameraSpawn = spawn;
		}
		
		void Start()
		{
			FindObjectOfType<PlayerBodySpawn>().OnSpawn(OnPlayerBodySpawned);	
			CameraSpawn.OnCameraSpawn(OnPlayerCameraSpawn);
			
			pause_action = PlayerInput.GetAction("Pause");
			back_action = PlayerInput.GetAction("Back");
		}
		
		void OnCameraSpawn(PlayerCamera cam)
		{
			cam.transform.SetParent(transform, false);
			// Parented here, the menu camera is shown and hidden by the same child loops, and
			// starts out matching the current pause state.
			cam.gameObject.SetActive(in_pause);
		}
		
		void OnPlayerBodySpawned(Player player)
		{
			this.player = (LocalPlayer)player;
		}
		
		void OnPlayerCameraSpawn(PlayerCamera player_camera)
		{
			this.player_camera = player_camera;
		}
		
		void Update()
		{
			var pause_pressed = (pause_action != null && pause_action.WasPressed);
			// Back counts only while paused; Pause and Escape toggle either way.
			var back_pressed  = (in_pause && back_action != null && back_action.WasPressed);
			var build_esc     = !Application.isEditor && Input.GetKeyDown(KeyCode.Escape);

			if (pause_pressed || back_pressed || build_esc)
				Toggle(false);
		}

		public void Toggle(bool time_only)
		{
			// time_only true changes only GameTime.Scale and leaves cameras and children alone;
			// StartGameButton uses this before loading a level.
			StartCoroutine(toggle(time_only));
		}

		protected virtual IEnumerator toggle(bool time_only)
		{
			in_pause = !in_pause;
			StateChanged();
			
			if (in_pause)
			{
				GameTime.Scale = 0f;
				
				if (!time_only)
				{
					player_camera.gameObject.SetActive(false);
					for (var i = 0; i < transform.childCount; ++i)
						transform.GetChild(i).gameObject.SetActive(true);
						
					AlignCamera.enabled = true;
				}
				
				yield return null;
				reset_pause_cam();
			}
			else
			{
				GameTime.Scale = 1f;
				
				if (!time_only)
				{
					for (var i = 0; i < transform.childCount; ++i)
						transform.GetChild(i).gameObject.SetActive(false);
						
					AlignCamera.enabled = false;
					
					player_camera.gameObject.SetActive(true);
				}
			}
			
			yield return null;
		}

		protected void reset_pause_cam()
		{
		}
		
		protected void StateChanged()
		{
			if (OnStateChanged != null)
				OnStateChanged(in_pause);
		}
	}
}
