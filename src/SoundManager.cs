using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Sound helpers.
	/// </summary>
	public static class SoundManager
	{
		public static void PlayRandom(AudioSource source, AudioClip[] clips)
		{
			source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
		}
	}
}
