using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Game time: 0 pauses, 0.1 is slow motion, 1 is normal.
	/// </summary>
	public static class GameTime
	{
		public static float Delta
		{
			get { return Time.deltaTime; }
		}

		public static float Scale
		{
			get { return Time.timeScale; }
			set { Time.timeScale = value; }
		}

		/// <summary>
		/// Minutes and seconds, for example 90 gives "01:30".
		/// </summary>
		public static string Format(float seconds)
		{
			int total = (int)seconds;
			return (total / 60).ToString("00") + ":" + (total % 60).ToString("00");
		}
	}
}
