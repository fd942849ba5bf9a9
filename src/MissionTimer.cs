using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Counts the mission's game time until stopped; the best time of each scene is kept in PlayerPrefs.
	/// </summary>
	public class MissionTimer : MonoBehaviour
	{
		const string PREFS_KEY = "mission.time.";

		[HideInInspector]
		public float MissionTime;

		bool stopped;

		void Update()
		{
			if (!stopped)
				MissionTime += Time.deltaTime;
		}

		public string MissionTimeStr
		{
			get { return GameTime.Format(MissionTime); }
		}

		public void Stop()
		{
			stopped = true;
		}

		/// <summary>
		/// Keeps the time when it beats the stored one.
		/// </summary>
		public void SaveTime(string scene)
		{
			var key = PREFS_KEY + scene;
			if (!PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) > (int)MissionTime)
			{
				PlayerPrefs.SetInt(key, (int)MissionTime);
				PlayerPrefs.Save();
			}
		}

		public static string GetLevelTimeString(string scene, string fallback)
		{
			var key = PREFS_KEY + scene;
			return PlayerPrefs.HasKey(key) ? GameTime.Format(PlayerPrefs.GetInt(key)) : fallback;
		}
	}
}
