/*
 * Keeps a step index from 0 to 4 per mixer parameter, maps it to a mixer value from VolumeSteps,
 * and stores it in PlayerPrefs under the parameter's name. Restore calls load the mixer resource
 * and reapply saved steps; ChangeVolume uses that loaded mixer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Oblerio
{
	public class VolumeSettings
	{
		public enum VolumeType
		{
			MusicVolume,
			EffectsVolume,
		};
		
		private static AudioMixer AudioMixer;
		
		/// <summary>
		/// Index 4 maps to 0, the loudest step, and index 0 to -100.
		/// </summary>
		private static float[] VolumeSteps = new float[] {
			-100f, -25f, -12f, -6f, 0f
		};

		private static Dictionary<string, int> current_volume_step = new Dictionary<string, int>()
		{
			{ "MusicVolume", 4 },
			{ "EffectsVolume", 4 }
		};

		// Восстановление звука после смены сцены!
		public static void RestoreMusicVolume()
		{
			RestoreVolume("MusicVolume");
		}

		public static void RestoreEffectsVolume()
		{
			RestoreVolume("EffectsVolume");
		}
		
		public static void RestoreVolume(string name)
		{
			if (AudioMixer == null)
				AudioMixer = Resources.Load("HardcodeMixer") as AudioMixer;
			
			if (PlayerPrefs.HasKey(name))
			{
				current_volume_step[name] = PlayerPrefs.GetInt(name);
				
				float vol = VolumeSteps[current_volume_step[name]];
				AudioMixer.SetFloat(name, vol);
			}	
		}

		// percentage - процент громкости
		public static int GetVolumePercentage(string name)
		{
			if (current_volume_step.ContainsKey(name))
				return current_volume_step[name] * 25;

			return 100;
		}
		
		// Сохранение громкости
		// name - MusicVolume || EffectsVolume
		// delta - на сколько увеличивать или уменьшать громкость
		public static int ChangeVolume(string name, int delta)
		{
			// Example: step 1 with delta -3 becomes -2, clamps to 0, sets the mixer to -100, is
			// saved and returns 0.
			current_volume_step[name] += delta;
			
			if (current_volume_step[name] > 4)
				current_volume_step[name] = 4;
			
			if (current_volume_step[name] < 0)
				current_volume_step[name] = 0;
			
			float vol = VolumeSteps[current_volume_step[name]];
			
			AudioMixer.SetFloat(name, vol);
			
			PlayerPrefs.SetInt(name, current_volume_step[name]);
			PlayerPrefs.Save();
			
			return GetVolumePercentage(name);
		}
	}
}
