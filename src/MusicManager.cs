using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// The menu music, played by the AudioSource on this object; it stops before a level loads.
	/// </summary>
	public class MusicManager : MonoBehaviour
	{
		static AudioSource music;

		void Awake()
		{
			music = GetComponent<AudioSource>();
		}

		public static void Stop()
		{
			if (music != null)
				music.Stop();
		}
	}
}
