// Engine stand-in: time, input, application, player prefs, logging, resources, scenes, GUI, attributes and
// platform helpers, written from the callers in src/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		static float time_scale = 1f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale {
			get { return time_scale; }
			set { time_scale = Math.Max (0f, value); }
		}
	}

	public enum KeyCode
	{
		None, Space, Escape, JoystickButton0, JoystickButton1, JoystickButton2,
		Joystick1Button1, Joystick1Button2, Joystick1Button3,
	}

	/// Input is what the host set: axes, and keys and buttons held, with a press seen for one frame.
	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float> ();
		static readonly HashSet<string> held = new HashSet<string> ();
		static readonly HashSet<string> pressed = new HashSet<string> ();
		static readonly HashSet<string> down = new HashSet<string> ();

		internal static void set (string name, bool on)
		{
			if (on && held.Add (name)) pressed.Add (name);
			if (!on) held.Remove (name);
		}

		internal static void begin_frame ()
		{
			down.Clear ();
			down.UnionWith (pressed);
			pressed.Clear ();
		}

		internal static void reset ()
		{
			axes.Clear ();
			held.Clear ();
			pressed.Clear ();
			down.Clear ();
		}

		public static float GetAxis (string axisName) { return axes.TryGetValue (axisName, out var v) ? v : 0f; }
		public static bool GetKeyDown (KeyCode key) { return down.Contains (key.ToString ()); }
		public static bool GetButton (string buttonName) { return held.Contains ("button:" + buttonName); }
		public static bool GetButtonDown (string buttonName) { return down.Contains ("button:" + buttonName); }
	}

	public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer, WindowsPlayer, OSXPlayer }

	public static class Application
	{
		/// <summary>
		/// Fixed at false in this stub, unlike Unity, where it is true while running inside the
		/// Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return Host.IsMobilePlatform; } }
		public static RuntimePlatform platform { get { return Host.Platform; } }
		public static int loadedLevel { get { return Engine.build_order.IndexOf (Engine.active_scene); } }
		public static string loadedLevelName { get { return Engine.active_scene; } }

		/// The load happens at the end of the frame.
		public static void LoadLevel (string name) { Engine.RequestScene (name); }

		public static void LoadLevel (int index)
		{
			if (index >= 0 && index < Engine.build_order.Count) Engine.RequestScene (Engine.build_order[index]);
			else Debug.LogError ("Scene with build index " + index + " couldn't be loaded");
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Gives the host machine's name, unlike Unity, which reports the device's model string.
		/// </summary>
		public static string deviceModel { get { return Environment.MachineName; } }
	}

	/// Kept in a file (Host.PlayerPrefsFile), written on every change, so the values last between runs.
	public static class PlayerPrefs
	{
		internal static string file = Path.Combine (Path.GetTempPath (), "oblerio-playerprefs.txt");
		internal static Dictionary<string, string> values;

		static Dictionary<string, string> prefs {
			get {
				if (values == null) {
					values = new Dictionary<string, string> ();
					if (File.Exists (file))
						foreach (var line in File.ReadAllLines (file)) {
							int tab = line.IndexOf ('\t');
							if (tab > 0) values[line.Substring (0, tab)] = line.Substring (tab + 1);
						}
				}
				return values;
			}
		}

		public static bool HasKey (string key) { return prefs.ContainsKey (key); }
		public static int GetInt (string key) { return prefs.TryGetValue (key, out var v) ? int.Parse (v) : 0; }
		public static string GetString (string key) { return prefs.TryGetValue (key, out var v) ? v : ""; }
		public static void SetInt (string key, int value) { set (key, value.ToString ()); }
		/// <summary>
		/// Line breaks become spaces so each pair stays on one line of the file; Unity stores the
		/// string unchanged.
		/// </summary>
		public static void SetString (string key, string value) { set (key, value.Replace ("\n", " ")); }

		public static void DeleteKey (string key)
		{
			prefs.Remove (key);
			Save ();
		}

		static void set (string key, string value)
		{
			prefs[key] = value;
			// Every Set and DeleteKey rewrites the file at once, whereas Unity keeps changes in
			// memory until Save or quit.
			Save ();
		}

		public static void Save ()
		{
			File.WriteAllLines (file, prefs.Select (p => p.Key + "\t" + p.Value));
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Host.Log (message == null ? "Null" : message.ToString (), false); }
		public static void LogWarning (object message) { Host.Log ("Warning: " + message, false); }
		public static void LogError (object message) { Host.Log ("Error: " + message, true); }
		/// <summary>
		/// Empty body: nothing is drawn, unlike Unity, which draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		public static Object Load (string path) { return Engine.resources.TryGetValue (path, out var o) ? o : null; }
	}

	public static class GUILayout
	{
		internal static readonly List<string> clicks = new List<string> ();
		internal static readonly List<string> drawn = new List<string> ();

		internal static void begin_pass () { drawn.Clear (); }

		public static bool Button (string text)
		{
			drawn.Add (text);
			return clicks.Remove (text);
		}

		public static void Label (string text) { drawn.Add (text); }
	}

	/// A plain stand-in: there is no Java VM, so static fields read as their default.
	public class AndroidJavaObject
	{
		public AndroidJavaObject (string className) { }
		public T GetStatic<T> (string fieldName) { return default (T); }
	}

	[AttributeUsage (AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage (AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute { }

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent (Type type) { this.type = type; }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene ()
		{
			return new Scene { name = Engine.active_scene, buildIndex = Engine.build_order.IndexOf (Engine.active_scene) };
		}
	}
}
