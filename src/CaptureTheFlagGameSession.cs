using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Oblerio
{
	/// <summary>
	/// Capture the flag: team scores come with delivered flags, and the match clock goes to the MatchCanvas.
	/// </summary>
	public class CaptureTheFlagGameSession : MultiplayerGameSession
	{
		public event Action<RoomObjectID, int> OnScoresUpdated;

		protected override void Start()
		{
			base.Start();
			net.AddMessageHandler(NetworkMessageType.FlagDelivered, OnFlagDelivered);
			net.AddMessageHandler(NetworkMessageType.StartMatch, OnMatchTime);
			net.AddMessageHandler(NetworkMessageType.StopMatch, OnMatchTime);
			net.AddMessageHandler(NetworkMessageType.AddMatchTime, OnMatchTime);
		}

		/// <summary>
		/// Layout is the team id, then the team's score.
		/// </summary>
		void OnFlagDelivered(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
		{
			var team = reader.ReadRoomObjectID();
			var score = reader.ReadInt32();
			if (OnScoresUpdated != null)
				OnScoresUpdated(team, score);
		}

		/// <summary>
		/// Layout is the match time in seconds. On mobile the canvas has hidden itself and is not found.
		/// </summary>
		void OnMatchTime(PlayerInfo pi, NetworkMessageType type, NetworkReader reader)
		{
			var time = reader.ReadSingle();
			var canvas = FindObjectOfType<MatchCanvas>();
			if (canvas == null)
				return;

			if (type == NetworkMessageType.StartMatch)
				canvas.StartMatch(time);
			else if (type == NetworkMessageType.StopMatch)
				canvas.StopMatch(time);
			else
				canvas.AddTime(time);
		}
	}
}
