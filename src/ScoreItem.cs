/*
 * Holds one scoreboard entry and moves it over the network; Deserialize must read fields in the
 * same order Serialize writes them: uid, score, update, name.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

namespace Oblerio {
	public class ScoreItem {
		public string name;
		public int score;
		public int update;
		/// <summary>
		/// Starts at -1 until assigned or read from a stream.
		/// </summary>
		public int uid = -1;

		public ScoreItem() {

		}

		public void Serialize(NetworkWriter writer) {
			writer.Write(uid);
			writer.Write(score);
			writer.Write(update);
			writer.Write(name);
		}

		public void Deserialize(TpsNetworkReader reader) {
			uid = reader.ReadInt32();
			score = reader.ReadInt32();
			update = reader.ReadInt32();
			name = reader.ReadString();
		}
	}
}
