using UnityEngine;
using System.Collections;

namespace Oblerio
{
	/// <summary>
	/// The scene's mission-complete sequence; this one keeps the time and the level done, then goes on.
	/// </summary>
	public class CompleteSequence : MonoBehaviour
	{
		protected MissionGameSession session;

		public static void Exec()
		{
			var sequence = FindObjectOfType<CompleteSequence>();
			sequence.session = FindObjectOfType<MissionGameSession>();
			sequence.StartCoroutine(sequence.OnExec());
		}

		protected virtual IEnumerator OnExec()
		{
			SaveTime();
			LogEvent();
			session.Timer.Stop();
			ChangeScene();
			yield break;
		}

		/// <summary>
		/// Keeps the best time of the scene and the level done, which the missions menu shows.
		/// </summary>
		protected void SaveTime()
		{
			session.Timer.SaveTime(Game.ActiveScene);
			MissionStats.LevelDone(Game.ActiveScene, session.MissionLevel);
		}

		protected void LogEvent()
		{
			AnalyticsApi.LogEvent(session.name, "complete", "level", session.MissionLevel.ToString(), "time", session.Timer.MissionTimeStr);
		}

		/// <summary>
		/// The next scene runs at normal speed, whatever the sequence did to time.
		/// </summary>
		protected void ChangeScene()
		{
			GameTime.Scale = 1f;
			Game.NextScene();
		}
	}
}
