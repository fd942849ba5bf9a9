using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Oblerio
{
	/// <summary>
	/// Scene flow: every change is announced first, and the saved volumes are restored with it.
	/// </summary>
	public static class Game
	{
		public static event Action OnChangeScene;

		public static string ActiveScene
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public static void ChangeScene(string scene)
		{
			if (OnChangeScene != null)
				OnChangeScene();

			VolumeSettings.RestoreMusicVolume();
			VolumeSettings.RestoreEffectsVolume();
			Application.LoadLevel(scene);
		}

		public static void ReloadScene()
		{
			ChangeScene(ActiveScene);
		}

		/// <summary>
		/// The scene after the active one in the build order.
		/// </summary>
		public static void NextScene()
		{
			VolumeSettings.RestoreMusicVolume();
			VolumeSettings.RestoreEffectsVolume();
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}
}
