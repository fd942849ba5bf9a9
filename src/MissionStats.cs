using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Progress of multi-level missions: how many levels of each scene are done, kept in PlayerPrefs.
	/// </summary>
	public static class MissionStats
	{
		const string PREFS_KEY = "mission.levels.";

		public static int GetLevelsDone(string scene)
		{
			return PlayerPrefs.GetInt(PREFS_KEY + scene);
		}

		public static void LevelDone(string scene, int level)
		{
			if (level > GetLevelsDone(scene))
			{
				PlayerPrefs.SetInt(PREFS_KEY + scene, level);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// For example "3/10".
		/// </summary>
		public static string GetLevelString(string scene, int levels)
		{
			return GetLevelsDone(scene) + "/" + levels;
		}
	}
}
