using UnityEngine;
using System.Collections;

namespace Oblerio
{
	/// <summary>
	/// The scene's game-over sequence; this one stops the clock and loads GameOverScene.
	/// </summary>
	public class GameOverSequence : MonoBehaviour
	{
		public string GameOverScene;

		protected MissionGameSession session;

		public static void Exec(LocalPlayer player)
		{
			var sequence = FindObjectOfType<GameOverSequence>();
			sequence.session = FindObjectOfType<MissionGameSession>();
			sequence.StartCoroutine(sequence.OnExec(player));
		}

		protected virtual IEnumerator OnExec(LocalPlayer player)
		{
			session.Timer.Stop();
			Game.ChangeScene(GameOverScene);
			yield break;
		}
	}
}
