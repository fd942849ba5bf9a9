/*
 * Startup step: appends the configured version to VersionText, waits a frame, runs the one
 * converter registered for the stored-to-current version pair if any, saves the current version,
 * then moves to the next scene. VersionConverter components on the same object register through
 * AddConverter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Oblerio
{
	public class ResetScene : MonoBehaviour
	{
		private const string PREFS_KEY = "hardcode.version";

		public Text VersionText;
		
		private Dictionary<string, Dictionary<string, VersionConverter>> Converters = new Dictionary<string, Dictionary<string, VersionConverter>>();

		IEnumerator Start()
		{
			VersionText.text += "\nv" + GameConfig.Data.Version;
			// After this frame, converters added during other components' Start calls are
			// registered.
			yield return null;

			RunConterters();
			SaveVersion();
			
			Game.NextScene();
		}
		
		private void RunConterters()
		{
			// On a first run nothing is converted; SaveVersion then stores the current version.
			if (!PlayerPrefs.HasKey(PREFS_KEY))
			{
				return;
			}
			
			var old_version = PlayerPrefs.GetString(PREFS_KEY);
			var new_version = GameConfig.Data.Version;
			if (old_version == new_version)
			{
				return;
			}
			
			// Only an exact pair runs: stored 1.0 and current 1.2 with just a 1.0 to 1.1 converter
			// runs nothing.
			if (Converters.ContainsKey(old_version))
			{
				var dict = Converters[old_version];
				if (dict.ContainsKey(new_version))
				{
					var conv = dict[new_version];
					conv.Exec();
				}
			}
		}
		
		private void SaveVersion()
		{
			PlayerPrefs.SetString(PREFS_KEY, GameConfig.Data.Version);
		}
		
		public void AddConverter(string from, string to, VersionConverter converter)
		{
			if (!Converters.ContainsKey(from))
			{
				Converters.Add(from, new Dictionary<string, VersionConverter>());
			}
			var dict = Converters[from];
			
			if (!dict.ContainsKey(to))
			{
				dict.Add(to, converter);
			}
			else
			{
				// A duplicate pair keeps the first converter and only logs an error.
				Debug.LogError("Converter already exists: " + from + " > " + to);
			}
		}
	}
}
