using UnityEngine;

namespace Oblerio
{
	/// <summary>
	/// Plays sounds: clips by resource name on its own source, kept across scenes.
	/// </summary>
	public static class SoundManager
	{
		static AudioSource source;

		public static void Play(string clip_name)
		{
			if (source == null)
			{
				var obj = new GameObject("SoundManager");
				Object.DontDestroyOnLoad(obj);
				source = obj.AddComponent<AudioSource>();
			}
			source.PlayOneShot(Resources.Load(clip_name) as AudioClip);
		}

		public static void PlayRandom(AudioSource source, AudioClip[] clips)
		{
			source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
		}
	}
}
