using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Gamepad look; its rotate mode is a setting kept in PlayerPrefs, which the pause menu's button cycles.
	/// </summary>
	public class GamePadLook : MonoBehaviour
	{
		public enum RotateMode
		{
			Raw,
			Constant,
			Push,
			Steps,
		}

		const string PREFS_KEY = "settings.gamepad.rotate";

		public static void ToggleSettings()
		{
			PlayerPrefs.SetInt(PREFS_KEY, ((int)GetSettings() + 1) % 4);
			PlayerPrefs.Save();
		}

		public static RotateMode GetSettings()
		{
			return (RotateMode)PlayerPrefs.GetInt(PREFS_KEY);
		}
	}
}
