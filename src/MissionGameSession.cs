using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// A single-player mission: it plays the level after those done, times itself, and a death on the
	/// last life is game over through the scene's GameOverSequence.
	/// </summary>
	[RequireComponent(typeof(MissionTimer))]
	public class MissionGameSession : GameSession
	{
		public int LivesCount = 3;

		[HideInInspector]
		public int MissionLevel;

		[HideInInspector]
		public MissionTimer Timer;

		protected override void Awake()
		{
			base.Awake();
			MissionLevel = MissionStats.GetLevelsDone(Game.ActiveScene) + 1;
			Timer = GetComponent<MissionTimer>();
		}

		protected override void OnPlayerDead(LocalPlayer player, int source_id)
		{
			LivesCount--;
			if (LivesCount > 0)
			{
				base.OnPlayerDead(player, source_id);
			}
			else
			{
				OnGameOver();
				GameOverSequence.Exec(player);
			}
		}

		protected virtual void OnGameOver()
		{
		}
	}
}
